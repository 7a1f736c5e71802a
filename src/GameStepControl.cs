using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityFramework;

/// <summary>
/// 游戏步骤控制: enters a letter, opens the level screen and runs the letter's three steps in turn
/// (identify, play, practice) with the result screen after each; next and last step, replay, next
/// letter and the way back to the letter select. Taps that are not on the UI go to the current
/// step. A GM component (on the scene object "GM") chooses the letter, the first step and the
/// show type.
/// </summary>
public class GameStepControl : MonoBehaviour
{
    private static GameStepControl _instance;

    /// <summary>
    /// Coins a finished step adds to the score (BabyDataList[3]).
    /// </summary>
    private const int StepScore = 3;

    private GameStepBase[] _steps;
    private int _curIndex;
    /// <summary>
    /// The current step has begun and not quit yet.
    /// </summary>
    private bool _running;
    private Coroutine _goStep;

    public static GameStepControl Instance
    {
        get
        {
            if (_instance == null)
            {
                new GameObject("GameStepControl").AddComponent<GameStepControl>();
            }
            return _instance;
        }
    }

    public GameStepBase CurStep { get { return _steps[_curIndex]; } }

    /// <summary>
    /// How the play and practice scenes show the letter: its place in its chapter modulo 3.
    /// </summary>
    public ESHOWTYPE EshowType { get; private set; }

    void Awake()
    {
        _instance = this;
        // The step scenes sit under the UI root, below the screens.
        transform.SetParent(UIManager.Instance.transform);
        _steps = new GameStepBase[]
        {
            AddStep<GameStepIdentify>(EGAMESTEP.Identify),
            AddStep<GameStepPlay>(EGAMESTEP.Play),
            AddStep<GameStepPractice>(EGAMESTEP.Practice),
        };
        BroadcastManager.AddListener<LetterData>(ALetterManager.EnterAsynWord, EnterLetter);
        BroadcastManager.AddListener<LetterData>((ushort)EBROADCAST.NextStepStart, EnterLetter);
        BroadcastManager.AddListener((ushort)EBROADCAST.ChooseNextLetter, EnterNextLetter);
        BroadcastManager.AddListener(GBroadcast.GONEXTSTEP, GoNextStep);
        BroadcastManager.AddListener((ushort)EBROADCAST.ShowChooseLetterPanel, GoNextStep);
        BroadcastManager.AddListener(GBroadcast.GOLASTSTEP, GoLastStep);
        BroadcastManager.AddListener(GBroadcast.GOGAMESTART, GoLevelSelete);
        BroadcastManager.AddListener((ushort)EBROADCAST.BackResetGameData, GoLevelSelete);
        BroadcastManager.AddListener((ushort)EBROADCAST.CloseGamePanel, CloseGamePanel);
        BroadcastManager.AddListener(GBroadcast.STOPAUDIO, StopAudio);
    }

    void OnDestroy()
    {
        BroadcastManager.RemoveListener<LetterData>(ALetterManager.EnterAsynWord, EnterLetter);
        BroadcastManager.RemoveListener<LetterData>((ushort)EBROADCAST.NextStepStart, EnterLetter);
        BroadcastManager.RemoveListener((ushort)EBROADCAST.ChooseNextLetter, EnterNextLetter);
        BroadcastManager.RemoveListener(GBroadcast.GONEXTSTEP, GoNextStep);
        BroadcastManager.RemoveListener((ushort)EBROADCAST.ShowChooseLetterPanel, GoNextStep);
        BroadcastManager.RemoveListener(GBroadcast.GOLASTSTEP, GoLastStep);
        BroadcastManager.RemoveListener(GBroadcast.GOGAMESTART, GoLevelSelete);
        BroadcastManager.RemoveListener((ushort)EBROADCAST.BackResetGameData, GoLevelSelete);
        BroadcastManager.RemoveListener((ushort)EBROADCAST.CloseGamePanel, CloseGamePanel);
        BroadcastManager.RemoveListener(GBroadcast.STOPAUDIO, StopAudio);
    }

    GameStepBase AddStep<T>(EGAMESTEP stepType) where T : GameStepBase
    {
        T gameStep = new GameObject(stepType.ToString()).AddComponent<T>();
        gameStep.stepType = stepType;
        gameStep.transform.SetParent(transform);
        return gameStep;
    }

    void Update()
    {
        if (!_running)
        {
            return;
        }
        Vector2 pos = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                CurStep.OnClick(pos);
            }
        }
        else if (Input.GetMouseButton(0))
        {
            CurStep.OnPress(pos);
        }
        if (Input.GetMouseButtonUp(0))
        {
            CurStep.OnTouchUp(pos);
        }
    }

    #region 字母
    void EnterLetter(LetterData letterData)
    {
        LeaveLetter();
        EGAMESTEP firstStep = EGAMESTEP.Identify;
        GameObject gmObj = GameObject.Find("GM");
        GM gm = gmObj ? gmObj.GetComponent<GM>() : null;
        if (gm)
        {
            letterData = AllLetter.GetLetterData(gm.letter);
            firstStep = gm.step;
            EshowType = gm.type;
        }
        else
        {
            int place = ProxyPlayer.Instance.GetLetterChapterList(letterData.BelongChapter).IndexOf(letterData);
            EshowType = (ESHOWTYPE)(place % 3);
        }
        GameManager.Instance.SetLetter(letterData);
        for (int i = 0; i < _steps.Length; i++)
        {
            _steps[i].Init();
        }
        // A fresh level screen: the one still open shows the last letter's step buttons.
        UIManager.Instance.CloseUI(EUITYPE.Level);
        UIManager.Instance.OpenUI(EUITYPE.Level);
        GoStep((int)firstStep);
    }

    /// <summary>
    /// After Z comes A.
    /// </summary>
    void EnterNextLetter()
    {
        int next = ((int)GameManager.Instance.CurLetter + 1) % AllLetter.GetAllLetterData().Count;
        EnterLetter(AllLetter.GetLetterData(next));
    }

    /// <summary>
    /// Quits the running step and lets go of every step's scene and sounds.
    /// </summary>
    void LeaveLetter()
    {
        if (_goStep != null)
        {
            StopCoroutine(_goStep);
            _goStep = null;
        }
        QuitCurStep();
        for (int i = 0; i < _steps.Length; i++)
        {
            _steps[i].ReleaseAsset();
        }
    }

    void CloseGamePanel()
    {
        UIManager.Instance.CloseUI(EUITYPE.Level);
    }

    void GoLevelSelete()
    {
        LeaveLetter();
        UIManager.Instance.OpenUI(EUITYPE.LevelSelete);
    }

    void StopAudio()
    {
        AudioManager.Instance.StopSound();
    }
    #endregion

    #region 步骤
    void GoNextStep()
    {
        if (_curIndex < _steps.Length - 1)
        {
            GoStep(_curIndex + 1);
        }
    }

    void GoLastStep()
    {
        if (_curIndex > 0)
        {
            GoStep(_curIndex - 1);
        }
    }

    void GoStep(int index)
    {
        if (_goStep != null)
        {
            StopCoroutine(_goStep);
        }
        _goStep = StartCoroutine(IE_GoStep(index));
    }

    /// <summary>
    /// The level screen's buttons wait while the step loads.
    /// </summary>
    IEnumerator IE_GoStep(int index)
    {
        QuitCurStep();
        BroadcastManager.Broadcast<bool>(GBroadcast.TRANSSTEPBTN, false);
        _curIndex = index;
        ProxyGame.Instance.CurrentGameStep = CurStep.stepType;
        yield return CurStep.Prepare();
        _running = true;
        CurStep.BeginStep();
        BroadcastManager.Broadcast<bool>(GBroadcast.TRANSSTEPBTN, true);
        BroadcastManager.Broadcast(GBroadcast.GOSTEP);
        _goStep = null;
    }

    void QuitCurStep()
    {
        if (_running)
        {
            _running = false;
            CurStep.QuitStep();
        }
    }

    /// <summary>
    /// The current step is finished: 3 coins more, the result screen counts up from the old score.
    /// </summary>
    public void StepFinish()
    {
        List<string> babyData = ProxyPlayer.Instance.BabyDataList;
        int lastScore;
        int.TryParse(babyData[3], out lastScore);
        babyData[3] = (lastScore + StepScore).ToString();
        ProxyPlayer.Instance.SaveDatas(babyData);
        UIManager.Instance.OpenUI(EUITYPE.StepResult, (UIBase ui) => ((UIStepResult)ui).Init(lastScore));
        BroadcastManager.Broadcast<string>(GBroadcast.SETSCORE, babyData[3]);
    }
    #endregion
}
