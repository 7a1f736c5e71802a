/*
 * Lets the player pick a rest time from toggles whose GameObject names hold the values, shows the
 * chosen value and passes it to ProxyPlayer.Savetime; on open it turns on the toggle that matches
 * the stored "RestTime" preference.
 */
using UnityEngine;
using UnityFramework;
using System.Collections.Generic;
using UnityEngine.UI;

public class RestTimePanel : SettingChildPanelBase
{
    [SerializeField]
    private Button  _btnBack;
    [SerializeField]
    private List<Toggle> _timeList;
    [SerializeField]
    private Text _txtTime;
    [SerializeField]
    private GameObject _goTips;

    private string _curTime = null;

    public override void Open()
    {
        base.Open();
        AddEvent();
        Refresh();
    }

    public override void Close()
    {
        RemoveEvent();
        base.Close();
    }

    private void AddEvent()
    {
        _btnBack.onClick.AddListener(Close);
        for (int i = 0; i < _timeList.Count; i++)
        {
            // Copied on each iteration so every listener reads its own toggle and not the final
            // loop value.
            int index = i;
            _timeList[i].onValueChanged.AddListener(delegate (bool isOn) {
                // Toggles turning off and re-selection of the current value are ignored; the name
                // must parse as an int, and "-1" hides the tips object.
                if(isOn && _curTime != _timeList[index].name)
                {
                    _goTips.SetActive(_timeList[index].name != "-1");
                    _txtTime.text = _timeList[index].name;
                    _curTime = _txtTime.text;
                    ProxyPlayer.Instance.Savetime(int.Parse(_txtTime.text));
                }
            });
        }
    }

    private void RemoveEvent()
    {
        _btnBack.onClick.RemoveListener(Close);
        for (int i = 0; i < _timeList.Count; i++)
        {
            _timeList[i].onValueChanged.RemoveAllListeners();
        }
    }

    private void Refresh()
    {
        if (PlayerPrefs.HasKey("RestTime"))
        {
            int restTime = PlayerPrefs.GetInt("RestTime");
            for (int i = 0; i < _timeList.Count; i++)
            {
                if (_timeList[i].name == restTime.ToString())
                {
                    // AddEvent has already run, so a toggle that changes to on here goes through
                    // its listener, updating the label and calling Savetime with the stored value.
                    _timeList[i].isOn = true;
                    break;
                }
            }
        }
    }
}
