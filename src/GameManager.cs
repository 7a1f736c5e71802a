using System.Collections;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 游戏管理: the boot object's script. Starts the game (UI root, native bridge, XML data, learned
/// letters, network data, rest timer, start ad, version check, then the main menu and the pop-up
/// ad), keeps the rest timer, and holds the letter being played with its pictures and sounds.
/// </summary>
public class GameManager : MonoBehaviour
{
    private static GameManager _instance;

    /// <summary>
    /// Seconds the start ad gives its data and picture to arrive from the network before it
    /// decides whether to show.
    /// </summary>
    private const float AdLoadTime = 2f;

    private LetterResource _letterResource;

    private RestState _restState = RestState.UnCount;
    private int _restSeconds;
    private float _restTimeLeft;

    public static GameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                new GameObject("GameManager").AddComponent<GameManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The letter being played; null until a letter is entered.
    /// </summary>
    public LetterData CurLetterData { get; private set; }

    public ELETTER CurLetter { get { return CurLetterData == null ? ELETTER.A : CurLetterData.Letter; } }

    public ECHAPTER CurChapter
    {
        get { return CurLetterData == null ? ECHAPTER.Chapter1 : CurLetterData.BelongChapter; }
    }

    public Texture2D CapitalSprite { get { return _letterResource.CapitalSprite; } }
    public Texture2D LowerSprite { get { return _letterResource.LowerSprite; } }
    public Texture2D IconSprite { get { return _letterResource.IconSprite; } }
    public Texture2D WordSprite { get { return _letterResource.WordSprite; } }
    public AudioClip LetterAudioClip1 { get { return _letterResource.LetterAudioClip1; } }
    public AudioClip LetterAudioClip2 { get { return _letterResource.LetterAudioClip2; } }
    public AudioClip WordAudioClip1 { get { return _letterResource.WordAudioClip1; } }
    public AudioClip WordAudioClip2 { get { return _letterResource.WordAudioClip2; } }

    void Awake()
    {
        _instance = this;
        BroadcastManager.AddListener((ushort)CUSTOMMESSAGE.NextStep, OnNextStep);
        BroadcastManager.AddListener((ushort)Common.E_PROTOCOL_CODE.CMD_SHOW_MAINICON, OpenLevelSelete);
        BroadcastManager.AddListener<int>(EVENT_DEFINE.SEVENE_RESTIME0, SetRestTime);
        BroadcastManager.AddListener<bool>((ushort)EGameEvent.Rest, OnRest);
    }

    void OnDestroy()
    {
        BroadcastManager.RemoveListener((ushort)CUSTOMMESSAGE.NextStep, OnNextStep);
        BroadcastManager.RemoveListener((ushort)Common.E_PROTOCOL_CODE.CMD_SHOW_MAINICON, OpenLevelSelete);
        BroadcastManager.RemoveListener<int>(EVENT_DEFINE.SEVENE_RESTIME0, SetRestTime);
        BroadcastManager.RemoveListener<bool>((ushort)EGameEvent.Rest, OnRest);
    }

    void Start()
    {
        StartCoroutine(StartUp());
    }

    IEnumerator StartUp()
    {
        // The UI root and the object that native code calls back by name.
        UIManager uiManager = UIManager.Instance;
        DeviceEventHandle deviceEventHandle = DeviceEventHandle.Instance;
        yield return StartCoroutine(XmlManager.Instance.WaitParseXml(OnParseXml));
        ProxyPlayer.Instance.InitUnLockLetter();
        ProxyNetData.Instance.InitNetData();
        // RestTime is in minutes, -1 when never set.
        SetRestTime(ProxyPlayer.Instance.RestTime * 60);
        GameStepControl gameStepControl = GameStepControl.Instance;
        UIManager.Instance.OpenUI(EUITYPE.StartAd, (UIBase ui) => StartCoroutine(ShowStartAd((UIStartAd)ui)));
    }

    void OnParseXml(float progress)
    {
        XMDebug.Log("ParseXml", progress);
    }

    IEnumerator ShowStartAd(UIStartAd startAd)
    {
        startAd.OnAdFinish = OnAdFinish;
        if (CmdNetStageWarring.CheckNetStage())
        {
            yield return new WaitForSeconds(AdLoadTime);
        }
        startAd.ShowStartAd();
    }

    /// <summary>
    /// After the start ad: a newer version asks for the update, otherwise the game goes on.
    /// </summary>
    void OnAdFinish()
    {
        UIManager.Instance.CloseUI(EUITYPE.StartAd);
        VerUpInfo ver = ProxyNetData.Instance.verUpInfo;
        UIDownloadApk.EAPKUPDATESTATE state = ver == null ? UIDownloadApk.EAPKUPDATESTATE.none
            : UIDownloadApk.CheckNeedUpdate(ver.Version, ver.Force);
        if (state == UIDownloadApk.EAPKUPDATESTATE.none)
        {
            OnNextStep();
        }
        else
        {
            UIDownloadApk.AskForUpdate(state);
        }
    }

    void OnNextStep()
    {
        UIManager.Instance.OpenUI(EUITYPE.MainMenu);
        UIManager.Instance.OpenUI(EUITYPE.TipAd);
    }

    void OpenLevelSelete()
    {
        UIManager.Instance.OpenUI(EUITYPE.LevelSelete);
    }

    /// <summary>
    /// Makes the letter the current one, with its pictures and sounds.
    /// </summary>
    public void SetLetter(LetterData letterData)
    {
        CurLetterData = letterData;
        LetterResourceCatch.Instance.GetLetterResource(letterData.Letter, (LetterResource res) =>
        {
            _letterResource = res;
        });
    }

    /// <summary>
    /// The current letter is learned: unlocked and saved.
    /// </summary>
    public void LearnLetterFinish()
    {
        ProxyPlayer.Instance.AddUnLockLetterData(CurLetterData);
    }

    #region 休息
    /// <summary>
    /// seconds of play before a rest; 0 or less stops the rest timer. While resting the new time
    /// waits for the rest to end.
    /// </summary>
    void SetRestTime(int seconds)
    {
        _restSeconds = seconds;
        if (_restState != RestState.StateRest)
        {
            StartRestTimer();
        }
    }

    void StartRestTimer()
    {
        _restTimeLeft = _restSeconds;
        _restState = _restSeconds > 0 ? RestState.StateNormal : RestState.UnCount;
    }

    /// <summary>
    /// false: the rest screen shows; true: the rest is over and the timer starts again.
    /// </summary>
    void OnRest(bool notResting)
    {
        if (notResting)
        {
            StartRestTimer();
        }
        else
        {
            _restState = RestState.StateRest;
        }
    }

    void Update()
    {
        if (_restState == RestState.StateNormal)
        {
            _restTimeLeft -= Time.deltaTime;
            if (_restTimeLeft <= 0)
            {
                // Waits for the rest screen to report that it shows.
                _restState = RestState.StateWait;
                UIManager.Instance.OpenUI(EUITYPE.Rest);
            }
        }
    }
    #endregion
}
