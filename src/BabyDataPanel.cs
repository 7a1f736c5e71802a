/*
 * Edits a baby profile kept as a three-entry string list: the name at index 0, the birth date at
 * index 1, and the gender at index 2 ("0" for boy, "1" for girl). Open registers the listeners,
 * fetches the list from ProxyPlayer and fills the fields, the gender toggle and the portrait from
 * it. After that, each edit writes straight back into the list. The portrait is userHeadImage.png
 * in persistentDataPath, and it is replaced through a native album or camera call whose result
 * comes back as a broadcast. A full close saves both the list and the portrait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using System.Text.RegularExpressions;
using UnityFramework;

public class BabyDataPanel : SettingChildPanelBase {

    [SerializeField]
    private Button _btnBack;
    [SerializeField]
    private RawImage _imgHead;
    [SerializeField]
    private Texture2D _texBoyHead;
    [SerializeField]
    private Texture2D _texGrilHead;
    [SerializeField]
    private GameObject _goBoyFrame;
    [SerializeField]
    private GameObject _goGrilFrame;
    [SerializeField]
    private Button _btnUpload;
    [SerializeField]
    private InputField _inputName;
    [SerializeField]
    private Button _btnClearName;
    [SerializeField]
    private InputField _inputDate;
    [SerializeField]
    private DatePanel _datePanel;
    [SerializeField]
    private Toggle _toggleBoy;
    [SerializeField]
    private Toggle _toggleGril;
    [SerializeField]
    private GameObject _goPhotoPanel;
    [SerializeField]
    private Button _btnPhoto;
    [SerializeField]
    private Button _btnAlbum;
    [SerializeField]
    private Button _btnCancel;
    [SerializeField]
    private GameObject _goDatePanel;
    [SerializeField]
    private Button _btnSave;
    //所传数据集合
    private List<string> _babyDataList;
    //是否编辑了头像
    private bool _isEdited;

    public override void Open() {
        base.Open();
        // Listeners must be added before Refresh so that switching the girl toggle on there runs
        // OnToggleGrilClick. Init must also run first, because Refresh indexes the list that Init
        // fetches.
        AddEvent();
        Init();
        Refresh();
    }

    public override void Close() {
        // Each close removes only the topmost layer: first the photo chooser, then the date
        // picker. The panel itself is unregistered, saved and closed only when neither is showing,
        // whether the close came from the back button or the save button.
        if(_goPhotoPanel.activeInHierarchy) {
            OnCancelClick();
        } else if(_goDatePanel.activeInHierarchy) {
            _datePanel.Close();
        } else {
            RemoveEvent();
            SaveData();
            base.Close();
        }
    }

    //添加事件
    private void AddEvent() {
        _btnBack.onClick.AddListener(Close);
        _inputName.onValueChanged.AddListener(OnValueChanged);
        _toggleBoy.onValueChanged.AddListener(OnToggleBoyClick);
        _toggleGril.onValueChanged.AddListener(OnToggleGrilClick);
        _btnSave.onClick.AddListener(OnSaveClick);
        _btnUpload.onClick.AddListener(OnUploadClick);
        _btnCancel.onClick.AddListener(OnCancelClick);
        _btnAlbum.onClick.AddListener(OnAlbumClick);
        _btnPhoto.onClick.AddListener(OnPhotoClick);
        _imgHead.GetComponent<Button>().onClick.AddListener(OnUploadClick);
        // Replies to the native requests from OnAlbumClick and OnPhotoClick arrive here as
        // strings.
        BroadcastManager.AddListener<string>((ushort)ENUM_BROADCT_TYPE.Broadcast_DeviceEvent, OnAvaterCallBack);
    }

    //移除事件
    private void RemoveEvent() {
        _btnBack.onClick.RemoveListener(Close);
        _inputName.onValueChanged.RemoveListener(OnValueChanged);
        _toggleBoy.onValueChanged.RemoveListener(OnToggleBoyClick);
        _toggleGril.onValueChanged.RemoveListener(OnToggleGrilClick);
        _btnSave.onClick.RemoveListener(OnSaveClick);
        _btnUpload.onClick.RemoveListener(OnUploadClick);
        _btnCancel.onClick.RemoveListener(OnCancelClick);
        _btnAlbum.onClick.RemoveListener(OnAlbumClick);
        _btnPhoto.onClick.RemoveListener(OnPhotoClick);
        _imgHead.GetComponent<Button>().onClick.RemoveListener(OnUploadClick);
        BroadcastManager.RemoveListener<string>((ushort)ENUM_BROADCT_TYPE.Broadcast_DeviceEvent, OnAvaterCallBack);
    }

    //初始化
    private void Init() {
        ProxyPlayer.Instance.InitBabyDataList();
        _babyDataList = ProxyPlayer.Instance.BabyDataList;
        _btnClearName.gameObject.SetActive(false);
    }

    //头像回调
    private void OnAvaterCallBack(string strResult) {
        // Only a string equal to the success member's name counts. Any other result leaves the
        // portrait and _isEdited unchanged.
        if(strResult.Equals(ENUM_AVATAR_RESULT.eResult_Success.ToString())) {
            StartCoroutine(LoadTexture("userHeadImage.png"));
            _btnUpload.GetComponentInChildren<Text>().text = "重新上传";
            _isEdited = true;
        }
    }

    //加载宝宝数据
    private void Refresh() {
        if(_babyDataList != null) {
            if(!String.IsNullOrEmpty(_babyDataList[0])) {
                _inputName.text = _babyDataList[0];
            }
            if(!String.IsNullOrEmpty(_babyDataList[1])) {
                _inputDate.text = _babyDataList[1];
            }
            // Only the girl state is applied from the data. Turning the toggle on swaps the frame
            // and, while the portrait is unedited, the head texture.
            if(_babyDataList[2].Equals("1")) {
                _toggleGril.isOn = true;
            }
        }
        // This runs after the toggle so that a stored photo replaces whatever default head the
        // toggle just set.
        SetPortrait();
    }

    //设置宝宝头像
    private void SetPortrait() {
        Texture2D texture = null;
        string DataPath = string.Empty;
        DataPath = Application.persistentDataPath;
        if(File.Exists(DataPath + "/userHeadImage.png")) {
            _isEdited = true;
            _btnUpload.GetComponentInChildren<Text>().text = "重新上传";
            texture = FileTool.LoadTextureFile(DataPath, "userHeadImage.png");
            if(texture != null) {
                _imgHead.texture = texture;
            }
        }
    }

    //保存宝宝头像
    private void SavePortraitPic() {
        // Nothing is written while either default head is showing, so in that case any existing
        // file stays as it is.
        if(_imgHead.texture != _texBoyHead && _imgHead.texture != _texGrilHead) {
            Texture2D savedTex = (Texture2D)_imgHead.texture;
            byte[] bytes = savedTex.EncodeToPNG();
            string DataPath = string.Empty;
            DataPath = Application.persistentDataPath;
            File.WriteAllBytes(DataPath + "/userHeadImage.png", bytes);
        }
    }

    //输入框监听
    private void Update() {
        // This only shows the clear button. The button is hidden again by OnValueChanged on empty
        // text, and by ClearName and the toggle, date and upload handlers.
        if(_inputName.isFocused && !string.IsNullOrEmpty(_inputName.text)) {
            _btnClearName.gameObject.SetActive(true);
        }
    }

    private void OnValueChanged(string str) {
        if(string.IsNullOrEmpty(_inputName.text)) {
            _btnClearName.gameObject.SetActive(false);
        }

        // Surrogate code units are removed, so "Tom😀" becomes "Tom" because the emoji is a UTF-16
        // surrogate pair. Writing the result back can raise onValueChanged again, and that second
        // pass finds nothing left to strip.
        _inputName.text = ShieldEmoj(str);

        _babyDataList[0] = _inputName.text;
    }

    //屏蔽表情
    private string ShieldEmoj(string str) {
        return Regex.Replace(str, @"\p{Cs}", string.Empty);
    }

    //清空名字
    public void ClearName() {
        _inputName.text = string.Empty;
        _babyDataList[0] = _inputName.text;
        _btnClearName.gameObject.SetActive(false);
    }

    //打开选择日期
    public void OnDateClick() {
        _datePanel.Open(SetDate);
        _btnClearName.gameObject.SetActive(false);
    }

    //设置日期
    private void SetDate(string year, string month, string day) {
        // The parts are joined without padding, so "2021", "3" and "7" give "2021-3-7". This is
        // the form DatePanel.Init splits on '-' and looks up in its unpadded lists.
        _inputDate.text = year + "-" + month + "-" + day;
        _babyDataList[1] = year + "-" + month + "-" + day;
    }

    private void OnToggleBoyClick(bool isOn) {
        // Both toggles report changes, but only the one turning on updates the frames and entry 2.
        // A call for a toggle turning off only hides the clear button.
        if(isOn) {
            if(!_isEdited) {
                _imgHead.texture = _texBoyHead;
            }
            _goBoyFrame.SetActive(true);
            _goGrilFrame.SetActive(false);
            _babyDataList[2] = "0";
        }
        _btnClearName.gameObject.SetActive(false);
    }

    private void OnToggleGrilClick(bool isOn) {
        if(isOn) {
            if(!_isEdited) {
                _imgHead.texture = _texGrilHead;
            }
            _goBoyFrame.SetActive(false);
            _goGrilFrame.SetActive(true);
            _babyDataList[2] = "1";
        }
        _btnClearName.gameObject.SetActive(false);
    }

    //保存并关闭
    private void OnSaveClick() {
        Close();
    }

    //保存数据
    private void SaveData() {
        ProxyPlayer.Instance.SaveDatas(_babyDataList);
        SavePortraitPic();
    }

    //上传
    private void OnUploadClick() {
        _goPhotoPanel.gameObject.SetActive(true);
        _btnClearName.gameObject.SetActive(false);
    }

    //取消
    public void OnCancelClick() {
        _goPhotoPanel.gameObject.SetActive(false);
    }

    //选择相册
    private void OnAlbumClick() {
        // The mode argument "2" sets this request apart from the camera button's "1". The chooser
        // closes at once, and the outcome arrives later through OnAvaterCallBack.
        DeviceEventHandle.Instance.CallFunction("SettingAvaterFormMobile", "DeviceEventHandle", "OnAvaterCallBack", "userHeadImage.png", "2");
        OnCancelClick();
    }

    //选择相机
    private void OnPhotoClick() {
        DeviceEventHandle.Instance.CallFunction("SettingAvaterFormMobile", "DeviceEventHandle", "OnAvaterCallBack", "userHeadImage.png", "1");
        OnCancelClick();
    }

    //获取本地头像
    private IEnumerator LoadTexture(string name) {
        string DataPath = string.Empty;
        DataPath = Application.persistentDataPath;
        // Loading happens synchronously, and a null texture keeps the current portrait. The
        // coroutine then yields a single frame and ends.
        Texture2D texture = FileTool.LoadTextureFile(DataPath, name);
        if(texture != null) {
            _imgHead.texture = texture;
        }
        yield return null;
    }
}
