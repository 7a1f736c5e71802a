/*
 * Collects a feedback message and contact text, strips surrogate characters as they are typed, and
 * emails them over SMTP with device and version details. Submitting checks the length and the
 * network, shows a busy toast, starts a 30-second timeout coroutine and begins an asynchronous
 * send. Cancel, timeout and completion coordinate through _isSending and the toast's active state.
 * Whichever of them runs first clears the toast, and a completion that arrives after cancel or
 * timeout finds _isSending false and shows nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using DG.Tweening;
using UnityFramework;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;

public class FeedBackPanel : SettingChildPanelBase
{
    [SerializeField]
    private Button _btnBack;
    [SerializeField]
    private InputField _message;
    [SerializeField]
    private InputField _address;
    [SerializeField]
    private Button _btnSubmit;
    [SerializeField]
    private Button _btnCancel;
    [SerializeField]
    private GameObject _goToast;
    [SerializeField]
    private GameObject _goDialog;
    [SerializeField]
    private Text _tips;

    private SmtpClient _mailClient;
    private string _warnLimit = "请输入3-100字";
    private string _successSubmit = "提交成功";
    private string _failedSubmit = "网络不佳，提交失败";
    /// <summary>
    /// True from the start of SendMail until completion, cancel or timeout resets it;
    /// SendCompletedCallback reports a result only while it is still true.
    /// </summary>
    private bool _isSending = false;

    public override void Open()
    {
        base.Open();
        AddEvent();
        Init();
    }

    public override void Close()
    {
        // While the busy toast is showing, back only cancels the pending send and the panel stays
        // open; a second back then closes it.
        if (_goToast.activeInHierarchy)
            OnCancelClick();
        else
        {
            RemoveEvent();
            base.Close();
        }
    }

    private void AddEvent()
    {
        _btnBack.onClick.AddListener(Close);
        _btnSubmit.onClick.AddListener(OnSubmitClick);
        _btnCancel.onClick.AddListener(OnCancelClick);
        _message.onValueChanged.AddListener(OnMessageChanged);
        _address.onValueChanged.AddListener(OnAddressChanged);
        _address.onEndEdit.AddListener(OnAddressEditEnd);
    }

    private void RemoveEvent()
    {
        _btnBack.onClick.RemoveListener(Close);
        _btnSubmit.onClick.RemoveListener(OnSubmitClick);
        _btnCancel.onClick.RemoveListener(OnCancelClick);
        _message.onValueChanged.RemoveListener(OnMessageChanged);
        _address.onValueChanged.RemoveListener(OnAddressChanged);
        _address.onEndEdit.RemoveListener(OnAddressEditEnd);
    }

    private void Init()
    {
        _message.text = string.Empty;
        _address.text = string.Empty;
        _isSending = false;
        _goToast.SetActive(false);
    }

    private void Update()
    {
        // Runs every frame while the contact field has focus, restarting the tween that lifts the
        // panel to local y 170; OnAddressEditEnd moves it back to 0.
        if (_address.isFocused)
            transform.DOLocalMoveY(170, 0.1f).SetEase(Ease.Linear);
    }

    public int GetKeyboardSize()
    {
        // On Android the keyboard height is the screen height minus the height of the visible
        // display frame reported by the Unity player view; other platforms return the fixed 170
        // that the focus tween also uses.
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer").Call<AndroidJavaObject>("getView");
                using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect"))
                {
                    activity.Call("getWindowVisibleDisplayFrame", rect);
                    return Screen.height - rect.Call<int>("height");
                }
            }
        }
        return 170;
    }

    private void OnSubmitClick()
    {
        // Messages shorter than three characters show the length warning, and nothing is sent.
        if (_message.text.Length < 3)
        {
            ShowTips(_warnLimit);
            return;
        }

        if (!CmdNetStageWarring.CheckNetStage())
        {
            ShowTips(_failedSubmit);
            return;
        }

        _goToast.SetActive(true);
        // Started by name so that StopCoroutine("WaitToTimeout") in cancel and completion can stop
        // it; the 30 seconds matches the client's 30000 ms Timeout.
        StartCoroutine("WaitToTimeout", 30);
        SendMail();
    }

    private void OnCancelClick()
    {
        if (_goToast.activeSelf)
        {
            // SendAsyncCancel is called only while a send is pending; clearing _isSending below
            // means the cancelled completion reports nothing.
            if (_isSending)
                _mailClient.SendAsyncCancel();
            StopCoroutine("WaitToTimeout");
            _goToast.SetActive(false);
            _isSending = false;
        }
    }

    private void SendMail()
    {
        // _isSending guards against a second send while one is pending, so repeated taps on submit
        // start only one SMTP request.
        if (!_isSending)
        {
            _isSending = true;
            string strBody = "\r猫小帅ABC\n\n\r联系方式：" + _address.text + "\n\r反馈：" + _message.text +
                            "\n\r手机标识：" + DeviceManager.Instance.CurrentDevice.Model +
                            "\n\r操作系统：" + DeviceManager.Instance.CurrentDevice.OSVersion +
                            "\n\rapp版本号：" + GetAppVersion();

            _mailClient = new SmtpClient(ConfigManager.Instance.MailServer);
            _mailClient.Port = ConfigManager.Instance.MailPort;
            _mailClient.EnableSsl = true;
            _mailClient.UseDefaultCredentials = false;
            _mailClient.Timeout = 30000;
            _mailClient.Credentials = new NetworkCredential("sender@feedback.example", "<SMTP_PASSWORD>");

            MailMessage mail = new MailMessage(
                new MailAddress("sender@feedback.example"),
                new MailAddress("receiver@feedback.example"));
            mail.Body = strBody;
            mail.BodyEncoding = Encoding.UTF8;
            mail.Subject = "猫小帅ABC-意见反馈";
            mail.SubjectEncoding = Encoding.UTF8;
            // When share data with a non-empty title exists, that title replaces the fixed product
            // name in the subject.
            if (ProxyNetData.Instance.ShareData != null)
            {
                ShareInfo _info = ProxyNetData.Instance.ShareData;
                if (!string.IsNullOrEmpty(_info.Title))
                    mail.Subject = _info.Title + "-意见反馈";
            }

            // Sets a process-wide callback that accepts a server certificate only when there are
            // no SSL policy errors; it is reassigned on each send.
            ServicePointManager.ServerCertificateValidationCallback =
                delegate (object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };

            _mailClient.SendCompleted += new SendCompletedEventHandler(SendCompletedCallback);
            // Returns at once; the result arrives through SendCompletedCallback, and the sender
            // address is passed only as the user token.
            _mailClient.SendAsync(mail, "sender@feedback.example");
        }
    }

    private void SendCompletedCallback(object sender, AsyncCompletedEventArgs e)
    {
        if (_isSending)
        {
            // Success clears both fields and hides the toast through Init; a failure with an error
            // hides the toast and shows the failure tip; a cancelled send without an error shows
            // nothing.
            if (!e.Cancelled && e.Error == null)
            {
                Init();
                ShowTips(_successSubmit);
            }
            else if (e.Error != null)
            {
                _goToast.SetActive(false);
                ShowTips(_failedSubmit);
            }
        }

        // Runs for every completion, so the timeout coroutine cannot later report failure for a
        // send that has already finished.
        StopCoroutine("WaitToTimeout");
        _isSending = false;
    }

    private IEnumerator WaitToTimeout(float time)
    {
        yield return new WaitForSeconds(time);
        // A toast that is still showing means neither cancel nor completion has run; the SMTP
        // request is not cancelled, but clearing _isSending makes its eventual completion show
        // nothing.
        if (_goToast.activeSelf)
        {
            _goToast.SetActive(false);
            _isSending = false;
            ShowTips(_failedSubmit);
        }
    }

    private void OnMessageChanged(string str)
    {
        _message.text = ShieldEmoj(str);
    }

    private void OnAddressChanged(string str)
    {
        _address.text = ShieldEmoj(str);
    }

    private void OnAddressEditEnd(string str)
    {
        transform.DOLocalMoveY(0, 0.1f).SetEase(Ease.Linear);
    }

    private string ShieldEmoj(string str)
    {
        // \p{Cs} matches UTF-16 surrogate code units, so every character outside the Basic
        // Multilingual Plane, including most emoji, is removed.
        return Regex.Replace(str, @"\p{Cs}", string.Empty);
    }

    private string GetAppVersion()
    {
        string _AppVersion = Application.version;
        // "1.2.3" gives "V1.2.3" and "1.23.4" gives "V1.23.4"; "1.2" gives "V1.2.0".
        string[] parts = _AppVersion.Split('.');
        if (parts.Length >= 3)
        {
            _AppVersion = "V" + string.Join(".", parts, 0, 3);
        }
        else
        {
            _AppVersion = "V" + _AppVersion + ".0";
        }
        return _AppVersion;
    }

    private void ShowTips(string tips)
    {
        // Cancelling the pending HideTips first means a new tip stays for a full second instead of
        // being hidden by the previous tip's timer.
        CancelInvoke("HideTips");
        _goDialog.SetActive(true);
        _tips.text = tips;
        Invoke("HideTips", 1);
    }

    private void HideTips()
    {
        _goDialog.SetActive(false);
    }
}
