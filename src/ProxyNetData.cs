/*
 * Fetches and holds the server-driven app data: start ad, discovery lists, share info, pop-up ad,
 * version update, about-us, app recommendation and navigation switches. InitNetData sends one HTTP
 * request per section through NetworkManager, and the CmdRequestData decoders handle the
 * responses. A section is skipped when the device has no network or its Inited flag is already
 * true. Requests run again when the network changes from none to connected. The file also manages
 * a per-device code: a stored value is returned at once, otherwise it is requested from the server
 * after a device-id check, with every outcome broadcast on ReceiveYizheZCode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class ProxyNetData : ProxyBase
{
    public static string yizheZCodeSaveKey = "yizheZCodeSaveKey";
    public static string UUIDSaveKey = "UUIDSaveKey";

    public bool AnimationAble = true;
    private static ProxyNetData _instance;

    private StartAdInfo _startAd;

    /// <summary>
    /// Filled by the discovery response decoders; DiscoveryValue is created lazily in InitDiscover
    /// before its first request.
    /// </summary>
    public List<DiscoveryInfo> DiscoveryAd;
    public List<DiscoveryInfo> DiscoveryNew;
    public List<DiscoveryInfo> DiscoveryHot;

    public Dictionary<int, List<DiscoveryInfo>> DiscoveryValue;

    public List<ParentCenter> ParentCenterAd;
    public List<ParentCenter> ParentCenterValue;

    public ShareInfo ShareData;

    public Dictionary<string, NavInfo> NavInfos;

    public PopAdInfo PopAdInfo;

    public VerUpInfo verUpInfo;

    public AboutusInfo AboutusInfo;

    public AppRecommend appRecommend;

    public Navigation navigation;

    /// <summary>
    /// Each flag stops its Init method from sending its request again; the shown code only reads
    /// them.
    /// </summary>
    public bool StartAdInited;
    public bool ParentCenterAdInited;
    public bool ParentCenterValueInited;
    public bool ShareDataInited;
    public bool PopAdInited;
    public bool VerUpdateInited;
    public bool AboutUsInited;
    public bool AppRecommendInited;
    public bool NavigationInited;

    private const string DailySaveKey = "proxyNetworkDailyUpdate";

    static string YizheHuoDongURL { get { return ConfigManager.Instance.YizheHuoDongURL; } }

    public ProxyNetData() : base(EPROXYTYPE.ProxyNetData)
    {
    }

    public StartAdInfo StartAd
    {
        get
        {
            return _startAd;
        }
        // Every assignment broadcasts InitStartAd, even if the value is unchanged or null.
        set
        {
            _startAd = value;
            BroadcastManager.Broadcast<StartAdInfo>(Protocal.InitStartAd, _startAd);
        }
    }

    public static ProxyNetData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyNetData();
            }
            return _instance;
        }
    }

    /// <summary>
    /// After listeners are released, clearing the singleton makes the next Instance access build a
    /// fresh proxy that subscribes again.
    /// </summary>
    protected override void End()
    {
        base.End();
        _instance = null;
    }

    protected override void AddListener()
    {
        base.AddListener();
        // NetworkStageChanged receives the previous and current network states.
        BroadcastManager.AddListener<ENETWORKTYPE, ENETWORKTYPE>(Protocal.Network, NetworkStageChanged);
    }

    protected override void ReleaseListener()
    {
        base.ReleaseListener();
        BroadcastManager.RemoveListener<ENETWORKTYPE, ENETWORKTYPE>(Protocal.Network, NetworkStageChanged);
    }

    /// <summary>
    /// Fires all section requests without waiting for any reply, so their responses can arrive in
    /// any order. The daily date is stored even when no request was sent.
    /// </summary>
    public void InitNetData()
    {
        InitStartAd();
        InitDiscover();
        InitShare();
        SaveDailyUpdate();

        InitPopAd();
        InitVerUpdate();
        InitAboutUs();
        InitAppRecommend();
        InitNavigationShow();
    }

    private void InitStartAd()
    {
        if (!StartAdInited)
        {
            if (DeviceManager.Instance.NetworkStage != ENETWORKTYPE.E_NONET)
            {
                // Each URL is the configured head plus an ac= action, passed through
                // HttpHandle.AddVersionSuffix before sending.
                string url = ConfigManager.Instance.HttpURLHead + "ac=startAD";
                url = HttpHandle.AddVersionSuffix(url);
                NetworkManager.Instance.HttpStrAction(url, CmdRequestData.DecodeStartAd);
            }
        }
    }

    /// <summary>
    /// Has no Inited flag, so each call re-requests both the discovery data and the discovery list.
    /// </summary>
    public void InitDiscover()
    {
        if (DeviceManager.Instance.NetworkStage != ENETWORKTYPE.E_NONET)
        {
            if (DiscoveryValue == null)
            {
                DiscoveryValue = new Dictionary<int, List<DiscoveryInfo>>();
            }

            string url = ConfigManager.Instance.HttpURLHead + "ac=discovery";
            url = HttpHandle.AddVersionSuffix(url);
            NetworkManager.Instance.HttpStrAction(url, CmdRequestData.DecodeDiscover);

            string listUrl = ConfigManager.Instance.HttpURLHead + "ac=discoveryList";
            listUrl = HttpHandle.AddVersionSuffix(listUrl);
            NetworkManager.Instance.HttpStrAction(listUrl, CmdRequestData.DecodeDiscoverList);
        }
    }

    public bool CheckNetStage()
    {
        if (DeviceManager.Instance.NetworkStage == ENETWORKTYPE.E_NONET)
        {
            return false;
        }

        return true;
    }

    private void InitShare()
    {
        if (!ShareDataInited)
        {
            if (DeviceManager.Instance.NetworkStage != ENETWORKTYPE.E_NONET)
            {
                string url = ConfigManager.Instance.HttpURLHead + "ac=parentCenterShare";
                url = HttpHandle.AddVersionSuffix(url);
                NetworkManager.Instance.HttpStrAction(url, CmdRequestData.DecodeShare);
            }
        }
    }

    private void InitPopAd()
    {
        if (!PopAdInited)
        {
            if (DeviceManager.Instance.NetworkStage != ENETWORKTYPE.E_NONET)
            {
                string url = ConfigManager.Instance.HttpURLHead + "ac=popupAD";
                url = HttpHandle.AddVersionSuffix(url);
                NetworkManager.Instance.HttpStrAction(url, CmdRequestData.DecodePopAd);
            }
        }
    }

    private void InitVerUpdate()
    {
        if (!VerUpdateInited)
        {
            if (DeviceManager.Instance.NetworkStage != ENETWORKTYPE.E_NONET)
            {
                string url = ConfigManager.Instance.HttpURLHead + "ac=versionUpdate";
                url = HttpHandle.AddVersionSuffix(url);
                NetworkManager.Instance.HttpStrAction(url, CmdRequestData.DecodeVerUpdate);
            }
        }
    }

    private void InitAboutUs()
    {
        if (!AboutUsInited)
        {
            if (DeviceManager.Instance.NetworkStage != ENETWORKTYPE.E_NONET)
            {
                string url = ConfigManager.Instance.HttpURLHead + "ac=parentCenter";
                url = HttpHandle.AddVersionSuffix(url);
                NetworkManager.Instance.HttpStrAction(url, CmdRequestData.DecodeAboutUs);
            }
        }
    }

    private void InitAppRecommend()
    {
        if (!AppRecommendInited)
        {
            if (DeviceManager.Instance.NetworkStage != ENETWORKTYPE.E_NONET)
            {
                string url = ConfigManager.Instance.HttpURLHead + "ac=appRecommendPopup";
                url = HttpHandle.AddVersionSuffix(url);
                NetworkManager.Instance.HttpStrAction(url, CmdRequestData.DecodeAppRecommend);
            }
        }
    }

    private void InitNavigationShow()
    {
        if (!NavigationInited)
        {
            if (DeviceManager.Instance.NetworkStage != ENETWORKTYPE.E_NONET)
            {
                string url = ConfigManager.Instance.HttpURLHead + "ac=navigationSwitch";
                url = HttpHandle.AddVersionSuffix(url);
                NetworkManager.Instance.HttpStrAction(url, CmdRequestData.DecodeParentCenterShow);
            }
        }
    }

    /// <summary>
    /// Only a change from no network to any connected state reloads; a change between two connected
    /// types does nothing.
    /// </summary>
    private void NetworkStageChanged(ENETWORKTYPE lastStage, ENETWORKTYPE currentType)
    {
        if (lastStage == ENETWORKTYPE.E_NONET && currentType != ENETWORKTYPE.E_NONET)
        {
            InitNetData();
        }
    }

    private bool CheckDailyUpdate()
    {
        bool dailyUpdateDone = true;
        string today = DateTime.Now.ToString("yyyy-MM-dd");

        if (PlayerPrefs.HasKey(DailySaveKey))
        {
            string dailyUpdateDate = PlayerPrefs.GetString(DailySaveKey);
            if (!dailyUpdateDate.Equals(today))
            {
                dailyUpdateDone = false;
            }
        }
        else
        {
            dailyUpdateDone = false;
        }

       return dailyUpdateDone;
    }

    /// <summary>
    /// Stores today as yyyy-MM-dd under DailySaveKey and saves PlayerPrefs at once.
    /// </summary>
    private void SaveDailyUpdate()
    {
        string today = DateTime.Now.ToString("yyyy-MM-dd");

        PlayerPrefs.SetString(DailySaveKey, today);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the stored code if there is one and broadcasts it with result "4002". Otherwise it
    /// returns an empty string, because a server request is asynchronous and its reply comes
    /// through ReceiveZCode. It also returns a fixed error message when the device check fails.
    /// </summary>
    public string GetYizheZCode(string phoneValue)
    {
        string code = string.Empty;
        if (PlayerPrefs.HasKey(yizheZCodeSaveKey))
        {
            code = PlayerPrefs.GetString(yizheZCodeSaveKey);
            BroadcastManager.Broadcast<string, string>(Protocal.ReceiveYizheZCode, "4002", code);
        }
        else
        {
            bool secFlag = true;
            //防止电脑上重复申请
            if (phoneValue != null && phoneValue.Length != 0)
            {
                // The first non-empty id is saved; a later call with a different id fails the
                // check, and a null or empty id always fails.
                if (PlayerPrefs.HasKey(UUIDSaveKey))
                {
                    string saveUUID = PlayerPrefs.GetString(UUIDSaveKey);
                    if (!phoneValue.Equals(saveUUID))
                    {
                        secFlag = false;
                    }
                }
                else
                {
                    PlayerPrefs.SetString(UUIDSaveKey, phoneValue);
                    PlayerPrefs.Save();
                }
            }
            else
            {
                secFlag = false;
            }

            if (secFlag)
            {
                GetYizheZCodeWithServer(phoneValue);
            }
            else
            {
                code = "您的设备验证异常";
                BroadcastManager.Broadcast<string, string>(Protocal.ReceiveYizheZCode, "4002", code);
            }
        }

        return code;
    }

    private void GetYizheZCodeWithServer(string sid)
    {
        // The token is the MD5 of the device id, the timestamp and a fixed string from
        // EncryptTool, sent together with the id and timestamp as query parameters.
        string timeStamp = OtherTool.GetTimeStamp();
        string data = sid + timeStamp + EncryptTool.YiZheMD5Str;
        data = EncryptTool.GetMD5String(data);

        string urlParam = "&device_id=" + sid;
        urlParam = urlParam + "&timestamp=" + timeStamp;
        urlParam = urlParam + "&token=" + data;

        string url = YizheHuoDongURL + urlParam;
        url = HttpHandle.AddVersionSuffix(url);

        NetworkManager.Instance.HttpStrAction(url, CmdRequestData.RequestYizheZCode);
    }

    /// <summary>
    /// Results "200" and "4002" both store the code so later GetYizheZCode calls answer from
    /// PlayerPrefs; every result, including others, is broadcast unchanged.
    /// </summary>
    public void ReceiveZCode(string result, string code)
    {
        XMDebug.Log(new object[] { result, code });

        if (result.Equals("200")) //成功
        {
            PlayerPrefs.SetString(yizheZCodeSaveKey, code);
            PlayerPrefs.Save();
        }
        else if (result.Equals("4002"))
        {
            PlayerPrefs.SetString(yizheZCodeSaveKey, code);
            PlayerPrefs.Save();
        }

        BroadcastManager.Broadcast<string, string>(Protocal.ReceiveYizheZCode, result, code);
    }
}
