/*
 * Runs the APK update flow. Static methods compare dotted version numbers, cap non-forced prompts
 * at three per day and show a tip window whose OK button opens this download window with the
 * chosen state. The window instance checks the network, warns on mobile data or no connection,
 * downloads the target version over HTTP and renames the finished file to <version>.apk. Update
 * polls every frame, refreshing progress and, once _loadDone is set, requesting installation
 * through a device call. The static _askState links the prompt handlers to the window.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIDownloadApk : UIBase
{
    public enum EAPKUPDATESTATE
    {
        none,
        normalUpdate,
        forceUpdate
    }

    private const string _apkSaveKey = "apkLenghtSaveKey";
    /// <summary>
    /// Prefix of the per-day prompt counter; TodayShowedTimes appends the local short date.
    /// </summary>
    private const string _showDownLoadTimesKey = "showDownLoadTimesKey";

    [SerializeField]
    Slider ProSlider;
    [SerializeField]
    Text ProValue;
    [SerializeField]
    Text SizeValue;

    /// <summary>
    /// Active download; every path that drops it calls Finish first.
    /// </summary>
    HttpHandle _downloadHandle = null;
    bool _isDownloading = false;
    /// <summary>
    /// Set by BeginLoad or DownloadFinish and consumed by CheckLoadDone in Update, so installation
    /// starts from the frame loop rather than from the download callback.
    /// </summary>
    bool _loadDone = false;

    /// <summary>
    /// Static so the static prompt handlers and the window instance share it; written only by
    /// AskForUpdate.
    /// </summary>
    private static EAPKUPDATESTATE _askState = EAPKUPDATESTATE.none;

    /// <summary>
    /// Instance copy of _askState made in OnDownloadApkWindowAppear; read when the mobile-data
    /// warning is cancelled.
    /// </summary>
    public EAPKUPDATESTATE UpdateState { get; set; }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (null != _downloadHandle)
        {
            _downloadHandle.Finish();
            _downloadHandle = null;
        }
    }

    public override void OnCreate()
    {
        base.OnCreate();
    }

    public override void OnVisible()
    {
        base.OnVisible();
        BroadcastManager.AddListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)ENETWORKMESSAGE.StateChanged, NetworkStageChanged);
        Refresh();
    }

    public override void OnStop()
    {
        base.OnStop();
        BroadcastManager.RemoveListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)ENETWORKMESSAGE.StateChanged, NetworkStageChanged);
    }

    public override void OnBackPressed()
    {
    }

    void Update()
    {
        DeviceManager.Instance.CheckNetworkStage();
        Refresh();
        CheckLoadDone();
    }

    private void Refresh()
    {
        float value = 0f;
        long total = 0;
        long cur = 0;
        if (null != _downloadHandle)
        {
            total = _downloadHandle.TotalLength;
            cur = _downloadHandle.ReadLength;
            if (0 != total)
            {
                // Example: 5,242,880 of 20,971,520 bytes gives 0.25, shown as 25% and 5M/20M; a
                // zero total skips the division and shows 0.
                value = (float)cur / total;
            }
            else
            {
                value = 0;
            }
        }
        ProSlider.value = value;
        ProValue.text = string.Format("{0}%", (int)(value * 100));
        // Integer division truncates to whole mebibytes, so anything under 1,048,576 bytes shows
        // 0M.
        SizeValue.text = string.Format("{0}M/{1}M", cur / 1024 / 1024, total / 1024 / 1024);
    }

    private void NetworkStageChanged(ENETWORKTYPE lastType, ENETWORKTYPE newType)
    {
        // Any network change aborts the running download. A switch to Wi-Fi starts a new request
        // via ShouldBeginReload, which proceeds because StopLoad cleared _isDownloading; other
        // states leave it stopped.
        if (true == _isDownloading)
        {
            StopLoad();
        }

        if (ENETWORKTYPE.None == newType)
        {
            ShowNoneNetworkTipWindow();
        }
        else if (ENETWORKTYPE.SPNet == newType)
        {
            ShowMobileNetWorkTipWindow();
        }
        else if (ENETWORKTYPE.NMNet_WIFI == newType)
        {
            ShouldBeginReload();
        }
    }

    public void PrepareLoad()
    {
        if (DeviceManager.Instance.NetworkStage == ENETWORKTYPE.None)
        {
            ShowNoneNetworkTipWindow();
        }
        else if (DeviceManager.Instance.NetworkStage == ENETWORKTYPE.SPNet)
        {
            ShowMobileNetWorkTipWindow();
        }
        else
        {
            BeginLoad();
        }
    }

    private void BeginLoad()
    {
        // Old packages are pruned before checking whether the target version's .apk already
        // exists.
        DeleteApkLowerThan(ConfigManager.Instance.Version);
        VerUpInfo ver = ProxyNetData.Instance.verUpInfo;
        string apkPath = FileTool.GetFullPath(Define_Path.ApkPath, ver.Version + ".apk");
        if (true == FileTool.ExistsFile(apkPath))
        {
            // 已下载完成，询问安装
            _loadDone = true;
        }
        else
        {
            if (null != _downloadHandle)
            {
                _downloadHandle.Finish();
                _downloadHandle = null;
            }
            _loadDone = false;
            _isDownloading = true;
            // The file is saved under the bare version name and DownloadFinish adds .apk, so an
            // unfinished file never matches the path checked above.
            _downloadHandle = NetworkManager.Instance.HttpLoadFileAction(ver.URL, Define_Path.ApkPath, ver.Version,
                true, DownloadFinish);
        }
    }

    private void ShouldBeginReload()
    {
        if (false == _isDownloading)
        {
            // On any state other than Wi-Fi or mobile data it replays NetworkStageChanged with the
            // current state, showing the matching tip instead of downloading.
            if (DeviceManager.Instance.NetworkStage != ENETWORKTYPE.NMNet_WIFI &&
            DeviceManager.Instance.NetworkStage != ENETWORKTYPE.SPNet)
            {
                NetworkStageChanged(DeviceManager.Instance.NetworkStage, DeviceManager.Instance.NetworkStage);
            }
            else
            {
                UIManager.Instance.CloseUI(EUITYPE.TipWindow);
                BeginLoad();
            }
        }
    }

    private void StopLoad()
    {
        if (_downloadHandle != null)
        {
            _downloadHandle.Finish();
            _downloadHandle = null;
        }
        _isDownloading = false;
    }

    /// <summary>
    /// 流量提示弹窗
    /// </summary>
    private void ShowMobileNetWorkTipWindow()
    {
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        UIManager.Instance.OpenUI(EUITYPE.TipWindow, SetMobileNetWindowData);
    }

    private void SetMobileNetWindowData(UIBase ui)
    {
        UITipWindow tipWindow = ui as UITipWindow;
        tipWindow.SetData("流量提醒", "<color=#F17866FF>当前非wifi网络，下载安装包可能产生费用</color>\n建议连接wifi后下载",
            "继续下载", "取  消", OnMobileNetWindowOkClick, OnMobileNetWindowCancelClick, true,true);
    }

    private void OnMobileNetWindowOkClick()
    {
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        // Continuing on mobile data passes through ShouldBeginReload, which accepts SPNet and
        // starts the download.
        ShouldBeginReload();
    }

    private void OnMobileNetWindowCancelClick()
    {
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        // A normal update is skipped and the flow moves on; a forced one reopens the update
        // prompt, which counts toward today's prompts again.
        if (UpdateState == EAPKUPDATESTATE.normalUpdate)
        {
            BroadcastManager.Broadcast((ushort)CUSTOMMESSAGE.NextStep);
            UIManager.Instance.CloseUI(this);
        }
        else
        {
            AskForUpdate(UpdateState);
        }
    }

    /// <summary>
    /// 无网络连接
    /// </summary>
    private void ShowNoneNetworkTipWindow()
    {
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        UIManager.Instance.OpenUI(EUITYPE.TipWindow, SetNoneNetworkWindowData);
    }

    private void SetNoneNetworkWindowData(UIBase ui)
    {
        UITipWindow tipWindow = ui as UITipWindow;
        tipWindow.SetData("更新不成功，请检查网络是否正常哦~", string.Empty,
            "好的", string.Empty, OnNoneNetworkWindowOkClick, null,false);
    }

    private void OnNoneNetworkWindowOkClick()
    {
        // A forced update quits the application here; otherwise both windows close and the next
        // step is broadcast.
        if (ProxyNetData.Instance.verUpInfo.Force)
        {
            Application.Quit();
        }
        else
        {
            UIManager.Instance.CloseUI(EUITYPE.DownloadApk);
            UIManager.Instance.CloseUI(EUITYPE.TipWindow);
            BroadcastManager.Broadcast((ushort)CUSTOMMESSAGE.NextStep);
        }
    }

    private void DownloadFinish(HttpHandle handle)
    {
        _isDownloading = false;
        // Success needs a handle, SUCCESS state and at least TotalLength bytes read; any other
        // result shows the no-network window.
        if (null != handle && handle.State == EHTTPHANDLESTATE.SUCCESS && handle.ReadLength >= handle.TotalLength)
        {
            FileInfo file = new FileInfo(FileTool.GetFullPath(Define_Path.ApkPath, handle.FileName));
            if (file.Exists)
            {
                // Renaming to <version>.apk yields exactly the path that BeginLoad and
                // CheckLoadDone build.
                file.MoveTo(FileTool.GetFullPath(Define_Path.ApkPath, handle.FileName + ".apk"));
            }
            _loadDone = true;
        }
        else
        {
            ShowNoneNetworkTipWindow();
        }
    }

    private void CheckLoadDone()
    {
        if (_loadDone == true)
        {
            _loadDone = false;
            VerUpInfo ver = ProxyNetData.Instance.verUpInfo;
            string apkPath = FileTool.GetFullPath(Define_Path.ApkPath, ver.Version + ".apk");
            InstallApk(apkPath);
        }
    }

    private void InstallApk(string path)
    {
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        if (File.Exists(path))
        {
            DeviceEventHandle.Instance.CallFunction("InstallApk", new object[] { path });
        }
        // Uses the static _askState: for a forced update this window stays open after the install
        // request.
        if ( _askState != EAPKUPDATESTATE.forceUpdate)
        {
            UIManager.Instance.CloseUI(this);
            BroadcastManager.Broadcast((ushort)CUSTOMMESSAGE.NextStep);
        }
    }

    public static EAPKUPDATESTATE CheckNeedUpdate(string version,bool isForce)
    {
        EAPKUPDATESTATE returnState = EAPKUPDATESTATE.none;
        if (!string.IsNullOrEmpty(version))
        {
            if (!string.IsNullOrEmpty(ConfigManager.Instance.Version))
            {
                bool needUpdate = false;
                string[] newRes = version.Split('.');
                string[] oldRes = ConfigManager.Instance.Version.Split('.');
                for (int i = 0; i < newRes.Length; i++)
                {
                    if (i < oldRes.Length)
                    {
                        if (int.Parse(newRes[i]) > int.Parse(oldRes[i]))
                        {
                            needUpdate = true;
                            break;
                        }
                        else if (int.Parse(newRes[i]) < int.Parse(oldRes[i]))
                        {
                            needUpdate = false;
                            break;
                        }
                    }
                    else
                    {
                        needUpdate = true;
                        break;
                    }
                }
                if (needUpdate)
                {
                    if (true == isForce)
                    {
                        returnState = EAPKUPDATESTATE.forceUpdate;
                    }
                    else
                    {
                        returnState = EAPKUPDATESTATE.normalUpdate;
                        // Non-forced updates return none once three or more prompts were shown
                        // today; this read passes addTimes 0, so nothing is added.
                        if (TodayShowedTimes() >= 3)
                        {
                            returnState = EAPKUPDATESTATE.none;
                        }
                    }
                }
            }
        }
        return returnState;
    }

    private void DeleteApkLowerThan(string version)
    {
        FileTool.CreateDirectory(Define_Path.ApkPath);
        DirectoryInfo dirInfo = new DirectoryInfo(Define_Path.ApkPath);
        FileInfo[] fileInfos = dirInfo.GetFiles();
        for (int i = 0; i < fileInfos.Length; i++)
        {
            if (fileInfos[i].Name.Contains(".apk"))
            {
                string oldName = fileInfos[i].Name.Replace(".apk", string.Empty);
                string[] oldNames = oldName.Split('.');
                string[] newNames = version.Split('.');

                bool needDelete = true;
                // Example with version 1.2.3: 1.1.9.apk and 1.2.3.apk are deleted, 1.2.4.apk and
                // 1.2.3.1.apk are kept. The extensionless file of an unfinished download contains
                // no .apk and is skipped.
                for (int j = 0; j < oldNames.Length; j++)
                {
                    if (newNames.Length > j)
                    {
                        if (int.Parse(oldNames[j]) > int.Parse(newNames[j]))
                        {
                            needDelete = false;
                            break;
                        }
                        else if (int.Parse(oldNames[j]) < int.Parse(newNames[j]))
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Extra segments mark the stored file as newer; needDelete stays false
                        // because every later segment also lands here.
                        needDelete = false;
                    }
                }
                if (needDelete == true)
                {
                    fileInfos[i].Delete();
                }
            }
        }
    }

    /// <summary>
    /// 请求更新
    /// </summary>
    public static void AskForUpdate(EAPKUPDATESTATE state)
    {
        // Records the state for the later static handlers and counts this prompt toward today's
        // limit.
        _askState = state;
        TodayShowedTimes(1);
        UIManager.Instance.OpenUI(EUITYPE.TipWindow, OnTipWindowAppear);
    }

    public static void OnTipWindowAppear(UIBase uibase)
    {
        UITipWindow tipWin = uibase as UITipWindow;
        if (_askState == EAPKUPDATESTATE.normalUpdate)
        {
            tipWin.SetData("有新版本了，来更新吧！", ProxyNetData.Instance.verUpInfo.Intro, "更  新", "取  消", OnOKBtnClick, OnCancelBtnClick);
        }
        else
        {
            // The forced prompt passes an empty cancel label, and OnCancelBtnClick returns without
            // closing while the state is forced.
            tipWin.SetData("发现新版本", "更新版本后才可以继续使用", "马上更新", string.Empty, OnOKBtnClick, OnCancelBtnClick, false, true);
        }
    }

    public static void OnOKBtnClick()
    {
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        UIManager.Instance.OpenUI(EUITYPE.DownloadApk, OnDownloadApkWindowAppear);
    }

    public static void OnCancelBtnClick()
    {
        if (_askState == EAPKUPDATESTATE.forceUpdate)
        {
            return;
        }
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        BroadcastManager.Broadcast((ushort)CUSTOMMESSAGE.NextStep);
    }

    public static void OnDownloadApkWindowAppear(UIBase uibase)
    {
        UIDownloadApk apkWin = uibase as UIDownloadApk;
        // The state is copied before PrepareLoad because the mobile-warning cancel handler reads
        // UpdateState.
        apkWin.UpdateState = _askState;
        apkWin.PrepareLoad();
    }

    static int TodayShowedTimes(int addTimes = 0)
    {
        int times = 0;
        // The local short date in the key gives each day its own counter.
        string todayKey = _showDownLoadTimesKey + System.DateTime.Now.ToShortDateString();
        if (PlayerPrefs.HasKey(todayKey))
        {
            times = PlayerPrefs.GetInt(todayKey);
        }
        // Stores the old count plus addTimes but returns the old count; the first AskForUpdate of
        // a day stores 1 and returns 0.
        PlayerPrefs.SetInt(todayKey, times + addTimes);
        PlayerPrefs.Save();
        return times;
    }
}
