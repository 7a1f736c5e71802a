/*
 * Runs a shape quiz. Shape entries are loaded from XmlManager, a random set of distinct shapes is
 * shown on the answer images, and one of them is named in the question text. Refresh draws a new
 * set that leaves out the previous round's shapes. OnClick checks the clicked image's name and
 * then runs the submit or cancel callback given to SetData, or broadcasts Verify_Panel when none
 * was set. Shape ids serve as 1-based indices into the loaded list, so they must run 1..n in list
 * order.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIParentLock : UIBase
{
    [SerializeField]
    private Text _QuestionT;//题目
    [SerializeField]
    private List<Image> _ImageList;//答案
    [SerializeField]
    private List<GameObject> _SpriteList;//sprite
    /// <summary>
    /// Pool of shape ids available for drawing; Refresh removes ids and then adds them back, so the
    /// pool holds the same set between rounds.
    /// </summary>
    private List<int> _shapeList = new List<int>();
    [SerializeField]
    private AudioClip _audioClip;

    [SerializeField]
    private Button _btnRefresh;
    [SerializeField]
    private Button _btnClose;

    private List<Shapedata> _shapedata;
    /// <summary>
    /// Zero-based index (shape id minus one) of the correct shape for the current round.
    /// </summary>
    private int _right = 0;

    private Callback _submitCallback;
    private Callback _cancelCallback;
    private ShapeXToData _shapextodata;
    private bool _isRefresh = false;

    public override void OnBackPressed()
    {
        OnCloseClick();
    }

    public override void OnCreate()
    {
        base.OnCreate();

        Init();
        // Refresh runs while _isRefresh is false, so the first draw records no refresh event;
        // later refreshes from the button do record one.
        Refresh();
        _isRefresh = true;

        _btnRefresh.onClick.AddListener(Refresh);
        _btnClose.onClick.AddListener(OnCloseClick);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        if (_ImageList != null)
            _ImageList.Clear();

        _btnRefresh.onClick.RemoveListener(Refresh);
        _btnClose.onClick.RemoveListener(OnCloseClick);
    }

    public override void OnVisible()
    {
        base.OnVisible();
       
        Invoke("PlayAudio", 0.01f);
    }

    public override void OnStop()
    {
        base.OnStop();
        AudioManager.Instance.StopSound(_audioClip);
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    private void PlayAudio()
    {
        // The second PlaySound argument is true only when a submit callback has been set.
        bool isQuestion = _submitCallback == null ? false : true;
        AudioManager.Instance.PlaySound(_audioClip, isQuestion, 1);
    }

    //刷新图形
    public void Refresh()
    {
        if(_isRefresh)
            UmengHandle.Instance.Event(UmengEvent.verify_refresh);
        List<int> _listShape = new List<int>();
        // Read before SetLastID, these ids are taken out of the pool so the new round cannot
        // repeat a shape from the previous one, and they are added back at the end; after this
        // removal the pool must still hold at least as many ids as there are images.
        List<int> _lastIds = _shapextodata.LastID;
        if (_lastIds != null)
        {
            for (int i = 0; i < _lastIds.Count; i++)
            {
                _shapeList.Remove(_lastIds[i]);
            }
        }
        for (int i = 0; i < _ImageList.Count; i++)
        {
            // Each drawn id leaves the pool, so one round never shows a shape twice; with ids 1-8
            // and a previous round of 2, 5, 7, 8, ids 1, 3, 4, 6 remain for four images.
            int randomData = Random.Range(0, _shapeList.Count);
            _listShape.Add(_shapeList[randomData]);
            _shapeList.Remove(_shapeList[randomData]);
        }
        _shapextodata.SetLastID(_listShape);
        LoadImage(_listShape);
        int _randomRight = Random.Range(0, _listShape.Count);
        // Continuing the example, a draw of 3, 1, 6, 4 with _randomRight 2 names shape 6 and sets
        // _right to 5.
        _right = _listShape[_randomRight] - 1;
        SetQusText(_listShape, _randomRight);
        _shapeList.AddRange(_listShape);
        if (_lastIds != null)
        {
            for (int i = 0; i < _lastIds.Count; i++)
            {
                _shapeList.Add(_lastIds[i]);
            }
        }
    }

    public void SetData(Callback submitCallback = null, Callback cancelCallback = null)
    {
        _submitCallback = submitCallback;
        _cancelCallback = cancelCallback;
    }

    public void OnClick(GameObject ob)
    {
        int _clickedId;
        // Image names are the shape ids set in LoadImage, and a name that does not parse gives 0;
        // in the example, clicking the image named "6" compares 5 with _right 5 and succeeds.
        int.TryParse(ob.name, out _clickedId);
        if ((_clickedId - 1) == _right)
        {
            UmengHandle.Instance.Event(UmengEvent.verify_true);
            if(_submitCallback != null)
                _submitCallback();
            else
                BroadcastManager.Broadcast<bool>((ushort)(EventType.Verify_Panel), true);
            
        }
        else
        {
            UmengHandle.Instance.Event(UmengEvent.verify_false);
            if (_cancelCallback != null)
                _cancelCallback();
            else
                BroadcastManager.Broadcast<bool>((ushort)(EventType.Verify_Panel), false);
        }
    }

    public void OnCloseClick()
    {
        UmengHandle.Instance.Event(UmengEvent.verify_close);
        if (_cancelCallback != null)
            _cancelCallback();
        else
            UIManager.Instance.CloseUI(this);
    }

    //初始化
    void Init()
    {
        _isRefresh = false;
        _shapextodata = XmlManager.Instance.ShapeData;
        ShapeXToData _shapedataxto = XmlManager.Instance.ShapeData;
        if (_shapedataxto != null && _shapedataxto.List.Count > 0)
        {
            _shapedata = _shapedataxto.List;
            for (int i = 0; i < _shapedata.Count; i++)
            {
                _shapeList.Add(_shapedata[i].Id);
            }
        }
    }
    //设置问题选项
    void SetQusText(List<int> qus, int right)
    {
        // An id indexes _shapedata after subtracting one, so id 6 reads the sixth entry; its Shape
        // text is wrapped in rich-text color tags.
        Shapedata _shap = _shapedata[qus[right] - 1];
        _QuestionT.text = "<color=#BF8163FF>请选择</color> <color=#2FBCF2FF>" + _shap.Shape + "</color>";
    }
    //设置图片
    void LoadImage(List<int> qus)
    {
        for (int i = 0; i < _ImageList.Count; i++)
        {
            Shapedata _shap = _shapedata[qus[i] - 1];
            _ImageList[i].name = _shap.Id.ToString();
            ChangePic(_ImageList[i], _shap.Path);
        }
    }
    //换图
    void ChangePic(Image image,string namePic)
    {
        int _index = 0;
        if (_SpriteList != null)
        {
            for (int i = 0; i < _SpriteList.Count; i++)
            {
                // The last sprite object whose name equals the path wins, and a path with no match
                // falls back to the first entry.
                if (namePic == _SpriteList[i].name)
                {
                    _index = i;
                }
            }
        }
        image.sprite = _SpriteList[_index].GetComponent<SpriteRenderer>().sprite;
    }
}
