/*
 * Shows a year, month and day picker in three scroll columns, built from text items cloned from a
 * template. Open builds the lists and items and centres each column on the saved birth date from
 * ProxyPlayer, or on today. It then calls Refresh, which is run again after every drag ends
 * through the DatePanel broadcast. Refresh limits months and days to the calendar and to today,
 * clamps the centred indexes and rebuilds the month and day items. Confirming passes the last
 * refreshed strings to the DateResult callback, and Close destroys all items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using System;

public class DatePanel : MonoBehaviour {
    //item间的偏移量
    public static readonly int _offset = 175;
    [SerializeField]
    private Button _btnCancel;
    [SerializeField]
    private Button _btnSubmit;

    [SerializeField]
    private RectTransform _yearContent;
    [SerializeField]
    private RectTransform _monthContent;
    [SerializeField]
    private RectTransform _dayContent;

    [SerializeField]
    private GameObject _textPatten;
    //起始的年份
    [SerializeField]
    private int StartYear = 2000;

    [SerializeField]
    private ScrollRectCenterProxy _scrollYear;
    [SerializeField]
    private ScrollRectCenterProxy _scrollMonth;
    [SerializeField]
    private ScrollRectCenterProxy _scrollDay;

    private int _nowYear;
    private int _nowMonth;
    private int _nowDay;

    private List<string> _yearList;
    private List<string> _monthList;
    private List<string> _dayList;

    private string _year = string.Empty;
    private string _month = string.Empty;
    private string _day = string.Empty;

    //事件委托传出年月日
    public delegate void DateResult(string year, string month, string day);
    private DateResult _dateResult;

    //打开面板
    public void Open(DateResult result) {
        _dateResult = result;
        AddEvent();
        Init();
        Refresh();
        this.gameObject.SetActive(true);
    }

    //关闭面板
    public void Close() {
        RemoveEvent();
        DestroyAllItem();
        this.gameObject.SetActive(false);
    }

    //添加事件监听
    private void AddEvent() {
        _btnCancel.onClick.AddListener(OnCancelClick);
        _btnSubmit.onClick.AddListener(OnOkClick);
        BroadcastManager.AddListener((ushort)ENUM_BROADCT_TYPE.Broadcast_DatePanel, Refresh);
    }

    //移除事件监听
    private void RemoveEvent() {
        _btnCancel.onClick.RemoveListener(OnCancelClick);
        _btnSubmit.onClick.RemoveListener(OnOkClick);
        BroadcastManager.RemoveListener((ushort)ENUM_BROADCT_TYPE.Broadcast_DatePanel, Refresh);
    }

    //初始化时间面板
    private void Init() {
        _nowYear = DateTime.Now.Year;
        _nowMonth = DateTime.Now.Month;
        _nowDay = DateTime.Now.Day;
        // Years run from StartYear up to the current year, so with StartYear 2000 index 0 is
        // "2000" and a current year Y gives Y - 1999 items.
        _yearList = SetList(StartYear, _nowYear, _yearList);
        _monthList = SetList(1, 12, _monthList);
        _dayList = SetList(1, 31, _dayList);
        CreateItem(_yearContent, _yearList, "年");
        CreateItem(_monthContent, _monthList, "月");
        CreateItem(_dayContent, _dayList, "日");
        //随宝宝资料
        List<string> itemList = ProxyPlayer.Instance.BabyDataList;
        // Entry 1 holds a date such as "2021-3-7". An empty entry splits into a single part, so
        // the columns fall back to today.
        string babyDate = itemList[1];
        string[] dates = babyDate.Split('-');
        //当没有保存时间为空时默认当前时间
        if(dates.Length < 3) {
            dates = new string[3];
            dates[0] = _nowYear.ToString();
            dates[1] = _nowMonth.ToString();
            dates[2] = _nowDay.ToString();
        }
        if(dates.Length == 3) {
            int yearIndex = _yearList.IndexOf(dates[0]);
            if(yearIndex >= 0) {
                // For index i the content y is (i - 1) * 175, the same formula
                // ScrollRectCenterProxy uses after a drag. Month "3" is index 2, which gives 175.
                // A value that is not in its list leaves that column's index and target unchanged.
                float yearPos = (yearIndex - 1) * _offset;
                _scrollYear.TargetPosition = yearPos;
                _scrollYear.IndexCenter = yearIndex;
            }
            int monthIndex = _monthList.IndexOf(dates[1]);
            if(monthIndex >= 0) {
                float monthPos = (monthIndex - 1) * _offset;
                _scrollMonth.TargetPosition = monthPos;
                _scrollMonth.IndexCenter = monthIndex;
            }
            int dayIndex = _dayList.IndexOf(dates[2]);
            if(dayIndex >= 0) {
                float dayPos = (dayIndex - 1) * _offset;
                _scrollDay.TargetPosition = dayPos;
                _scrollDay.IndexCenter = dayIndex;
            }
        }
    }

    //取消
    private void OnCancelClick() {
        Close();
    }

    //确定
    private void OnOkClick() {
        if(_dateResult != null) {
            // These strings come from the latest Refresh, so they match the items that were
            // centred when the last drag ended.
            _dateResult(_year, _month, _day);
        }
        Close();
    }

    //刷新
    private void Refresh() {
        //获取选择框返回的年月日
        _year = _yearList[_scrollYear.IndexCenter];
        _month = _monthList[_scrollMonth.IndexCenter];
        int month = int.Parse(_month);
        // The day count follows the month: odd months up to 7 and even months from 8 get 31 days,
        // and 4, 6, 9 and 11 get 30. February gets 29 when the year divides by 400, or by 4 but
        // not by 100 (2000 gets 29, 1900 gets 28), and 28 otherwise.
        int year = int.Parse(_year);
        //设置日的list
        if((month < 8 && month % 2 != 0) || (month > 7 && month % 2 == 0)) {
            _dayList = SetList(1, 31, _dayList);
        } else if((month > 2 && month < 8 && month % 2 == 0) || (month > 8 && month % 2 != 0)) {
            _dayList = SetList(1, 30, _dayList);
        } else if(year % 400 == 0 || year % 4 == 0 && year % 100 != 0) {
            _dayList = SetList(1, 29, _dayList);
        } else {
            _dayList = SetList(1, 28, _dayList);
        }
        //不能选未来的日期
        if(year == _nowYear) {
            // In the current year the months stop at the current month. When the centred month
            // index reaches that month, the days also stop at today.
            _monthList = SetList(1, _nowMonth, _monthList);
            if(month >= _nowMonth) {
                _dayList = SetList(1, _nowDay, _dayList);
            }
        } else {
            _monthList = SetList(1, 12, _monthList);
        }
        //一定要在销毁item前调整scroll.index,不然destroy了索引方位越界
        if(_scrollDay.IndexCenter >= _dayList.Count) {
            // The target and the index move back together. With day "31" at index 30 and a 30-day
            // list, the target drops by (30 - 29) * 175 = 175 and the index becomes 29, which is
            // day "30".
            _scrollDay.TargetPosition -= (_scrollDay.IndexCenter - (_dayList.Count - 1)) * _offset;
            _day = _dayList[_dayList.Count - 1];
            _scrollDay.IndexCenter = _dayList.Count - 1;
        }
        if(_scrollMonth.IndexCenter >= _monthList.Count) {
            _scrollMonth.TargetPosition -= (_scrollMonth.IndexCenter - (_monthList.Count - 1)) * _offset;
            _day = _monthList[_monthList.Count - 1];
            _scrollMonth.IndexCenter = _monthList.Count - 1;
        }
        // These reads come after clamping, so both indexes fall inside the new lists.
        _day = _dayList[_scrollDay.IndexCenter];
        _month = _monthList[_scrollMonth.IndexCenter];
        // Only the month and day columns are rebuilt here. The year items stay as Init created
        // them until Close.
        DestroyItem(_monthContent);
        CreateItem(_monthContent, _monthList, "月");
        DestroyItem(_dayContent);
        CreateItem(_dayContent, _dayList, "日");
    }

    //设置list
    private List<string> SetList(int startNum, int endNum, List<string> list) {
        // The list passed in is replaced rather than filled, so callers must store the return
        // value. For example, (1, 3) gives "1", "2", "3", and an end below the start gives an
        // empty list.
        list = new List<string>();
        for(int i = startNum; i <= endNum; i++) {
            list.Add(i.ToString());
        }
        return list;
    }

    //创建item
    private void CreateItem(RectTransform parent, List<string> datas, string suffix) {
        for(int i = 0; i < datas.Count; i++) {
            GameObject item = Instantiate(_textPatten, parent);
            item.name = datas[i];
            if(!string.IsNullOrEmpty(datas[i])) {
                item.GetComponent<Text>().text = datas[i] + suffix;
            }
        }
    }

    //销毁所有的item
    private void DestroyAllItem() {
        DestroyItem(_yearContent);
        DestroyItem(_monthContent);
        DestroyItem(_dayContent);
    }

    //销毁item
    private void DestroyItem(Transform trans) {
        // Destroy takes effect at the end of the frame, so childCount stays fixed and the loop
        // reaches every child.
        for(int i = 0; i < trans.childCount; i++) {
            Destroy(trans.GetChild(i).gameObject);
        }
    }

    //空白处的监听
    public void OnMaskClick() {
        Close();
    }
}
