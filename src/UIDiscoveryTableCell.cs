/*
 * Shows one discovery entry and passes clicks on its Button to a callback with the entry's URL and
 * title. Init fills whichever Text and RawImage references are assigned, so the same component
 * also serves cells that lack some of them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIDiscoveryTableCell : MonoBehaviour
{
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text info;
    [SerializeField]
    private Text readCount;
    [SerializeField]
    private RawImage image;

    private DiscoveryInfo _info;
    private string url;

    private Callback<string,string> _onClickCallback;

    private void Awake()
    {
        var btn = GetComponent<Button>();
        if (btn != null)
        {
            btn.onClick.AddListener(OnCellClick);
        }
    }

    public void Init(DiscoveryInfo disInfo, Callback<string,string> clickCb)
    {
        if (disInfo != null)
        {
            _info = disInfo;
            if (title != null)
            {
                title.text = disInfo.Title;
            }
            if (info != null)
            {
                info.text = disInfo.Info;
            }
            if (readCount != null)
            {
                readCount.text = disInfo.ReadCount + " 人阅读";
            }
            if (image != null)
            {
                // The texture is replaced only when GetPic returns a non-null one; otherwise the
                // previous image stays.
                disInfo.GetPic((getTex) => {
                    if (getTex != null)
                    {
                        image.texture = getTex;
                    }
                });
            }
            url = disInfo.URL;
        }
        // The callback is set even when disInfo is null, in which case the earlier entry, if any,
        // is kept and clicks use it with the new callback.
        _onClickCallback = clickCb;
    }

    private void OnCellClick()
    {
        // Clicks do nothing until Init has supplied both a callback and an entry.
        if (_onClickCallback!=null && _info!=null)
        {
            _onClickCallback.Invoke(_info.URL, _info.Title);
        }
    }
}
