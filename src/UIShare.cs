/*
 * Sends the stored share info to one of four targets, chosen by the button pressed. Each click
 * first checks the network and that share data exists, then records an analytics event. The share
 * info is read only once, in Awake, so data that arrives later is not seen by this instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShare : MonoBehaviour {
    [SerializeField] private Button _btnWeChat;
    [SerializeField] private Button _btnFriend;
    [SerializeField] private Button _btnQQ;
    [SerializeField] private Button _btnQZone;
    
    [SerializeField] private Text  _Title;
    private ShareInfo _shareInfo;

    private void Awake()
    {
        if (ProxyNetData.Instance.ShareData != null)
        {
            _shareInfo = ProxyNetData.Instance.ShareData;
        }
        AddEvent();
    }

    /// <summary>
    /// Sets only the title text; the shared content comes from the data read in Awake.
    /// </summary>
    public void Init(string str)
    {
        _Title.text = str;
    }

    private void AddEvent()
    {
        _btnWeChat.onClick.AddListener(OnWeChatClick);
        _btnFriend.onClick.AddListener(OnFriendClick);
        _btnQQ.onClick.AddListener(OnQQClick);
        _btnQZone.onClick.AddListener(OnQZoneClick);
    }

    private void RemoveEvent()
    {
        _btnWeChat.onClick.RemoveListener(OnWeChatClick);
        _btnFriend.onClick.RemoveListener(OnFriendClick);
        _btnQQ.onClick.RemoveListener(OnQQClick);
        _btnQZone.onClick.RemoveListener(OnQZoneClick);
    }

    private void OnWeChatClick()
    {
        // Passes itself to CheckNetWork, so the no-network tip window receives this same handler.
        if (CheckNetWork(OnWeChatClick))
        {
            ShareTool.Instance.ShareWebToWeChat(_shareInfo);

            UmengHandle.Instance.Event(UmengEvent.game_wechatfriend);
        }
    }

    /// <summary>
    /// 微信朋友圈
    /// </summary>
    private void OnFriendClick()
    {
        if (CheckNetWork(OnFriendClick))
        {
            ShareTool.Instance.ShareWebToWeChatMoments(_shareInfo);

            UmengHandle.Instance.Event(UmengEvent.game_wechatzone);
        }
    }

    private void OnQQClick()
    {
        if (CheckNetWork(OnQQClick))
        {
            ShareTool.Instance.ShareWebToQQ(_shareInfo);

            UmengHandle.Instance.Event(UmengEvent.game_qqfriend);
        }
    }

    private void OnQZoneClick()
    {
        if (CheckNetWork(OnQZoneClick))
        {
            ShareTool.Instance.ShareWebToQZone(_shareInfo);

            UmengHandle.Instance.Event(UmengEvent.game_qqzone);
        }
    }
    
    /// <summary>
    /// Returns true only when the network check passes and share info exists. With no network it
    /// shows the tip window with the callback and returns false. With a network but no share info
    /// it returns false without any message.
    /// </summary>
    private bool CheckNetWork(Callback callback)
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkTipWindow(callback);
            return false;
        }

        if (_shareInfo == null)
        {
            return false;
        }
        return true;
    }
}
