/*
 * Popup that shows a tip the first time and an ad on later visits, driven by
 * ProxyNetData.Instance.PopAdInfo. OnVisible checks a saved key. If it is missing, the tip is
 * shown and the key stored. Otherwise ShowAdTip counts today's shows and either shows a cached
 * image with a timed close, opens a video in the native web view, or closes at once. Button
 * listeners are added in OnCreate and removed in OnStop.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UITipAd : UIBase
{
    [SerializeField] private GameObject CharacteristicRoot;
    [SerializeField] private Button CharacteristicCloseBtn;
    [SerializeField] private GameObject AdRoot;
    [SerializeField] private Image CustomWindow;
    [SerializeField] private RawImage CustomImage;
    [SerializeField] private RawImage FrameImage;
    [SerializeField] private Button TipClickBtn;
    [SerializeField] private Button CloseAdBtn;


    //characteristic
    private const string characteristicSaveKey = "Knowledge";

    //ad
    private const string _tipAdShowTimesKey = "tipAdShowTimesKey";

    public override void OnCreate()
    {
        base.OnCreate();

        RegisterButton();
    }

    public override void OnVisible()
    {
        base.OnVisible();

        if (ShouldShowCharacteristicTip())
        {
            ShowCharacteristic();
        }
        else
        {
            ShowAdTip();
        }
    }

    public override void OnStop()
    {
        base.OnStop();

        TipClickBtn.onClick.RemoveListener(OnAdTipClick);

        CharacteristicCloseBtn.onClick.RemoveListener(CloseBtnClick);

        CloseAdBtn.onClick.RemoveListener(CloseBtnClick);
    }

    public override void OnBackPressed()
    {
        if (_handelAble)
        {
            UIManager.Instance.CloseUI(this);
        }
    }


    private void RegisterButton()
    {
        TipClickBtn.onClick.AddListener(OnAdTipClick);

        CharacteristicCloseBtn.onClick.AddListener(CloseBtnClick);

        CloseAdBtn.onClick.AddListener(CloseBtnClick);
    }

    #region Characteristic

    private bool ShouldShowCharacteristicTip()
    {
        // Only the presence of the key matters, not its stored value.
        bool result = true;

        if (PlayerPrefs.HasKey(characteristicSaveKey))
        {
            result = false;
        }

        return result;
    }

    private void SaveCharacteristicShowed()
    {
        PlayerPrefs.SetString(characteristicSaveKey, "1");
        PlayerPrefs.Save();
    }

    #endregion

    #region ad info logic

    private void ShowCharacteristic()
    {
        CharacteristicRoot.SetActive(true);

        AdRoot.SetActive(false);

        SaveCharacteristicShowed();
    }

    private void ShowAdTip()
    {
        // TodayShowedTimes(1) returns the count before this call and saves count + 1. With number
        // = 3, the first three checks of a day pass. The check counts even when the image is not
        // cached. When PopAdInfo is null, the && skips the call and nothing is counted.
        if (ProxyNetData.Instance.PopAdInfo != null && TodayShowedTimes(1) < ProxyNetData.Instance.PopAdInfo.number)
        {
            if (ProxyNetData.Instance.PopAdInfo.adType == "url")
            {
                // Null means the image is not cached yet. A download has been started, and the
                // screen closes for now.
                Texture2D adTex = GetTipAdPic(ProxyNetData.Instance.PopAdInfo.ImageURL);
                if (adTex != null)
                {
                    //pic
                    AdRoot.SetActive(true);

                    //图片
                    if (ProxyNetData.Instance.PopAdInfo.imagetype.Equals("1"))
                    {
                        CustomWindow.gameObject.SetActive(false);
                        FrameImage.gameObject.SetActive(true);
                        FrameImage.texture = adTex;
                    }
                    else
                    {
                        FrameImage.gameObject.SetActive(false);
                        CustomWindow.gameObject.SetActive(true);
                        CustomImage.texture = adTex;
                    }

                    // Started by name so that OnAdTipClick can stop it by name. Closes the screen
                    // after PopAdInfo.time seconds.
                    StartCoroutine("CloseAd", ProxyNetData.Instance.PopAdInfo.time);
                }
                else
                {
                    UIManager.Instance.CloseUI(this);
                }
            }
            else if (ProxyNetData.Instance.PopAdInfo.adType == "video")
            {
                //video

                DeviceEventHandle.Instance.CallFunction("ShowWebView", ProxyNetData.Instance.PopAdInfo.VideoURL, ProxyNetData.Instance.PopAdInfo.Title);

                UIManager.Instance.CloseUI(this);
            }
        }
        else
        {
            UIManager.Instance.CloseUI(this);
        }
    }

    private void OnAdTipClick()
    {
        if (ProxyNetData.Instance.PopAdInfo != null)
        {
            // Stops the timed close before this path closes the screen and opens the ad's URL.
            StopCoroutine("CloseAd");

            //web
            UIManager.Instance.CloseUI(this);
            DeviceEventHandle.Instance.CallFunction("ShowWebView", ProxyNetData.Instance.PopAdInfo.URL, ProxyNetData.Instance.PopAdInfo.Title);
        }
    }

    private Texture2D GetTipAdPic(string imageUrl)
    {
        // The cache file name is the text after the last '/'; for example, a/b/pic.png gives
        // pic.png. The same name is used for loading and for the download.
        string[] urlNames = imageUrl.Split('/');
        if (urlNames.Length > 0)
        {
            string fileName = urlNames[urlNames.Length - 1];
            Texture2D texTmp = FileTool.LoadTextureFile(Define_Path.NetPicSavePath, fileName);
            if (texTmp)
            {
                return texTmp;
            }
            else
            {
                NetworkManager.Instance.HttpLoadFileAction(imageUrl, Define_Path.NetPicSavePath, fileName);
            }
        }

        return null;
    }

    private IEnumerator CloseAd(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        UIManager.Instance.CloseUI(this);
    }

    private int TodayShowedTimes(int addTimes = 0)
    {
        int times = 0;
        // The key includes today's short date string, so each new day starts again from zero. The
        // date format follows the device's culture.
        string key = _tipAdShowTimesKey + DateTime.Now.ToShortDateString();
        if (PlayerPrefs.HasKey(key))
        {
            times = PlayerPrefs.GetInt(key);
        }
        PlayerPrefs.SetInt(key, times + addTimes);
        PlayerPrefs.Save();
        return times;
    }


    #endregion


    private void CloseBtnClick()
    {
        if (_handelAble)
        {
            UIManager.Instance.CloseUI(this);
        }
    }
}
