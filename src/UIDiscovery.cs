/*
 * Shows a portrait page of entries: one randomly picked ad, fixed news and hot cells, and a grid
 * of table cells filled page by page from ProxyNetData.Instance.DiscoveryValue.
 * UIDiscoveryScrollEvent reports pull-to-refresh and pull-to-load. Each subscribes a one-shot
 * DISCOVERY_RESPONSE listener and calls InitDiscover; the reply then either rebuilds everything or
 * appends the page at curIndex. Table cells are recycled through a queue pool instead of being
 * destroyed. Opening forces portrait and fades in, and closing forces landscape and fades out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
/// <summary>
/// 特卖发现界面
/// </summary>
public class UIDiscovery : UIBase
{
    #region UI
    [SerializeField]
    private Button backBtn;

    [SerializeField]
    private UIDiscoveryScrollEvent scrollEvent;

    [SerializeField]
    private UIDiscoveryTableCell adItem;

    [SerializeField]
    private UIDiscoveryTableCell[] newsItems;

    [SerializeField]
    private UIDiscoveryTableCell[] hotItems;

    [SerializeField]
    private GridLayoutGroup gridRoot;

    [SerializeField]
    private UIDiscoveryTableCell tableCellTemplate;

    private ScrollRect ScrollRect;
    #endregion

    /// <summary>
    /// Content height with no table cells; each added cell grows it by ScrollItemY.
    /// </summary>
    private float ScrollRectY = 1420f;
    private float ScrollItemY = 280f;

    /// <summary>
    /// _tableCells holds the cells under gridRoot; _loadedCells is the pool of hidden cells
    /// parented to this transform, ready for reuse.
    /// </summary>
    private System.Collections.Generic.List<UIDiscoveryTableCell> _tableCells;
    private System.Collections.Generic.Queue<UIDiscoveryTableCell> _loadedCells;

    /// <summary>
    /// Index of the last page loaded into the grid, used as a key into DiscoveryValue.
    /// </summary>
    private int curIndex;

    /// <summary>
    /// Cleared once a page request finds no data, which stops further load requests until the next
    /// refresh.
    /// </summary>
    private bool _addNewAble = true;

    private ScreenOrientation _curScreenOrientation;
    private Vector2 _curReferenceResolution;

    private CanvasGroup _canvasSelf;

    [SerializeField]
    AudioClip _audioClip;

    public override void OnCreate()
    {
        base.OnCreate();

        _canvasSelf = GetComponent<CanvasGroup>();

        scrollEvent.Init(ScrollViewRefresh, ScrollViewAddNew);
        ScrollRect = scrollEvent.GetComponent<ScrollRect>();
        _tableCells = new System.Collections.Generic.List<UIDiscoveryTableCell>();
        _loadedCells = new System.Collections.Generic.Queue<UIDiscoveryTableCell>();

        backBtn.onClick.AddListener(OnBackBtnClicked);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        // Starts fully transparent so AppearAnimation can fade it in.
        _canvasSelf.alpha = 0;
        
        Screen.orientation = ScreenOrientation.Portrait;
        Refresh();
        AudioManager.Instance.PushMusic();
        AudioManager.Instance.PlaySound(_audioClip, false);
    }

    public override void OnStop()
    {
        base.OnStop();
        AudioManager.Instance.PlayMusic();
        AudioManager.Instance.StopSound(_audioClip);
    }

    public override void OnBackPressed()
    {
        UIManager.Instance.CloseUI(this);
    }

    private void OnBackBtnClicked()
    {
        UIManager.Instance.CloseUI(EUITYPE.Discovery);
    }

    public override IEnumerator AppearAnimation()
    {
        base.AppearAnimation();
        _canvasSelf.alpha = 0;
        yield return new WaitForSeconds(0.2f);
        // After a 0.2 s delay, alpha rises by 0.05 per fixed update, about 20 steps from 0 to 1.
        while (_canvasSelf.alpha != 1)
        {
            _canvasSelf.alpha += 0.05f;
            yield return new WaitForFixedUpdate();
        }
    }

    public override void DisappearAnimation(Callback finishAction)
    {
        StartCoroutine(IEDisappearAnimation(finishAction));
    }

    private IEnumerator IEDisappearAnimation(Callback finishAction)
    {
        // Orientation switches back to landscape before the fade-out, and the base call that
        // receives finishAction runs only after alpha reaches 0.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        yield return new WaitForSeconds(0.2f);
        while (_canvasSelf.alpha != 0)
        {
            _canvasSelf.alpha -= 0.05f;
            yield return new WaitForFixedUpdate();
        }
        base.DisappearAnimation(finishAction);
    }

    public override void InitBgImage()
    {
        System.Collections.Generic.List<RectTransform> bgObjects = new System.Collections.Generic.List<RectTransform>();
        for (int childIndex = 0; childIndex < this.Transform.childCount; childIndex++)
        {
            if (this.Transform.GetChild(childIndex).CompareTag("UIBg"))
            {
                bgObjects.Add(this.Transform.GetChild(childIndex).GetComponent<RectTransform>());
            }
        }

        for (int i = 0; i < bgObjects.Count; i++)
        {
            if (UIManager.Instance.UIRootSize.x > bgObjects[i].sizeDelta.y)
            {
                bgObjects[i].sizeDelta = new Vector2(bgObjects[i].sizeDelta.x, UIManager.Instance.UIRootSize.x);
            }
            if (UIManager.Instance.UIRootSize.y > bgObjects[i].sizeDelta.x)
            {
                bgObjects[i].sizeDelta = new Vector2(UIManager.Instance.UIRootSize.y, bgObjects[i].sizeDelta.y);
            }
        }
    }

    private void Refresh()
    {
        // Without loaded ad data, or with no ad, the window closes at once.
        if (ProxyNetData.Instance.DiscoveryAd == null || ProxyNetData.Instance.DiscoveryAd.Count == 0)
        {
            UIManager.Instance.CloseUI(this);
            return;
        }

        _addNewAble = true;
        // One ad is chosen at random on each refresh.
        int adIndex = UnityEngine.Random.Range(0, ProxyNetData.Instance.DiscoveryAd.Count);
        adItem.Init(ProxyNetData.Instance.DiscoveryAd[adIndex], OnCellClick);

        // newsItems and hotItems are filled by position, so DiscoveryNew and DiscoveryHot need at
        // least as many entries as these arrays.
        for (int i = 0; i < newsItems.Length; i++)
            newsItems[i].Init(ProxyNetData.Instance.DiscoveryNew[i], OnCellClick);

        for (int i = 0; i < hotItems.Length; i++)
            hotItems[i].Init(ProxyNetData.Instance.DiscoveryHot[i], OnCellClick);

        RefreshTable();
    }

    private void RefreshTable()
    {
        ScrollRect.content.sizeDelta = new Vector3(0, ScrollRectY, 0);

        // No increment here: RemoveAt(i) shifts the list, so index 0 is cleared again and again
        // until the list is empty, with each cell hidden and returned to the pool.
        for (int i = 0; i < _tableCells.Count;)
        {
            _tableCells[i].gameObject.SetActive(false);
            _tableCells[i].transform.SetParent(this.transform);
            _loadedCells.Enqueue(_tableCells[i]);
            _tableCells.RemoveAt(i);
        }
        curIndex = 0;
        _addNewAble = true;
        // Resets the end-of-list state so the bottom tip can offer loading again.
        scrollEvent.AddToTheEnd(false);
        // Only page 0 is shown on refresh; later pages arrive through ScrollViewAddNew.
        if (ProxyNetData.Instance.DiscoveryValue.Count > 0)
        {
            AddTableCells(ProxyNetData.Instance.DiscoveryValue[curIndex]);
        }
    }

    private void AddTableCells(System.Collections.Generic.List<DiscoveryInfo> info)
    {
        // Tops up the pool first so every Dequeue below has a cell, since Dequeue on an empty
        // queue throws.
        CloneTableCell(info.Count);
        for (int i = 0; i < info.Count; i++)
        {
            var item = _loadedCells.Dequeue();
            item.Init(info[i], OnCellClick);
            // The name is set before reparenting, so it is the count of gridRoot's children at
            // that moment, e.g. "3" when three are already there.
            item.name = gridRoot.transform.childCount.ToString();
            item.gameObject.SetActive(true);
            item.transform.SetParent(gridRoot.transform);
            item.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            _tableCells.Add(item);
        }
        // Each cell adds 280 to the content height, e.g. a page of 5 cells adds 1400 on top of the
        // current height.
        var newSize = ScrollRect.content.rect.height + info.Count * ScrollItemY;
        ScrollRect.content.sizeDelta = new Vector3(0, newSize, 0);
    }

    private void CloneTableCell(int infoCount)
    {
        if (infoCount > _loadedCells.Count)
        {
            // Only the shortfall is instantiated; e.g. 6 needed with 2 pooled creates 4 hidden
            // clones of tableCellTemplate.
            int diff = infoCount - _loadedCells.Count;
            for (int i = 0; i < diff; i++)
            {
                var item = Instantiate(tableCellTemplate, this.transform);
                item.gameObject.SetActive(false);
                _loadedCells.Enqueue(item);
            }
        }
    }

    private void ScrollViewRefresh()
    {
        // The listener removes itself in OnRequestRefreshData, so each pull leads to one rebuild.
        BroadcastManager.AddListener(BroadcastName.DISCOVERY_RESPONSE, OnRequestRefreshData);
        ProxyNetData.Instance.InitDiscover();
    }

    private void ScrollViewAddNew()
    {
        if (_addNewAble)
        {
            BroadcastManager.AddListener(BroadcastName.DISCOVERY_RESPONSE, OnRequestPageData);
            // curIndex is advanced before the request so the reply handler looks up the next page.
            curIndex++;
            ProxyNetData.Instance.InitDiscover();
            return;
        }
    }

    private void OnRequestPageData()
    {
        BroadcastManager.RemoveListener(BroadcastName.DISCOVERY_RESPONSE, OnRequestPageData);
        if (ProxyNetData.Instance.DiscoveryValue.ContainsKey(curIndex))
        {
            AddTableCells(ProxyNetData.Instance.DiscoveryValue[curIndex]);
            return;
        }
        // With no data for the requested page, the index is rolled back, loading is disabled and
        // the scroll event switches to its end-of-list text.
        curIndex--;
        _addNewAble = false;
        scrollEvent.AddToTheEnd(true);
    }

    private void OnRequestRefreshData()
    {
        BroadcastManager.RemoveListener(BroadcastName.DISCOVERY_RESPONSE, OnRequestRefreshData);
        Refresh();
    }

    private void OnCellClick(string url,string title)
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            DeviceEventHandle.Instance.CallFunction("MakeToast", "当前没有网络哦~");
            return;
        }
        System.GC.Collect();
        // Only URLs containing "http" open a web view; any other URL is ignored after the network
        // check.
        if (url != null && url.Contains("http"))
        {
            DeviceEventHandle.Instance.CallFunction("ShowWebView", url, title);
        }
    }
}
