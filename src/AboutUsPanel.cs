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
        // Added on every Open and removed in Close, so repeated opens do not stack handlers.
        _btnBack.onClick.AddListener(Close);
        string appStrVersion = Application.version;
        // The version is cut to 5 characters: "1.2.34" becomes "V1.2.3". A shorter version takes
        // its first 3 characters plus ".0", so "1.2" becomes "V1.2.0".
        if (appStrVersion.Length >= 5)
        {
            _appVersion.text = "V" + appStrVersion.Substring(0, 5);
        }
        else
        {
            _appVersion.text = "V" + appStrVersion.Substring(0, 3) + ".0";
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
        // Both pictures load asynchronously. A null texture or an empty URL keeps the prefab
        // image, and an empty title keeps the prefab name.
        if (ProxyNetData.Instance.AboutusInfo != null)
        {
            AboutusInfo about = ProxyNetData.Instance.AboutusInfo;
            if (!string.IsNullOrEmpty(about.Page1ImageUrl))
            {
                about.GetPic(about.Page1ImageUrl, (tex) =>
                {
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
