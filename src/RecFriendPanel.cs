/*
 * Shows four share buttons, and each one passes the cached share data to a ShareTool method and
 * records an event through UmengHandle, but only when the network check passes and share data
 * exists. Open and Close do not call the base versions, so this panel broadcasts no Button_Close
 * event. It also closes itself when a ParentPanel_Close broadcast arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class RecFriendPanel : SettingChildPanelBase
{
    [SerializeField]
    private Button _btnWeChat;
    [SerializeField]
    private Button _btnFriend;
    [SerializeField]
    private Button _btnQQ;
    [SerializeField]
    private Button _btnQZone;
    [SerializeField]
    private Button _btnCancel;

    private ShareInfo _shareInfo;

    public override void Open()
    {
        gameObject.SetActive(true);
        // When no share data is available, the value cached earlier is kept, or null on the first
        // open, and CheckNetWork then blocks every share.
        if (ProxyNetData.Instance.ShareData != null)
                _shareInfo = ProxyNetData.Instance.ShareData;
        AddEvent();
    }

    public override void Close()
    {
        gameObject.SetActive(false);
        RemoveEvent();
    }

    private void AddEvent()
    {
        _btnWeChat.onClick.AddListener(OnWeChatClick);
        _btnFriend.onClick.AddListener(OnFriendClick);
        _btnQQ.onClick.AddListener(OnQQClick);
        _btnQZone.onClick.AddListener(OnQZoneClick);
        _btnCancel.onClick.AddListener(Close);

        BroadcastManager.AddListener<bool>((ushort)EventType.ParentPanel_Close, SetShareBackAble);
    }

    private void RemoveEvent()
    {
        _btnWeChat.onClick.RemoveListener(OnWeChatClick);
        _btnFriend.onClick.RemoveListener(OnFriendClick);
        _btnQQ.onClick.RemoveListener(OnQQClick);
        _btnQZone.onClick.RemoveListener(OnQZoneClick);
        _btnCancel.onClick.RemoveListener(Close);

        BroadcastManager.RemoveListener<bool>((ushort)EventType.ParentPanel_Close, SetShareBackAble);
    }

    /// <summary>
    /// The broadcast bool is ignored: any ParentPanel_Close event closes the panel and removes the
    /// listeners.
    /// </summary>
    private void SetShareBackAble(bool boo)
    {
        Close();
    }

    private void OnWeChatClick()
    {
        if(CheckNetWork(OnWeChatClick))
        {
            ShareTool.Instance.ShareWebToWeChat(_shareInfo);
            UmengHandle.Instance.Event(UmengEvent.parents_wechatfriend);
        }
    }

    private void OnFriendClick()
    {
        if(CheckNetWork(OnFriendClick))
        {
            ShareTool.Instance.ShareWebToWeChatMoments(_shareInfo);
            UmengHandle.Instance.Event(UmengEvent.parents_wechatzone);
        }
    }

    private void OnQQClick()
    {
        if(CheckNetWork(OnQQClick))
        {
            ShareTool.Instance.ShareWebToQQ(_shareInfo);
            UmengHandle.Instance.Event(UmengEvent.parents_qqfriend);
        }
    }

    private void OnQZoneClick()
    {
        if(CheckNetWork(OnQZoneClick))
        {
            ShareTool.Instance.ShareWebToQZone(_shareInfo);
            UmengHandle.Instance.Event(UmengEvent.parents_qqzone);
        }
    }

    private bool CheckNetWork(Callback callback)
    {
        // No network shows a toast through DeviceEventHandle and returns false; missing share info
        // returns false with no message.
        if (!CmdNetStageWarring.CheckNetStage())
        {
            DeviceEventHandle.Instance.CallFunction("MakeToast", "好像没有网络了？");
            return false;
        }

        if(_shareInfo == null)
            return false;

        return true;
    }
}
