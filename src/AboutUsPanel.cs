/*
 * Shows the about screen from data already cached on ProxyNetData. Open wires the back button to
 * Close, builds a version label from Application.version and calls RefreshTips, which fills the
 * info image, app icon and app name. Close removes the same listener that Open added. Images
 * arrive later through GetPic callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class AboutUsPanel : SettingChildPanelBase
{
    [SerializeField]
    private Button _btnBack;
    [SerializeField]
    private RawImage _appIcon;
    [SerializeField]
    private Text _appName;
    [SerializeField]
    private Text _appVersion;
    [SerializeField]
    private RawImage _appInfo;

    public override void Open()
    {
        base.Open();
        _btnBack.onClick.AddListener(Close);
        string appStrVersion = Application.version;
        // The version keeps its first three parts: "1.2.34.5" becomes "V1.2.34". A shorter version
        // gets ".0", so "1.2" becomes "V1.2.0".
        string[] parts = appStrVersion.Split('.');
        if (parts.Length >= 3)
        {
            _appVersion.text = "V" + string.Join(".", parts, 0, 3);
        }
        else
        {
            _appVersion.text = "V" + appStrVersion + ".0";
        }

        RefreshTips();
    }

    public override void Close()
    {
        base.Close();
        _btnBack.onClick.RemoveListener(Close);
    }

    private void RefreshTips()
    {
        // Both sources are optional: a null AboutusInfo or ShareData, or an empty URL or title,
        // leaves that widget as the prefab set it.
        if (ProxyNetData.Instance.AboutusInfo != null)
        {
            AboutusInfo about = ProxyNetData.Instance.AboutusInfo;
            if (!string.IsNullOrEmpty(about.Page1ImageUrl))
            {
                about.GetPic(about.Page1ImageUrl, (tex) =>
                {
                    // A null texture from the callback keeps the current image instead of blanking
                    // it.
                    if (tex != null) _appInfo.texture = tex;
                });
            }
        }
        if (ProxyNetData.Instance.ShareData != null)
        {
            ShareInfo sharedata = ProxyNetData.Instance.ShareData;
            if (!string.IsNullOrEmpty(sharedata.ImageURL))
            {
                sharedata.GetPic(sharedata.ImageURL, (tex) =>
                {
                    if (tex != null) _appIcon.texture = tex;
                });
            }
            if (!string.IsNullOrEmpty(sharedata.Title))
            {
                _appName.text = sharedata.Title;
            }
        }
    }
}
