/*
 * Sets up and drives a prompt window with a main line, up to two minor lines, a submit button and
 * optional cancel and close buttons. Button listeners are attached in OnCreate and detached in
 * OnDestroy. SetData fills the texts, stores both callbacks and adjusts the layout. Close, cancel
 * and the back key all end in the cancel callback; submit ends in the submit callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// UI提示框
/// </summary>
public class UITipWindow : UIBase
{
    [SerializeField] private Button _btnClose;
    [SerializeField] private Button _btnCancel;
    [SerializeField] private Button _btnSubmit;
    [SerializeField] private Text _okText, _noText;
    [SerializeField] private Text _mainTips;
    [SerializeField] private Text[] _minorTips;
    [SerializeField] private RawImage BG;
    [SerializeField] private Texture2D BGTV;
    [SerializeField] private GameObject _goMask;
    private Callback _cancelCallback; //点击取消
    private Callback _submitCallback; //点击提交

    #region 生命周期

    public override void OnCreate()
    {
        base.OnCreate();
        AddEvent();
    }

    public override void OnDestroy()
    {
        RemoveEvent();
        base.OnDestroy();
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
        OnCloseClick();
    }

    #endregion

    private void AddEvent()
    {
        _btnClose.onClick.AddListener(OnCloseClick);
        _btnCancel.onClick.AddListener(OnCancelClick);
        _btnSubmit.onClick.AddListener(OnSubmitClick);
    }

    private void RemoveEvent()
    {
        _btnClose.onClick.RemoveListener(OnCloseClick);
        _btnCancel.onClick.RemoveListener(OnCancelClick);
        _btnSubmit.onClick.RemoveListener(OnSubmitClick);
    }

    public void SetData(string mainTips, string minorTips, string okName, string noName, Callback submitCallback = null,
        Callback cancelCallback = null, bool isTV = false,bool isCenter = false)
    {
        _submitCallback = submitCallback;
        _cancelCallback = cancelCallback;

        _mainTips.text = mainTips;
        // Turns the literal backslash-r backslash-n text into a real line break. Only the first
        // two lines are shown, and a single line leaves the second field's earlier text in place.
        minorTips = minorTips.Replace("\\r\\n", "\n");
        var tempArr = minorTips.Split('\n');
        _minorTips[0].text = tempArr[0];
        if (tempArr.Length > 1) _minorTips[1].text = tempArr[1];
        _okText.text = okName;
        _noText.text = noName;

        // No cancel label means a single-button prompt: cancel and close are hidden and submit is
        // moved to x = 0.
        if (string.IsNullOrEmpty(noName))
        {
            _btnCancel.gameObject.SetActive(false);
            _btnClose.gameObject.SetActive(false);
            _btnSubmit.transform.localPosition = new Vector3(0, _btnSubmit.transform.localPosition.y,
                _btnSubmit.transform.localPosition.z);
        }

        // Shifts are relative to the current positions, texts down 85 and buttons down 100, so
        // each call with isTV moves them further.
        if (isTV)
        {
            BG.texture = BGTV;
            BG.SetNativeSize();
            _mainTips.transform.localPosition -= new Vector3(0, 85, 0);
            _minorTips[0].transform.localPosition -= new Vector3(0, 85, 0);
            if (_minorTips.Length > 1) _minorTips[1].transform.localPosition -= new Vector3(0, 85, 0);
            _btnSubmit.transform.localPosition -= new Vector3(0, 100, 0);
            _btnCancel.transform.localPosition -= new Vector3(0, 100, 0);
            _btnClose.gameObject.SetActive(false);
        }

        // Alignment is only ever set to centred here and is never reset.
        if (isCenter)
        {
            _minorTips[0].alignment = TextAnchor.MiddleCenter;
            if (_minorTips.Length > 1) _minorTips[1].alignment = TextAnchor.MiddleCenter;
        }
    }

    public void OnCloseClick()
    {
        // Null-conditional, so a prompt set up without a cancel callback does nothing here.
        _cancelCallback?.Invoke();
    }

    private void OnCancelClick()
    {
        OnCloseClick();
    }

    private void OnSubmitClick()
    {
        _submitCallback?.Invoke();
    }
}
