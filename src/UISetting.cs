/*
 * Drives a portrait settings screen. Its buttons open child panels or a QR-code overlay, the back
 * key closes whichever of them is open before closing the screen, and fades run when it appears
 * and disappears. OnCreate wires button and broadcast listeners, and OnDestroy removes the same
 * set. OnVisible switches to portrait, opens the person-center panel and requests QR images, whose
 * callbacks replace the inspector textures the code buttons display. The disappear fade switches
 * back to landscape before handing the finish callback to the base class.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UISetting : UIBase {
    [SerializeField] private Button _btnHome;
    [SerializeField] private Button _btnAboutUs;
    [SerializeField] private Button _btnRestTime;
    [SerializeField] private Button _btnFeedBack;
    [SerializeField] private Button _btnRecFriend;
    [SerializeField] private Button _btnEdit;
    [SerializeField] private Button _btnHead;
    [SerializeField] private SettingChildPanelBase _personCenterPanel;
    [SerializeField] private SettingChildPanelBase _BabyDataPanel;
    [SerializeField] private SettingChildPanelBase _aboutUsPanel;
    [SerializeField] private SettingChildPanelBase _restTimePanel;
    [SerializeField] private SettingChildPanelBase _feedBackPanel;
    [SerializeField] private SettingChildPanelBase _recFriendPanel;

    /// <summary>
    /// Taken from the same GameObject in OnCreate; both fade coroutines read and write its alpha,
    /// so the screen needs a CanvasGroup component.
    /// </summary>
    private CanvasGroup _canvasSelf;
    
    [SerializeField] private Button _btnAppCode;
    [SerializeField] private Button _btnWeChatCode;
    [SerializeField] private GameObject _goCodePanel;
    [SerializeField] private RawImage _imgBgCode;
    [SerializeField] private RawImage _imgCode;
    [SerializeField] private Texture2D _appImage;
    [SerializeField] private Texture2D _wechatImage;
    [SerializeField] private Texture2D _appBgImage;
    [SerializeField] private Texture2D _wechatBgImage;
    
    public override void OnCreate() {
        base.OnCreate();
        _canvasSelf = GetComponent<CanvasGroup>();
        
        _btnHome.onClick.AddListener(OnBackPressed);
        // The edit and head buttons share one handler, so both open the baby data panel.
        _btnEdit.onClick.AddListener(OnEditClick);
        _btnHead.onClick.AddListener(OnEditClick);
        _btnRecFriend.onClick.AddListener(OnRecFriendClick);
        _btnAboutUs.onClick.AddListener(OnAboutUsClick);
        _btnRestTime.onClick.AddListener(OnRestTimeClick);
        _btnFeedBack.onClick.AddListener(OnFeedBackClick);
        _btnWeChatCode.onClick.AddListener(OnWeChatCodeClick);
        _btnAppCode.onClick.AddListener(OnAppCodeClick);

        // The HideMainCanvas broadcast carries a bool: true opens the person-center panel and
        // false closes it.
        BroadcastManager.AddListener<bool>(BroadcastName.HideMainCanvas, SetPersonCenterPanelActive);
    }

    public override void OnDestroy() {
        base.OnDestroy();
        _btnHome.onClick.RemoveListener(OnBackPressed);
        _btnEdit.onClick.RemoveListener(OnEditClick);
        _btnHead.onClick.RemoveListener(OnEditClick);
        _btnRecFriend.onClick.RemoveListener(OnRecFriendClick);
        _btnAboutUs.onClick.RemoveListener(OnAboutUsClick);
        _btnRestTime.onClick.RemoveListener(OnRestTimeClick);
        _btnFeedBack.onClick.RemoveListener(OnFeedBackClick);
        _btnWeChatCode.onClick.RemoveListener(OnWeChatCodeClick);
        _btnAppCode.onClick.RemoveListener(OnAppCodeClick);

        BroadcastManager.RemoveListener<bool>(BroadcastName.HideMainCanvas, SetPersonCenterPanelActive);
    }

    /// <summary>
    /// Runs each time the screen is shown: it forces portrait, broadcasts DoorChangeVisiblity with
    /// false, reopens the person-center panel and requests fresh QR textures.
    /// </summary>
    public override void OnVisible() {
        base.OnVisible();
        Screen.orientation = ScreenOrientation.Portrait;
        BroadcastManager.Broadcast(BroadcastName.DoorChangeVisiblity, false);
        InitPersonCenter();
        UpdateCode();
    }

    public override void OnStop() {
        base.OnStop();
    }

    public override void OnResume() {
        base.OnResume();
    }

    public override void OnPause() {
        base.OnPause();
    }

    /// <summary>
    /// Back closes only the first open layer, checked in this order: baby data, about us, rest
    /// time, feedback, recommend friend, then the code overlay. The screen itself closes only when
    /// none of these is active. For example, with about us and the overlay both open, one press
    /// closes about us and the next closes the overlay.
    /// </summary>
    public override void OnBackPressed() {
        if (_BabyDataPanel.gameObject.activeInHierarchy) {
            _BabyDataPanel.Close();
        }else if (_aboutUsPanel.gameObject.activeInHierarchy) {
            _aboutUsPanel.Close();
        }else if (_restTimePanel.gameObject.activeInHierarchy) {
            _restTimePanel.Close();
        }else if (_feedBackPanel.gameObject.activeInHierarchy) {
            _feedBackPanel.Close();
        }else if (_recFriendPanel.gameObject.activeInHierarchy) {
            _recFriendPanel.Close();
        }
        else if (_goCodePanel.gameObject.activeInHierarchy) {
            _goCodePanel.SetActive(false);
        }
        else {
            UIManager.Instance.CloseUI(this);
        }
    }

    public override IEnumerator AppearAnimation() {
        base.AppearAnimation();
        // Starts fully transparent and waits 0.2 s. It then raises alpha by 0.05 per fixed-update
        // step, about 20 steps, until alpha reaches 1.
        _canvasSelf.alpha = 0;
        yield return new WaitForSeconds(0.2f);
        while (_canvasSelf.alpha != 1) {
            _canvasSelf.alpha += 0.05f;
            yield return new WaitForFixedUpdate();
        }
    }

    public override void DisappearAnimation(Callback finishAction) {
        StartCoroutine(IEDisappearAnimation(finishAction));
    }

    private IEnumerator IEDisappearAnimation(Callback finishAction) {
        // Orientation returns to landscape before the fade, the reverse of the portrait switch in
        // OnVisible; finishAction reaches the base class only after alpha has fallen to 0.
        Screen.orientation = ScreenOrientation.Landscape;
        yield return new WaitForSeconds(0.2f);
        while (_canvasSelf.alpha != 0) {
            _canvasSelf.alpha -= 0.05f;
            yield return new WaitForFixedUpdate();
        }
        base.DisappearAnimation(finishAction);
    }
    
    private void SetPersonCenterPanelActive(bool active) {
            if (active) {
                _personCenterPanel.Open();
            }
            else {
                _personCenterPanel.Close();
            }
    }

    private void InitPersonCenter() {
        _personCenterPanel.Open();
    }

    private void OnEditClick() {
        _BabyDataPanel.Open();
        UmengHandle.Instance.Event(UmengEvent.parents_message);
    }

    private void OnAboutUsClick() {
        _aboutUsPanel.Open();
        UmengHandle.Instance.Event(UmengEvent.parents_aboutus);
    }

    private void OnRestTimeClick() {
        _restTimePanel.Open();
        UmengHandle.Instance.Event(UmengEvent.parents_rest);
    }

    private void OnFeedBackClick() {
        _feedBackPanel.Open();
        UmengHandle.Instance.Event(UmengEvent.parents_view);
    }

    private void OnRecFriendClick() {
        _recFriendPanel.Open();
        UmengHandle.Instance.Event(UmengEvent.parents_share);
    }
    
    /// <summary>
    /// Requests each QR picture whose URL is set. When the info or a URL is null or empty, nothing
    /// is requested and the inspector textures stay in use.
    /// </summary>
    private void UpdateCode() {
        if (ProxyNetData.Instance.AboutusInfo != null) {
            var info = ProxyNetData.Instance.AboutusInfo;
            if (!string.IsNullOrEmpty(info.DownLoadQRURL)) {
                info.GetPic(info.DownLoadQRURL, GetDownLoadQRPic);
            }

            if (!string.IsNullOrEmpty(info.WechatQRURL)) {
                info.GetPic(info.WechatQRURL, GetWechatQRPic);
            }
        }
    }

    private void OnWeChatCodeClick() {
        // The code texture is read at click time, so a downloaded texture appears only after its
        // callback has stored it; SetNativeSize resizes each RawImage to its texture.
        _imgBgCode.texture = _wechatBgImage;
        _imgBgCode.SetNativeSize();
        _imgCode.texture= _wechatImage;
        _imgCode.SetNativeSize();
        _goCodePanel.SetActive(true);
    }
    
    private void OnAppCodeClick() {
        _imgBgCode.texture = _appBgImage;
        _imgBgCode.SetNativeSize();
        _imgCode.texture= _appImage;
        _imgCode.SetNativeSize();
        _goCodePanel.SetActive(true);
    }

    public void OnCodePanelClick() {
        _goCodePanel.SetActive(false);
    }

    /// <summary>
    /// Null results are ignored, so a failed download leaves the previous texture in _appImage.
    /// </summary>
    private void GetDownLoadQRPic(Texture2D texture) {
        if (texture != null) {
            _appImage = texture;
        }
    }
    private void GetWechatQRPic(Texture2D texture) {
        if (texture != null) {
            _wechatImage = texture;
        }
    }
}
