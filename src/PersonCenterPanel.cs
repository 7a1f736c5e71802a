/*
 * Shows a baby profile: Open activates the panel and calls Refresh, which fills the name, age,
 * gender frames and _srouce text from ProxyPlayer's rebuilt list. SetPortrait runs last because
 * its fallback head follows the gender frame that Refresh just set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class PersonCenterPanel : SettingChildPanelBase
{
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
    private Text _babyData;
    [SerializeField]
    private Text _srouce;

    List<string> _babyDataList;

    public override void Open()
    {
        base.gameObject.SetActive(true);
        Refresh();
    }

    public override void Close()
    {
        base.gameObject.SetActive(false);
    }

    //刷新宝贝数据
    void Refresh()
    {
        ProxyPlayer.Instance.InitBabyDataList();
        // The list is read by index (0 name, 1 birth date, 2 gender code, 3 text for _srouce), so
        // a non-null list needs at least four entries.
        _babyDataList = ProxyPlayer.Instance.BabyDataList;
        if (_babyDataList != null)
        {
            if (!string.IsNullOrEmpty(_babyDataList[0]))
                _babyData.text = _babyDataList[0];
            else _babyData.text = "宝贝昵称";

            // SetAge appends to the name text, so it must run after the name is assigned above.
            if (!string.IsNullOrEmpty(_babyDataList[1]))
                SetAge(_babyDataList[1]);

            if (!string.IsNullOrEmpty(_babyDataList[2]))
            {
                // Code "0" shows the boy frame and any other value the girl frame, and the next
                // line mirrors it.
                _goBoyFrame.SetActive(_babyDataList[2] == "0" ? true : false);
                _goGrilFrame.SetActive(!_goBoyFrame.activeSelf);
            }

            if (!string.IsNullOrEmpty(_babyDataList[3]))
                _srouce.text = _babyDataList[3];
        }

        SetPortrait();
    }

    //设置年龄
    void SetAge(string birth)
    {
        DateTime birthday = DateTime.Parse(birth);
        int year = DateTime.Now.Year - birthday.Year;
        // Days are ignored: born in month 11, now month 3, with a year gap of 4, month is -8, then
        // becomes 4 and year becomes 3, giving "3岁4个月".
        int month = DateTime.Now.Month - birthday.Month;
        if (month < 0)
        {
            month += 12;
            if (year > 0) year--;
        }
        else if (month == 0)
        {
            _babyData.text += "  " + year + "岁";
            return;
        }
        if (year > 0) _babyData.text += "  " + year + "岁" + month + "个月";
        else _babyData.text += "  " + month + "个月";
    }

    //设置头像
    void SetPortrait()
    {
        Texture2D texture = null;
        string path = string.Empty;
        path = Application.persistentDataPath;
        // A saved head image wins; if it fails to load, the previous texture stays.
        if (File.Exists(path + "/userHeadImage.png"))
        {
            texture = FileTool.LoadTextureFile(path, "userHeadImage.png");
            if (texture != null)
                _imgHead.texture = texture;
        }
        else  _imgHead.texture = _goBoyFrame.activeSelf ? _texBoyHead : _texGrilHead;
    }    
}
