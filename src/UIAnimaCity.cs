/*
 * Screen that shows its content in a native web view. Becoming visible opens the view, subscribes
 * to network-change and web-view-closed broadcasts, and pushes the current music. Stopping removes
 * those subscriptions and plays the music again. The screen closes when the native side reports
 * the web view closed, or on back press while _handelAble is set.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 动画城
/// </summary>
public class UIAnimaCity : UIBase
{
    public static string URL = "http://m.lorsalin.com";

    public override void OnVisible()
	{
		base.OnVisible ();
        ShowWebView();
        AddListener();
        AudioManager.Instance.PushMusic();
    }

	public override void OnStop()
	{
		base.OnStop ();
        RemoveListener();
        AudioManager.Instance.PlayMusic();
    }

	public override void OnResume ()
	{
		base.OnResume ();
	}

	public override void OnPause()
	{
		base.OnPause ();
	}

    public override void OnBackPressed()
    {
        OnHomeBtnClick();
    }

    private void OnHomeBtnClick()
    {
        if (_handelAble)
        {
            UIManager.Instance.CloseUI(this);
        }
    }

    private void AddListener()
    {
        // The network listener receives the previous and current network type, matching
        // NetworkStageChanged's two parameters.
        BroadcastManager.AddListener<ENETWORKTYPE, ENETWORKTYPE>(
            (ushort)EBROADCAST.ENetwork_Type_Changed, NetworkStageChanged);

        BroadcastManager.AddListener(
            (ushort)EBROADCAST.Native_Device_WebViewClosed, DeviceWebViewClosed);
    }

    private void RemoveListener()
    {
        // Uses the same event ids and handlers as AddListener, so the subscriptions made in
        // OnVisible are undone in OnStop.
        BroadcastManager.RemoveListener<ENETWORKTYPE, ENETWORKTYPE>(
            (ushort)EBROADCAST.ENetwork_Type_Changed, NetworkStageChanged);

        BroadcastManager.RemoveListener(
            (ushort)EBROADCAST.Native_Device_WebViewClosed, DeviceWebViewClosed);
    }

    private void NetworkStageChanged(ENETWORKTYPE lastStage, ENETWORKTYPE currentType)
    {
        CmdNetStageWarring.NetworkStageChangedToast(lastStage, currentType);
    }

    /// <summary>
    /// The native web view has gone, so this host screen closes as well.
    /// </summary>
    private void DeviceWebViewClosed()
    {
        UIManager.Instance.CloseUI(this);
    }

    private void ShowWebView()
    {
        // Asks the native layer to open a web view with an address and a title.
        DeviceEventHandle.Instance.CallFunction("ShowWebView", "http://m.lorsalin.com", "动画城");
    }
}
