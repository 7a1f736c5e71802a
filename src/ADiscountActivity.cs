/*
 * Drives a popup that gets a claim code for the current device and hands the user over to a
 * separate app. When the popup becomes visible it shows a placeholder, asks the device bridge
 * (DeviceEventHandle) for a UUID and requests the code through ProxyNetData. The reply arrives as
 * the YI_ZHE_ZCODE broadcast and ends up in _codeString, which Refresh writes to CodeText. Button
 * handlers copy that string, check network and install state, and then either open the app named
 * by PackageName or show a download tip. Button and code listeners live from OnCreate to
 * OnDestroy, while the UUID listener lives only from OnVisible to OnStop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class ADiscountActivity : UIBase
    {
        #region VIEW
        public Button CloseBtn;
        public Button CopyCodeBtn;
        public Button GoSubmitBtn;
        public Button CancelBtn;
        public Button SureBtn;
        public Button GoDownloadBtn;

        public Button YiZheBtn;

        public Text CodeText;

        public GameObject NotIstalledTip;
        public GameObject GetCodeSuccessTip;
        public GameObject GreenBar;
        //NoneNetWorkTip
        public GameObject NoneNetWorkTip;
        //帮助页面
        public ScrollRect ScrollView;
        #endregion
        public static string CloseWebViewKey = "closewebviewkey";
        /// <summary>
        /// Text shown in CodeText and copied by the copy button; it holds the placeholder, the
        /// received code or an error tip, whichever was set last.
        /// </summary>
        private string _codeString = string.Empty;

        // 1. 判断设备是否安装了一折的app, 如果没有，弹出下载框，并显示；如果安装了，转2, 
        // 2. 根据在unity里的uuid获取兑换码，显示到页面上，接着显示跳转一折网站的按钮，点击后跳转一折怀怀空间，然后显示领取兑换码的框
        private static string PackageName = "com.yizhe_temai";
        

        public override void OnCreate()
        {
            base.OnCreate();
            CopyCodeBtn.onClick.AddListener(OnCopyCodeBtnClick);
            GoSubmitBtn.onClick.AddListener(OnGoSubmitBtnClick);
            CloseBtn.onClick.AddListener(OnCloseBtnClick);
            // YiZheBtn shares the submit handler, so both buttons run the same network check,
            // install check and jump in the same order.
            YiZheBtn.onClick.AddListener(OnGoSubmitBtnClick);

            CancelBtn.onClick.AddListener(OnCancelBtnClick);
            SureBtn.onClick.AddListener(OnSureBtnClick);
            GoDownloadBtn.onClick.AddListener(OnGoDownloadBtnClick);

            ScrollView.onValueChanged.AddListener(OnValueChanged);

            // Subscribed once per instance and removed only in OnDestroy, so a code reply updates
            // _codeString even while the popup is stopped.
            BroadcastManager.AddListener<string, string>(BroadcastName.YI_ZHE_ZCODE, ReceiveZCode);
        }

        public override void OnDestroy()
        {
            CopyCodeBtn.onClick.RemoveListener(OnCopyCodeBtnClick);
            GoSubmitBtn.onClick.RemoveListener(OnGoSubmitBtnClick);
            CloseBtn.onClick.RemoveListener(OnCloseBtnClick);
            YiZheBtn.onClick.RemoveListener(OnGoSubmitBtnClick);
            CancelBtn.onClick.RemoveListener(OnCancelBtnClick);
            SureBtn.onClick.RemoveListener(OnSureBtnClick);
            GoDownloadBtn.onClick.RemoveListener(OnGoDownloadBtnClick);

            ScrollView.onValueChanged.RemoveListener(OnValueChanged);
            base.OnDestroy();

            BroadcastManager.RemoveListener<string, string>(BroadcastName.YI_ZHE_ZCODE, ReceiveZCode);
        }

        public override void OnVisible()
        {
            base.OnVisible();
            // A second way to get the UUID: if the bridge reports it later through DEVICE_UUID,
            // ReceiveDeviceUuid requests the code then; this listener is removed again in OnStop.
            BroadcastManager.AddListener<string>(BroadcastName.DEVICE_UUID, ReceiveDeviceUuid);
            Init();
        }

        public override void OnStop()
        {
            // Both tips are closed on stop so the next showing starts without a leftover dialog.
            if (NotIstalledTip.activeSelf)
            {
                NotIstalledTip.SetActive(false);
            }
            if (GetCodeSuccessTip.activeSelf)
            {
                GetCodeSuccessTip.SetActive(false);
            }

            BroadcastManager.RemoveListener<string>(BroadcastName.DEVICE_UUID, ReceiveDeviceUuid);
            base.OnStop();
        }

        public override void OnBackPressed()
        {
            OnCloseBtnClick();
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

            // Each child tagged UIBg is grown so its height is at least the root width and its
            // width at least the root height; e.g. root 1920x1080 and a 1000x1500 background give
            // 1080x1920. Sizes are only ever increased, never shrunk.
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

        private void Init()
        {
            // Placeholder shown until ReceiveZCode replaces it.
            _codeString = "Z币领取码生成中";
            Refresh();
            string uidString = string.Empty;
            // Appending to an empty string turns a null result from the bridge into an empty
            // string, so the length check below also skips the request when no UUID came back.
            uidString += DeviceEventHandle.Instance.CallFunction<string>("GetDeviceUuid");

            if (uidString.Length > 0)
            {
                ProxyNetData.Instance.GetYizheZCode(uidString);
            }
        }

        private void Refresh()
        {
            CodeText.text = _codeString;
        }

        private void OnCopyCodeBtnClick()
        {
            // Copies whatever is currently on screen, which may still be the placeholder or an
            // error tip rather than a real code.
            bool isSuccess = DeviceEventHandle.Instance.CallFunction<bool>("CopyTextToClipboard", _codeString);
            if (isSuccess && !GetCodeSuccessTip.activeSelf)
            {
                GetCodeSuccessTip.SetActive(true);
            }
        }

        // 直接跳转到领取页面
        private void OnGoSubmitBtnClick()
        {
            // Network is checked first; without it a tip shows for one second, and neither the
            // install check nor the jump runs.
            if (!CmdNetStageWarring.CheckNetStage())
            {
                StartCoroutine(HideNoneNetWorkTip());
                return;
            }
            if (!IsInstalledADiscountApp())
            {
                // 弹出框向下载
                NotIstalledTip.SetActive(true);
                return;
            }
            JumpToOtherPackage();
        }

        private IEnumerator HideNoneNetWorkTip()
        {
            NoneNetWorkTip.SetActive(true);
            yield return new WaitForSeconds(1f);
            NoneNetWorkTip.SetActive(false);
        }

        public void OnCloseBtnClick()
        {
            CloseUI();
        }

        private void CloseUI()
        {
            UIManager.Instance.CloseUI(this);
        }

        private void OnCancelBtnClick()
        {
            if (NotIstalledTip.activeSelf)
            {
                NotIstalledTip.SetActive(false);
            }
        }

        private void OnSureBtnClick()
        {
            if (GetCodeSuccessTip.activeSelf)
            {
                GetCodeSuccessTip.SetActive(false);
            }
        }

        private void OnGoDownloadBtnClick()
        {
            if (NotIstalledTip.activeSelf)
            {
                NotIstalledTip.SetActive(false);
            }
            string url = "http://download.example/apps.php";
            DeviceEventHandle.Instance.CallFunction("ShowWebView", url, "一折特卖APP下载");
        }

        /// <summary>
        /// Shows the success tip only when the argument is exactly the lowercase string "true"; any
        /// other value leaves the view unchanged.
        /// </summary>
        public void CopySuccessCallback(string boo)
        {
            Debug.Log("Received CopySuccessCallback " + boo);
            if ("true".Equals(boo) && !GetCodeSuccessTip.activeSelf)
            {
                GetCodeSuccessTip.SetActive(true);
            }
        }

        // 接受兑换码
        private void ReceiveZCode(string stateStr, string code)
        {
            // A state string that does not parse skips the switch and leaves _codeString
            // unchanged, so Refresh below just redraws the previous text, e.g. the placeholder.
            int state = -1;
            if (int.TryParse(stateStr, out state))
            {

                string tip = string.Empty;
                switch (state)
                {
                    case 200:
                        tip = "领取成功";
                        break;
                    case 104:
                        tip = "104:校验失败，可能是伪客户端";
                        break;

                    case 4002:
                        tip = "领取成功";
                        break;
                    case 106:
                        tip = "106:数据库更新失败";
                        break;
                    case 107:
                        tip = "107:没有兑换码了";
                        break;
                    case 108:
                        tip = "108:没有玩游戏，不能领取";
                        break;
                    default :
                        tip = "-1:异常事件";
                        break;
                }
                // Only 200 and 4002 count as success and show the code; every other state,
                // including unknown ones mapped by default, is toasted and also shown in place of
                // the code, e.g. "107" puts its tip text on screen.
                if (state == 200 || state == 4002)
                {
                    _codeString = code;
                }
                else
                {
                    DeviceEventHandle.Instance.CallFunction("MakeToast", tip);
                    _codeString = tip;
                }
            }
            Refresh();
        }

        private void ReceiveDeviceUuid(string uuid)
        {
            // Null or empty UUIDs are ignored, so no request goes out without an id.
            if (uuid != null && uuid.Length > 0)
            {
                ProxyNetData.Instance.GetYizheZCode(uuid);
            }
        }

        private void JumpToOtherPackage()
        {
            DeviceEventHandle.Instance.CallFunction("JumpToOtherPackage", PackageName);
        }

        private bool IsInstalledADiscountApp()
        {
            // The answer comes from the device bridge; OnGoSubmitBtnClick uses it to choose
            // between the jump and NotIstalledTip.
            return DeviceEventHandle.Instance.CallFunction<bool>("IsInstalledPackage", PackageName);
        }

        //ScrollView的Value Changed事件
        private void OnValueChanged(Vector2 value)
        {
            // Clamps the normalized position into 0..1, so the help page cannot be dragged past
            // its top or bottom edge.
            if (value.y > 1)
            {
                ScrollView.verticalNormalizedPosition = 1;
            }
            else if (value.y < 0)
            {
                ScrollView.verticalNormalizedPosition = 0;
            }
        }
    }
