/*
 * Plays a scripted drum tutorial. A broadcast delivers the left and right drum clips, which starts
 * the music, loads two gesture textures and then steps a counter through animated stick strokes.
 * Each stroke rotates a stick, then in the tween's completion swaps the texture, pulses the drum,
 * plays its clip and rotates back, chaining ToNextStep again, so DOTween completion callbacks
 * alone drive the sequence. Counts 0–1 give two left strokes, 2–3 two right strokes and 4–6 three
 * two-stick strokes. At 7 the guide broadcasts the next song, stores 1 under the guide key and
 * deactivates itself, which runs OnDisable cleanup.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;
using UnityFramework;

public class GuideForLetterSong : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key for guide completion: Awake writes 0 only when the key is absent, and the
    /// final step writes 1.
    /// </summary>
    public static readonly string GUIDE = "isDoLetterSongGuide";

    [SerializeField]
    GameObject _goStepOne;
    [SerializeField]
    GameObject _goStepTwo;
    [SerializeField]
    GameObject _goStepThree;

    [SerializeField]
    GameObject _goLeftGuide;
    [SerializeField]
    GameObject _goRightGuide;

    [SerializeField]
    Transform _transLeftStick;
    [SerializeField]
    Transform _transRightStick;

    [SerializeField]
    Transform _transLeftDrum;
    [SerializeField]
    Transform _transRightDrum;

    [SerializeField]
    AudioClip _audioGuide;
    [SerializeField]
    AudioClip _bgm;
    AudioClip _audioLeft;
    AudioClip _audioRight;

    /// <summary>
    /// Count of completed strokes; reset in Init, incremented only by the StepXComplete methods and
    /// read by ToNextStep to choose the stage.
    /// </summary>
    int _curStep;
    /// <summary>
    /// Seconds per stick rotation, so one stroke (out and back) takes about 0.8 seconds.
    /// </summary>
    float _animInterval = 0.4f;

    RawImage _imgLeftGuide;
    RawImage _imgRightGuide;

    /// <summary>
    /// Filled from the loaded asset by name suffix: the name ending in 1 goes to _anim01, shown
    /// when a stroke completes, and the name ending in 2 goes to _anim02, shown while the stick
    /// moves.
    /// </summary>
    Texture2D _anim01;
    Texture2D _anim02;

    private void Awake()
    {
        if(false == PlayerPrefs.HasKey(GUIDE))
        {
            PlayerPrefs.SetInt(GUIDE, 0);
        }
        // Init runs only when this message arrives, so the guide stays idle until another part of
        // the game sends the two drum clips.
        BroadcastManager.AddListener<AudioClip,AudioClip>((ushort)CUSTOMMESSAGE.GetLetterSongGuideSong, Init);
        _imgLeftGuide = _goLeftGuide.GetComponent<RawImage>();
        _imgRightGuide = _goRightGuide.GetComponent<RawImage>();
    }

    private void OnDisable()
    {
        BroadcastManager.RemoveListener<AudioClip, AudioClip>((ushort)CUSTOMMESSAGE.GetLetterSongGuideSong, Init);
        AudioManager.Instance.StopSound(_bgm);
        _bgm.UnloadAudioData();
        _audioGuide.UnloadAudioData();
    }

    private void Init(AudioClip left,AudioClip right)
    {
        AudioManager.Instance.PlaySound(_bgm, false);
        AudioManager.Instance.PlaySound(_audioGuide, true);
        _curStep = 0;
        _audioLeft = left;
        _audioRight = right;

        LoadAsset();
    }

    void LoadAsset()
    {
        AssetItem item = new AssetItem("uitexture/game", new string[] { "UI_Game_Gesture1", "UI_Game_Gesture2" })
            .SetHotUpdate(true).SetFinishCallBack(LoadAssetDone);
        ResourcesManager.Instance.Load(item);
    }

    void LoadAssetDone(AssetItem assetItem)
    {
        // Textures are taken only on a finished load, but ToNextStep runs on any outcome, leaving
        // the textures unassigned or as previously loaded.
        if(assetItem.AssetStage == EASSETSTAGE.Finsh)
        {
            foreach(string name in assetItem.AssetNameList)
            {
                Texture2D tex = (Texture2D)assetItem.AssetObjectDic[name];
                if (name.EndsWith("1"))
                {
                    _anim01 = tex;
                }
                else if (name.EndsWith("2"))
                {
                    _anim02 = tex;
                }
            }
            ResourcesManager.Instance.UnLoad(assetItem);
        }
        ToNextStep();
    }

    void StepOne()
    {
        _imgLeftGuide.texture = _anim02;
        // The strike happens in the completion callback, after this 0° rotation has taken
        // _animInterval.
        _transLeftStick.DORotate(new Vector3(0, 0, 0), _animInterval).OnComplete(StepOneComplete);
    }

    void StepOneComplete()
    {
        // Incremented before ToNextStep is chained, so the switch sees the new count; from 0 this
        // becomes 1 and case 1 repeats step one.
        _curStep++;
        _imgLeftGuide.texture = _anim01; 
        // Squashes the drum to 0.973 of its Y scale over 0.05 s and yoyos back once, a 0.1 s pulse
        // ending at the starting scale.
        _transLeftDrum.DOScale(new Vector3(1, 0.973f, 1), 0.05f).SetLoops(2, LoopType.Yoyo);
        AudioManager.Instance.PlaySound(_audioLeft, true);
        // Chaining ToNextStep on the return rotation starts the next stroke only after this one
        // finishes.
        _transLeftStick.DORotate(new Vector3(0, 0, 26.5f), _animInterval).OnComplete(ToNextStep);
    }

    void StepTwo()
    {
        _imgRightGuide.texture = _anim02;
        // The right stick keeps Y at 180 and swings between 45° and 67.5° on Z, mirroring the left
        // stick's 0° to 26.5°.
        _transRightStick.DORotate(new Vector3(0, 180, 45), _animInterval).OnComplete(StepTwoComplete);
    }

    void StepTwoComplete()
    {
        _curStep++;
        _imgRightGuide.texture = _anim01;
        _transRightDrum.DOScale(new Vector3(1, 0.973f, 1), 0.05f).SetLoops(2, LoopType.Yoyo);
        AudioManager.Instance.PlaySound(_audioRight, true);
        _transRightStick.DORotate(new Vector3(0, 180, 67.5f), _animInterval).OnComplete(ToNextStep);
    }

    void StepThree()
    {
        _imgLeftGuide.texture = _anim02;
        // The left tween has no callback; both tweens use _animInterval, so the right stick's
        // completion stands in for both.
        _transLeftStick.DORotate(new Vector3(0, 0, 0), _animInterval);
        _imgRightGuide.texture = _anim02;
        _transRightStick.DORotate(new Vector3(0, 180, 45), _animInterval).OnComplete(StepThreeComplete);
    }

    void StepThreeComplete()
    {
        _curStep++;
        _imgLeftGuide.texture = _anim01;
        _imgRightGuide.texture = _anim01;
        AudioManager.Instance.PlaySound(_audioLeft, true);
        AudioManager.Instance.PlaySound(_audioRight, true);
        _transLeftDrum.DOScale(new Vector3(1, 0.973f, 1), 0.05f).SetLoops(2, LoopType.Yoyo);
        _transRightDrum.DOScale(new Vector3(1, 0.973f, 1), 0.05f).SetLoops(2, LoopType.Yoyo);
        _transLeftStick.DORotate(new Vector3(0, 0, 26.5f), _animInterval);
        _transRightStick.DORotate(new Vector3(0, 180, 67.5f), _animInterval).OnComplete(ToNextStep);
    }

    void ToNextStep()
    {
        // Example: after the seventh completed stroke _curStep is 7, which falls to default and
        // ends the guide.
        switch (_curStep)
        {
            case 0:
            case 1:
                _goLeftGuide.SetActive(true);
                _goRightGuide.SetActive(false);
                _goStepOne.SetActive(true);
                _goStepTwo.SetActive(false);
                _goStepThree.SetActive(false);
                StepOne();
                break;
            case 2:
            case 3:
                _goLeftGuide.SetActive(false);
                _goRightGuide.SetActive(true);
                _goStepOne.SetActive(false);
                _goStepTwo.SetActive(true);
                _goStepThree.SetActive(false);
                StepTwo();
                break;
            case 4:
            case 5:
            case 6:
                _goLeftGuide.SetActive(true);
                _goRightGuide.SetActive(true);
                _goStepOne.SetActive(false);
                _goStepTwo.SetActive(false);
                _goStepThree.SetActive(true);
                StepThree();
                break;
            default:
                BroadcastManager.Broadcast((ushort)CUSTOMMESSAGE.NextLetterSong);
                PlayerPrefs.SetInt(GUIDE, 1);
                gameObject.SetActive(false);
                break;
        }
    }
}
