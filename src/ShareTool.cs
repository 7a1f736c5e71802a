/// <summary>
/// 分享：把分享内容和图片交给原生桥
/// </summary>
public class ShareTool
{
    private static ShareTool _instance;

    public static ShareTool Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ShareTool();
            }
            return _instance;
        }
    }

    public void ShareWebToWeChat(ShareInfo info)
    {
        ShareWeb("WeChat", info);
    }

    public void ShareWebToWeChatMoments(ShareInfo info)
    {
        ShareWeb("WeChatMoments", info);
    }

    public void ShareWebToQQ(ShareInfo info)
    {
        ShareWeb("QQ", info);
    }

    public void ShareWebToQZone(ShareInfo info)
    {
        ShareWeb("QZone", info);
    }

    /// <summary>
    /// Every public share method funnels here. The native bridge receives the function name
    /// ShareWeb, then the platform, title, text, link and the image path from info.ImagePath(), in
    /// that order, so the native side must read its arguments in the same order.
    /// </summary>
    private void ShareWeb(string platform, ShareInfo info)
    {
        DeviceEventHandle.Instance.CallFunction("ShareWeb", platform, info.Title, info.Info, info.URL, info.ImagePath());
    }
}
