/*
 * Runs the main menu screen. OnCreate binds the buttons and starts looping tweens. OnVisible hides
 * the back button through a broadcast, subscribes to the parent lock result, and, when the network
 * check passes, waits for navigation data to toggle the optional buttons; OnStop drops that
 * subscription. Settings sit behind a parent lock: OnSettingClick opens the lock, and
 * ParentLockResult closes it and then either opens settings or re-enables input. The named click
 * handlers all act only while the inherited _handelAble flag is true. The back key opens a quit
 * confirmation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIMainMenu : UIBase {
    #region Field
    [SerializeField]
    private Button SettingBtn = null;

    [SerializeField]
    private Button AppRecommendBtn = null;    
    
    [SerializeField]
    private Button AnimaCityBtn = null;

    [SerializeField]
    private Button NewsBtn = null;
    
    [SerializeField]
    private Button MagicCardBtn = null;
    
    [SerializeField]
    private Button PlayGameBtn = null;
    
    [SerializeField]
    private Button Logo = null;

    [SerializeField]
    private Button UnlockLetterBtn = null;
    
    [SerializeField]
    private Button LockLetterBtn = null;
    
    [SerializeField]
    private Image Stars1 = null;
    
    [SerializeField]
    private Image Stars2 = null;

    private bool _showAnimaCity;

    private bool _showDiscover;

    private bool _showAppRecommend;

    private string _animaCityUrl = null;

    private Sequence _playGameBtnScale;
    #endregion

    #region SystemMessages

    public override void OnCreate()
    {
        base.OnCreate();
        // OnPlayGameClick opens this Waiting UI just before closing the menu, and creating the
        // menu closes it again.
        UIManager.Instance.CloseUI(EUITYPE.Waiting);
        SettingBtn.onClick.AddListener(OnSettingClick);
        AppRecommendBtn.onClick.AddListener(OnAppRecommendClick);
        AnimaCityBtn.onClick.AddListener(OnAnimaCityClick);
        NewsBtn.onClick.AddListener(OnNewsClick);
        PlayGameBtn.onClick.AddListener(OnPlayGameClick);
        Logo.onClick.AddListener(OnPlayGameClick);
        MagicCardBtn.onClick.AddListener(OnMagicCardClick);
        // These two call AllLetter directly and skip the _handelAble check the named handlers use.
        UnlockLetterBtn.onClick.AddListener(() => { AllLetter.UnLockAllLetter(); });
        LockLetterBtn.onClick.AddListener(() => { AllLetter.LockAllLetter(); });
        PlaySceneAnima();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        SettingBtn.onClick.RemoveListener(OnSettingClick);
        AppRecommendBtn.onClick.RemoveListener(OnAppRecommendClick);
        AnimaCityBtn.onClick.RemoveListener(OnAnimaCityClick);
        NewsBtn.onClick.RemoveListener(OnNewsClick);
        PlayGameBtn.onClick.RemoveListener(OnPlayGameClick);
        Logo.onClick.RemoveListener(OnPlayGameClick);
        MagicCardBtn.onClick.RemoveListener(OnMagicCardClick);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        // When the check fails no coroutine starts, so the three optional buttons keep their
        // prefab visibility.
        if (CmdNetStageWarring.CheckNetStage())
        {
            StartCoroutine(InitMainMenuNav());
        }
        BroadcastManager.Broadcast((ushort)Common.E_PROTOCOL_CODE.ET_SHOW_BACK_BUTTON_STATE, false);
        // Added on every OnVisible and removed in OnStop, so ParentLockResult only runs between
        // those two calls.
        BroadcastManager.AddListener<bool>((ushort)Common.E_PROTOCOL_CODE.BACK_FROM_PARENT_LOCK, ParentLockResult);
    }

    public override void OnStop()
    {
        base.OnStop();
        BroadcastManager.RemoveListener<bool>((ushort)Common.E_PROTOCOL_CODE.BACK_FROM_PARENT_LOCK, ParentLockResult);
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnPause()
    {
        base.OnPause();
    }
    #endregion

    private void PlaySceneAnima()
    {
        // Each star fades to transparent over 2 seconds and back, endlessly (-1 loops, Yoyo); the
        // play button scales from its current size to 0.9 and back every 1.5 seconds.
        Stars1.DOColor(new Color(228 / 255f, 228 / 255f, 228 / 255f, 0),2f)
            .SetLoops(-1, LoopType.Yoyo);
        Stars2.DOColor(new Color(228 / 255f, 228 / 255f, 228 / 255f, 0), 2f)
            .SetLoops(-1, LoopType.Yoyo);
        PlayGameBtn.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f),1.5f)
            .SetLoops(-1, LoopType.Yoyo);
    }

    public override void OnBackPressed()
    {
        // OnQuitTipWindowShow receives the opened window and fills in its text and callbacks.
        UIManager.Instance.OpenUI(EUITYPE.TipWindow, OnQuitTipWindowShow);
    }

    #region Function
    public System.Collections.IEnumerator InitMainMenuNav()
    {
        // Checked once per frame; if navigation never arrives, the coroutine keeps waiting and the
        // buttons stay unchanged.
        yield return new WaitUntil(() =>
        {
            return ProxyNetData.Instance.navigation != null;
        });

        AnimaCityBtn.gameObject.SetActive(ProxyNetData.Instance.navigation.AnimCityShow);
        AppRecommendBtn.gameObject.SetActive(ProxyNetData.Instance.navigation.MoreAppShow);
        NewsBtn.gameObject.SetActive(ProxyNetData.Instance.navigation.DiscoveryShow);
    }

    private void OnSettingClick()
    {
        if (_handelAble)
        {
            // The outcome is handled in ParentLockResult, which closes this lock window in both
            // cases.
            UIManager.Instance.OpenUI(EUITYPE.ParentLock, null);
        }
    }

    private void OnAppRecommendClick()
    {
        if (_handelAble)
        {
            UIManager.Instance.OpenUI(
                    EUITYPE.MoreApp,
                    (uibase) =>
                    {
                        UIMoreApp moreApp = uibase as UIMoreApp;
                        // Stores the button's world position so the MoreApp panel's Close tween
                        // shrinks back toward it.
                        moreApp.ClosePos = AppRecommendBtn.image.rectTransform.position;
                    }
            );
        }
    }

    private void OnAnimaCityClick()
    {
        if (!_handelAble) return;

        if (!CmdNetStageWarring.CheckNetStage())
        {
            // This same handler is handed to the no-network tip as its first callback; nothing
            // else happens until it runs again.
            CmdNetStageWarring.ShowNoneNetWorkTipWindow(
                OnAnimaCityClick, null);
            return;
        }
        if (_animaCityUrl != null && _animaCityUrl.Length > 0)
        {
            UIAnimaCity.URL = _animaCityUrl;
        }
        UIManager.Instance.OpenUI(EUITYPE.AnimaCity, null);
        UmengHandle.Instance.Event(UmengEvent.index_cartoon);
    }

    private void OnNewsClick()
    {
        if (!_handelAble) return;

        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkTipWindow(
                OnNewsClick, null);
            return;
        }

        UIManager.Instance.OpenUI(EUITYPE.Discovery, null);
        UmengHandle.Instance.Event(UmengEvent.index_news);
    }

    private void OnPlayGameClick()
    {
        if (_handelAble)
        {
            // Order matters: Waiting is shown and CMD_SHOW_MAINICON broadcast before this menu
            // closes itself.
            UIManager.Instance.OpenUI(EUITYPE.Waiting, null);
            UmengHandle.Instance.Event(UmengEvent.index_start);
            BroadcastManager.Broadcast((ushort)Common.E_PROTOCOL_CODE.CMD_SHOW_MAINICON);
            UIManager.Instance.CloseUI(this);
        }
    }

    private void OnMagicCardClick()
    {
        if (_handelAble)
        {
            UIManager.Instance.OpenUI(EUITYPE.MagicWordCard, null);
            UmengHandle.Instance.Event(UmengEvent.index_card);
        }
    }

    private void PlayBtnOnShow()
    {
        if (PlayGameBtn.gameObject.activeSelf)
        {
            _playGameBtnScale = DOTween.Sequence();
            _playGameBtnScale.SetEase(Ease.Linear);
            _playGameBtnScale.Append(PlayGameBtn.transform.DOScale(1.1f, 1.0f));
            _playGameBtnScale.Append(PlayGameBtn.transform.DOScale(1f, 1.0f));
            _playGameBtnScale.SetLoops(-1);
        }
    }

    /// <summary>
    /// passed is true when the parent passed the lock, and then settings open. When it is false the
    /// lock was dismissed and input is enabled again.
    /// </summary>
    private void ParentLockResult(bool passed)
    {
        UIManager.Instance.CloseUI(EUITYPE.ParentLock);

        if (!passed)
        {
            // Only the dismissed case touches _handelAble; the passed case leaves it as it is and
            // opens settings.
            _handelAble = true;
            UmengHandle.Instance.Event(UmengEvent.verify_close);
        }
        else
        {
            UIManager.Instance.OpenUI(EUITYPE.Setting, null);
            UmengHandle.Instance.Event(UmengEvent.index_parents);
        }
    }

    private void OnQuitTipWindowShow(UIBase uibase)
    {
        UITipWindow tipWindow = uibase as UITipWindow;
        // A confirm-quit prompt with no second line of text; OK quits and Cancel just closes the
        // window.
        tipWindow.SetData("确定退出程序吗?", string.Empty, "确  定", "取  消", OKCallback, CancelCallback);
    }

    private void OKCallback()
    {
        // Application.Quit does nothing in the editor, so the tip window is closed explicitly
        // afterward.
        Application.Quit();
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
    }

    private void CancelCallback()
    {
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
    }
    #endregion
}
