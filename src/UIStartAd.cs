/*
 * Shows a start-up ad picture with a five-second skip countdown and reports completion through the
 * OnAdFinish callback. OnCreate hides the image and requests a picture sized to the screen width,
 * and the image is shown only when a downloaded texture is at least 300 pixels wide. ShowStartAd
 * runs the countdown only when there is a network, ad data and a loaded texture; otherwise it
 * finishes at once. The countdown ending, a skip click, an ad click with a URL and a TimePasted
 * broadcast all end in OnAdFinish.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIStartAd : UIBase
{
    [SerializeField] private GameObject AdRoot;

    [SerializeField] private RawImage AdImage;

    [SerializeField] private Button AdBtn;

    [SerializeField] private Slider AdWaitSlider;

    [SerializeField] private Button CloseAdBtn;

    private Texture2D _adTexture;

    private const float AdWaitTime = 5f;

    private float _passTime;

    /// <summary>
    /// Called by every finish path; when it is null, finishing does nothing.
    /// </summary>
    public Callback OnAdFinish;

    public override void OnCreate()
    {
        base.OnCreate();
        AdBtn.onClick.AddListener(OnAdClick);
        CloseAdBtn.onClick.AddListener(OnCloseBtnClicked);
        AdImage.gameObject.SetActive(false);
        InitAdPic();
        BroadcastManager.AddListener<StartAdInfo>(BroadcastName.RequestAdData, OnRequestAdData);
        BroadcastManager.AddListener(BroadcastName.TimePasted, OnCloseBtnClicked);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        BroadcastManager.RemoveListener<StartAdInfo>(BroadcastName.RequestAdData, OnRequestAdData);
        BroadcastManager.RemoveListener(BroadcastName.TimePasted, OnCloseBtnClicked);
    }

    private void OnCloseBtnClicked()
    {
        if (OnAdFinish != null)
        {
            OnAdFinish();
        }
    }

    /// <summary>
    /// Left empty so the back key cannot dismiss the ad.
    /// </summary>
    public override void OnBackPressed()
    {
    }

    public void ShowStartAd()
    {
        if (DeviceManager.Instance.NetworkStage != ENETWORKTYPE.NONET && ProxyNetData.Instance.StartAd != null &&
            AdImage.texture != null)
        {
            StartAd();
        }
        else
        {
            OnCloseBtnClicked();
        }
    }

    private void StartAd()
    {
        _passTime = 0f;
        AdRoot.SetActive(true);
        // Started by name so that OnAdClick can stop it with StopCoroutine using the same string.
        StartCoroutine("WaitTimePass");
    }

    private void OnRequestAdData(StartAdInfo ad)
    {
        InitAdPic();
    }

    private void OnAdClick()
    {
        // An empty URL makes the click do nothing, and the countdown keeps running.
        if (!string.IsNullOrEmpty(ProxyNetData.Instance.StartAd.URL))
        {
            StopCoroutine("WaitTimePass");
            if (DeviceManager.Instance.NetworkStage != ENETWORKTYPE.NONET)
            {
                DeviceEventHandle.Instance.CallFunction("ShowWebView", ProxyNetData.Instance.StartAd.URL,
                    ProxyNetData.Instance.StartAd.Title);
            }

            OnCloseBtnClicked();
        }
    }

    private IEnumerator WaitTimePass()
    {
        while (_passTime < AdWaitTime)
        {
            // The label shows the remaining whole seconds rounded up. After 1.3 s, Ceil(3.7) gives
            // 4, and the slider shows 1.3 / 5 = 0.26.
            CloseAdBtn.transform.GetComponentInChildren<Text>().text =
                "跳过:" + Mathf.Ceil(AdWaitTime - _passTime) + "秒";
            _passTime += Time.deltaTime;
            AdWaitSlider.value = _passTime / AdWaitTime;
            yield return new WaitForFixedUpdate();
        }

        OnCloseBtnClicked();
    }

    private void InitAdPic()
    {
        if (ProxyNetData.Instance.StartAd != null)
        {
            string url;
            // The width picks the picture size: up to 800 pixels gets small, 801 to 1280 gets
            // middle, and anything wider gets big. A 1080-wide screen gets the middle URL.
            if (Screen.width <= 800)
            {
                url = (ProxyNetData.Instance.StartAd.SmallPicURL);
            }
            else if (Screen.width<=1280)
            {
                url= (ProxyNetData.Instance.StartAd.MiddlePicURL);
            }
            else
            {
                url=(ProxyNetData.Instance.StartAd.BigPicURL);
            }

            ProxyNetData.Instance.StartAd.GetPic(url, GetAdPicture);
        }
    }

    private void GetAdPicture(Texture2D pic)
    {
        // Pictures narrower than 300 pixels are ignored, leaving AdImage.texture as it was;
        // ShowStartAd tests that texture.
        if (AdImage != null && pic != null && pic.width >= 300)
        {
            AdImage.texture = pic;
            AdImage.gameObject.SetActive(true);
        }
    }
}
