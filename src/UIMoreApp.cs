/*
 * Builds the app recommendation popup. UIMoreApp.Init, run from OnCreate, reads
 * ProxyNetData.Instance.appRecommend, trims the subtitle, picks one of two layouts by app count
 * and clones a template cell per app. Each cell's UIAppIconObj fills its own text, icon, new badge
 * and open or view toggle, then reports clicks back to OnCellClick with its App. OnCellClick opens
 * the installed app or shows its URL in a web view, both through DeviceEventHandle calls. Close
 * tweens the panel toward ClosePos before closing, and CheckShowTimes keeps a per-day open counter
 * in PlayerPrefs.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// Any of the cell's UI fields may be left unassigned in the prefab; Init skips each one that is
/// null.
/// </summary>
public class UIAppIconObj : MonoBehaviour
{
    private int _id = 0;
    private Callback<App> _clickCallBack;
    private App _app;

    public RawImage Icon;
    public Text Name;
    public Text Describe;
    public Button ClickRegion;
    public string URL = null;
    public string PackageName = null;
    public Image IsNew = null;
    public GameObject OpenAPP = null;
    public GameObject LookAPP = null;

    public Callback<App> ClickCallBack
    {
        get
        {
            return _clickCallBack;
        }
        set
        {
            _clickCallBack = value;
        }
    }

    public int Id { get { return _id; } }

    #region SystemMessages
    /// <summary>
    /// The listener exists only while the object is enabled, matching the removal in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        if (ClickRegion)
            ClickRegion.onClick.AddListener(OnButtonClick);
    }

    private void OnDisable()
    {
        if (ClickRegion)
            ClickRegion.onClick.RemoveListener(OnButtonClick);
    }
    #endregion

    #region Function
    /// <summary>
    /// A null app returns without storing anything, including the callback, so clicks on that cell
    /// do nothing.
    /// </summary>
    public virtual void Init(App app, Callback<App> clickCb)
    {
        if (app != null)
        {
            _app = app;
            if (Name != null)
            {
                Name.text = _app.Title;
            }
            if (Describe != null)
            {
                Describe.text = _app.Info;
            }
            if (Icon != null)
            {
                _app.GetPic((getTex) =>
                 {
                     if (getTex != null)
                     {
                         Icon.texture = getTex;
                     }
                 });
            }
            if (IsNew != null)
            {
                if (_app.state == NETWORKSTATE.New)
                {
                    IsNew.gameObject.SetActive(true);
                }
                else
                {
                    IsNew.gameObject.SetActive(false);
                }
            }

            // Both objects must be assigned; an installed package shows OpenAPP, anything else
            // shows LookAPP.
            if (OpenAPP && LookAPP)
            {
                if (IsInstalledADiscountApp(_app.packageName))
                {
                    OpenAPP.SetActive(true);
                    LookAPP.SetActive(false);
                }
                else
                {
                    OpenAPP.SetActive(false);
                    LookAPP.SetActive(true);
                }
            }

            URL = _app.URL;
            PackageName = _app.packageName;
            _clickCallBack = clickCb;
        }
    }
    
    /// <summary>
    /// 判断是否安装了指定包名的应用
    /// </summary>
    /// <param name="packageName"></param>
    /// <returns></returns>
    private bool IsInstalledADiscountApp(string packageName)
    {
        if (string.IsNullOrEmpty(packageName))
        {
            return false;
        }

        // Null or empty names return false above without asking the device.
        return DeviceEventHandle.Instance.CallFunction<bool>("IsInstalledPackage", packageName);
    }

    protected void OnButtonClick()
    {
        if (_clickCallBack != null)
        {
            _clickCallBack(_app);
        }
    }
    #endregion
}

public class UIMoreApp : UIBase
{
    #region Field
    [SerializeField]
    private Button CloseBtn = null;

    [SerializeField]
    private Button BackGround = null;

    [SerializeField]
    private Text Title = null;

    [SerializeField]
    private RectTransform FrameRect = null;

    [SerializeField]
    private Transform AppTemp1 = null;

    [SerializeField]
    private Transform AppTemp2 = null;

    [SerializeField]
    private Transform Content1 = null;

    [SerializeField]
    private Transform Content2 = null;

    /// <summary>
    /// Set from the app list in Init and read only to choose the layout.
    /// </summary>
    private int AppCount = 0;
    /// <summary>
    /// AppMaxCount caps the larger layout at 8 cells. TitleLen cuts the subtitle to 20 characters.
    /// </summary>
    private int AppMaxCount = 8;
    private int TitleLen = 20;

    /// <summary>
    /// Base key only; TodayShowedTimes appends the current short date so each day has its own
    /// counter.
    /// </summary>
    private const string _moreAppShowTimesKey = "moreAppShowTimesKey";
    /// <summary>
    /// 关闭UIMoreApp的位置:MoreAPP按钮的所在位置
    /// </summary> 
    public Vector2 ClosePos = new Vector2(629f, 10390f);
    #endregion

    #region SystemMessages

    public override void OnCreate()
    {
        base.OnCreate();
        CloseBtn.onClick.AddListener(Close);
        BackGround.onClick.AddListener(Close);
        Init();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        CloseBtn.onClick.RemoveListener(Close);
        BackGround.onClick.RemoveListener(Close);
    }

    public override void OnVisible()
    {
        base.OnVisible();
    }

    public override void OnStop()
    {
        base.OnStop();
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
        Close();
    }
    #endregion

    #region Function
    /// <summary>
    /// 关闭自己
    /// </summary>
    private void Close()
    {
        if (_handelAble)
        {
            // The 0.4 s move and 0.5 s scale run together; the UI closes when the longer scale
            // tween completes.
            transform.DOMove(ClosePos, 0.4f);
            transform.DOScale(0f, 0.5f).OnComplete(() =>
            {
                UIManager.Instance.CloseUI(this);
            });
        }
    }
    
    /// <summary>
    /// 记录今日展示次数
    /// </summary>
    /// <param name="addTimes"></param>
    /// <returns></returns>
    private int TodayShowedTimes(int addTimes = 0)
    {
        // Returns the count before adding: the first call of a day with addTimes 1 returns 0 and
        // stores 1, the next returns 1 and stores 2. The date text follows the current culture's
        // short format.
        int showTimes = 0;
        string todayKey = _moreAppShowTimesKey + DateTime.Now.ToShortDateString();
        if (PlayerPrefs.HasKey(todayKey))
        {
            showTimes = PlayerPrefs.GetInt(todayKey);
        }

        PlayerPrefs.SetInt(todayKey, showTimes + addTimes);
        PlayerPrefs.Save();

        return showTimes;
    }
    
    public void CheckShowTimes()
    {
        // Every call counts, including the one that closes. With showNumber 3, the first three
        // calls of a day return 0, 1 and 2 and keep the panel; the fourth returns 3 and closes it.
        if (TodayShowedTimes(1) >= ProxyNetData.Instance.appRecommend.showNumber)
        {
            UIManager.Instance.CloseUI(this);
        }
    }
    
    private void Init()
    {
        // Without recommendation data no cells are built and the title keeps its prefab text.
        if (ProxyNetData.Instance.appRecommend == null)
        {
            return;
        }
        // A 25-character subtitle shows only its first 20 characters; shorter ones are used whole.
        if (ProxyNetData.Instance.appRecommend.subTitle.Length > TitleLen)
        {
            Title.text = ProxyNetData.Instance.appRecommend.subTitle.Substring(0, TitleLen);
        }
        else
        {
            Title.text = ProxyNetData.Instance.appRecommend.subTitle;
        }

        AppCount = ProxyNetData.Instance.appRecommend.apps.Count;

        // Up to 4 apps use the first layout and lower frame. 5 or more use the second layout,
        // which is capped at AppMaxCount.
        if (AppCount <= 4)
        {
            ShowType1();
        }
        else
        {
            ShowType2();
        }
    }

    private void ShowType1()
    {
        // This layout lowers the frame to y -120 while ShowType2 uses -50; x and z are kept.
        FrameRect.anchoredPosition3D = new Vector3(FrameRect.anchoredPosition3D.x, -120f, FrameRect.anchoredPosition3D.z);
        Content1.gameObject.SetActive(true);
        Content2.gameObject.SetActive(false);

        for (int i = 0; i < ProxyNetData.Instance.appRecommend.apps.Count; i++)
        {
            // AppCount equals the list count, so this check passes for every index.
            if (i < AppCount)
            {
                // The template is cloned under Content1, never used itself, so every app gets its
                // own cell.
                GameObject app = Instantiate(AppTemp1.gameObject, Content1);
                app.GetComponent<UIAppIconObj>().Init(ProxyNetData.Instance.appRecommend.apps[i], OnCellClick);
            }
        }
    }

    private void ShowType2()
    {
        FrameRect.anchoredPosition3D = new Vector3(FrameRect.anchoredPosition3D.x, -50f, FrameRect.anchoredPosition3D.z);
        Content1.gameObject.SetActive(false);
        Content2.gameObject.SetActive(true);

        for (int i = 0; i < ProxyNetData.Instance.appRecommend.apps.Count; i++)
        {
            // With 11 apps, indices 0 to 7 get cells and 8 to 10 are skipped.
            if (i < AppMaxCount)
            {
                GameObject app = Instantiate(AppTemp2.gameObject, Content2);
                app.GetComponent<UIAppIconObj>().Init(ProxyNetData.Instance.appRecommend.apps[i], OnCellClick);
            }
        }
    }

    /// <summary>
    /// 尝试跳转到其他互动包
    /// </summary>
    /// <param name="packageName"></param>
    private void JumpToOtherPackage(string packageName)
    {
        if (string.IsNullOrEmpty(packageName))
        {
            return;
        }

        // Fire-and-forget device call; no result is read back.
        DeviceEventHandle.Instance.CallFunction("JumpToOtherPackage", packageName);
    }
    /// <summary>
    /// 判断是否安装了指定包名的应用
    /// </summary>
    /// <param name="packageName"></param>
    /// <returns></returns>
    private bool IsInstalledADiscountApp(string packageName)
    {
        if (string.IsNullOrEmpty(packageName))
        {
            return false;
        }

        return DeviceEventHandle.Instance.CallFunction<bool>("IsInstalledPackage", packageName);
    }

    private void OnCellClick(App app)
    {
        // An installed app wins over its URL; an app that is not installed and whose URL lacks
        // "http" gets no response at all.
        if (IsInstalledADiscountApp(app.packageName))
        {
            JumpToOtherPackage(app.packageName);
        }
        else if (app.URL != null && app.URL.Contains("http"))
        {
            DeviceEventHandle.Instance.CallFunction("ShowWebView", app.URL, app.Title);
        }
    }
    #endregion
}
