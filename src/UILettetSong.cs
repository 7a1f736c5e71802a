/*
 * Runs the letter-song screen: on show it loads a star effect prefab, then the song video, then
 * plays a note sound whose callback either hands the drum clips to the first-time guide or starts
 * the video. Update treats the video as finished a few frames before its end, stops it, counts the
 * play and opens the step-result screen, which receives the count and PlayVideo for a replay. The
 * two drum buttons play a sound and animate a stick and a drum squash, touches on the video spawn
 * short-lived effects, and hiding the screen restores background music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityFramework;
using DG.Tweening;

/// <summary>
/// 字母歌
/// </summary>
public class UILettetSong : UIBase
{
    /// <summary>
    /// 特效位置
    /// </summary>
    private Vector2 _effectPos = Vector2.zero;
    /// <summary>
    /// 视频素材
    /// </summary>
    private VideoClip _videoClip;
    /// <summary>
    /// 点击特效
    /// </summary>
    private GameObject _goEffect;
    /// <summary>
    /// 播放共多少次
    /// </summary>
    private int _playTime;
    [SerializeField]
    private VideoPlayer _videoPlayer;
    /// <summary>
    /// 鼓音效
    /// </summary>
    [SerializeField]
    private AudioClip _audioLeft, _audioRight, _audioNode;
    [SerializeField]
    private Button _btnBack, _btnLeftDrum, _btnRightDrum;
    [SerializeField]
    private Transform _transLeftStick, _transRightStick;
    [SerializeField]
    private GameObject _guidePanel,_goDrumMask;
    /// <summary>
    /// 动画时间
    /// </summary>
    private float _animInterval = 0.05f;
    [SerializeField]
    private RawImage _imgVideo;
    public override void OnCreate()
    {
        base.OnCreate();
        //第一次显示引导
        _guidePanel.SetActive(PlayerPrefs.GetInt(GuideForLetterSong.GUIDE) == 0 ? true : false);
        _btnBack.onClick.AddListener(OnBackPressed);
        _btnLeftDrum.onClick.AddListener(OnLeftDrumClick);
        _btnRightDrum.onClick.AddListener(OnRightDrumClick);
        // Lets a PlayLetterSongVideo broadcast from outside this panel start playback.
        BroadcastManager.AddListener((ushort)EGameEvent.PlayLetterSongVideo,PlayVideo);
        BroadcastManager.AddListener<bool>((ushort)EGameEvent.Rest,OnRest);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        _btnBack.onClick.RemoveListener(OnBackPressed);
        _btnLeftDrum.onClick.RemoveListener(OnLeftDrumClick);
        _btnRightDrum.onClick.RemoveListener(OnRightDrumClick);
        // Unregisters the same delegates, so later broadcasts no longer reach this destroyed
        // panel.
        BroadcastManager.RemoveListener((ushort)EGameEvent.PlayLetterSongVideo, PlayVideo);
        BroadcastManager.RemoveListener<bool>((ushort)EGameEvent.Rest,OnRest);
        //释放加载的资源
        ReleaseAsset();
    }

    public override void OnVisible()
    {
        base.OnVisible();
        // The Waiting screen stays open until LoadVideoDone closes it, after both loads have
        // completed.
        UIManager.Instance.OpenUI(EUITYPE.Waiting);
        //重置播放次数
        _playTime = 0;
        //暂停背景音乐
        AudioManager.Instance.PushMusic();
        //加载资源
        LoadAsset();
        //友盟统计
        UmengHandle.Instance.StartLevel(UmengLevel.LetterSong);
    }




    public override void OnStop()
    {
        base.OnStop();
        AudioManager.Instance.StopSound(_audioNode);
        AudioManager.Instance.PlayMusic();
        //友盟统计
        UmengHandle.Instance.FinishLevel(UmengLevel.LetterSong);
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnBackPressed()
    {
        if (!_guidePanel.activeInHierarchy)
        {
            UIManager.Instance.CloseUI(this);
        }
    }

    void Update()
    {
        //视频播放完成
        if (_videoPlayer.isPlaying && (_videoPlayer.frame + 5) >= (long)_videoPlayer.frameCount)
        {
            _playTime++;
            _videoPlayer.Stop();
            UIManager.Instance.OpenUI(EUITYPE.StepResult, FinishCallBack);
        }

    }

    private void FinishCallBack(UIBase uiBase)
    {
        // Assumes the opened screen is a UIStepResult; SongShow gets the play count and PlayVideo
        // for a replay.
        UIStepResult _stepResult = uiBase as UIStepResult;
        _stepResult.SongShow(_playTime, PlayVideo);
    }

    private void ReleaseAsset()
    {
        //释放素材
        _audioLeft.UnloadAudioData();
        _audioRight.UnloadAudioData();
        _audioNode.UnloadAudioData();
        // Releases the render texture the video player draws into.
        _videoPlayer.targetTexture.Release();
    }

    private void LoadAsset()
    {
        // First step of a chain: the effect prefab loads first, and LoadAssetDone then starts the
        // video load.
        AssetItem assetItem = new AssetItem("ui/lettersong", new string[] { "starEffect" }).SetHotUpdate(true).SetFinishCallBack(LoadAssetDone);
        ResourcesManager.Instance.Load(assetItem);
    }

    private void LoadAssetDone(AssetItem assetItem)
    {
        if (assetItem.AssetStage == EASSETSTAGE.OBJECTLOADED)
        {
            // The first requested name is used as the dictionary key; the prefab reference is
            // taken before the item is unloaded.
            _goEffect = assetItem.AssetObjectDic[assetItem.AssetNameList[0]] as GameObject;
            ResourcesManager.Instance.UnLoad(assetItem);
            AssetItem item = new AssetItem("Video", new string[] { "LetterSong" }).SetHotUpdate(false).SetFinishCallBack(LoadVideoDone);
            ResourcesManager.Instance.Load(item);
        }
        else
        {
            XMDebug.LogError("加载资源失败");
        }
    }

    private void LoadVideoDone(AssetItem assetItem)
    {
        UIManager.Instance.CloseUI(EUITYPE.Waiting);
        // Unity's == null also holds for destroyed objects, so this stops if the panel went away
        // while loading.
        if (_videoPlayer == null)
        {
            return;
        }
        if (assetItem.AssetStage == EASSETSTAGE.OBJECTLOADED)
        {
            _videoClip = assetItem.AssetObjectDic[assetItem.AssetNameList[0]] as VideoClip;
            _imgVideo.gameObject.SetActive(true);
            _videoPlayer.clip = _videoClip;
            ResourcesManager.Instance.UnLoad(assetItem);
        }
        else
        {
            XMDebug.LogError("加载资源失败");
        }
        // Plays the note clip without looping, with Begin passed to PlaySound as a callback that
        // takes the clip.
        AudioManager.Instance.PlaySound(_audioNode, false, 1, Begin);
    }

    private void Begin(AudioClip clip)
    {
        // While the guide is not done, the drum clips go to the finger guide instead of starting
        // the video.
        if (PlayerPrefs.GetInt(GuideForLetterSong.GUIDE)==0)
        {
            BroadcastManager.Broadcast<AudioClip, AudioClip>((ushort)EGameEvent.FingerLetterSong,_audioLeft,_audioRight);
        }
        else
        {
            PlayVideo();
        }
    }

    private void PlayVideo()
    {
        StartCoroutine(Play());
    }

    /// <summary>
    /// Waits until playback has really started, then half a second more, and only then sets the
    /// RawImage tint to white.
    /// </summary>
    private IEnumerator Play()
    {
        _videoPlayer.Play();
        yield return new WaitUntil(() =>
        {
            return _videoPlayer.isPlaying;
        });
        yield return new WaitForSeconds(0.5f);
        _imgVideo.color = Color.white;
    }

    /// <summary>
    /// False pauses the video; true resumes it and pushes the background music again.
    /// </summary>
    private void OnRest(bool isRest)
    {
        if (!isRest)
        {
            _videoPlayer.Pause();
        }
        else
        {
            _videoPlayer.Play();
            AudioManager.Instance.PushMusic();
        }
    }

    /// <summary>
    /// 视频点击事件
    /// </summary>
    public void OnVideoClick()
    {
        // One effect per active touch: the screen position is converted into this panel's local
        // space through the UI camera, placed at z -100 and destroyed after one second.
        for (int i = 0; i < Input.touchCount; i++)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, Input.GetTouch(i).position, UIManager.Instance.UICamera(), out _effectPos);
            GameObject _tempEffect = Instantiate(_goEffect, transform);
            _tempEffect.transform.localPosition = new Vector3(_effectPos.x, _effectPos.y, -100);
            Destroy(_tempEffect, 1);
        }
    }

    private void OnLeftDrumClick()
    {
        OnDrumClick(true);
    }

    private void OnRightDrumClick()
    {
        OnDrumClick(false);
    }

    private void OnDrumClick(bool isLeft)
    {
        if (isLeft)
        {
            // DOKill(false) stops the stick's running tweens without completing them, so a quick
            // second tap restarts from the raised pose.
            _transLeftStick.DOKill(false);
            _transLeftStick.transform.localEulerAngles = new Vector3(0, 0, 26.5f);
            AudioManager.Instance.PlaySound(_audioLeft, true);

            // Left hit: snap to 26.5 degrees, swing to 0 in 0.05 s, then PlayLeftDrumAnim lifts it
            // to 15.
            _transLeftStick.DORotate(new Vector3(0, 0, 0f), _animInterval, RotateMode.Fast).OnComplete(PlayLeftDrumAnim);
        }
        else
        {
            _transRightStick.DOKill(false);
            // The right stick is mirrored with Y 180: it snaps to 67.5, swings to 45, then
            // PlayRightDrumAnim lifts it to 55.
            _transRightStick.transform.localEulerAngles = new Vector3(0, 180, 67.5f);
            AudioManager.Instance.PlaySound(_audioRight, true);

            _transRightStick.DORotate(new Vector3(0, 180, 45f), _animInterval, RotateMode.Fast).OnComplete(PlayRightDrumAnim);
        }
   }

    private void PlayLeftDrumAnim()
    {
        // Two yoyo loops of 0.02 s squash the drum to 0.973 height and back, about 0.04 s in all.
        _btnLeftDrum.transform.DOScale(new Vector3(1f, 0.973f, 1f), 0.02f).SetLoops(2, LoopType.Yoyo);
        _transLeftStick.DORotate(new Vector3(0, 0, 15), _animInterval, RotateMode.Fast);
    }

    private void PlayRightDrumAnim()
    {
        _btnRightDrum.transform.DOScale(new Vector3(1f, 0.973f, 1f), 0.02f).SetLoops(2, LoopType.Yoyo);
        _transRightStick.DORotate(new Vector3(0, 180, 55), _animInterval, RotateMode.Fast);
    }
}
