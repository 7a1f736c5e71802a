/*
 * Turns drags on the attached ScrollRect into pull-to-refresh and pull-to-load events. OnDrag
 * reads verticalNormalizedPosition, updates the top or bottom tip text and arms one of the two
 * callbacks given to Init. OnEndDrag then fires the armed callback once and disarms it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
/// <summary>
/// 滑动事件：响应刷新和加载
/// </summary>
public class UIDiscoveryScrollEvent : MonoBehaviour, IDragHandler, IEndDragHandler
{
    private ScrollRect scrollRect;

    [SerializeField]
    private Text topTip;
    [SerializeField]
    private Text bottomTip;

    private Callback _refreshEvent;
    private Callback _addNewEvent;

    private bool _addToTheEnd;

    private DragEventType _eventType;

    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        // Without a ScrollRect the component removes itself, because every drag handler reads
        // scrollRect.
        if (scrollRect == null)
        {
            Destroy(this);
            return;
        }
    }

    public void Init(Callback refEvent, Callback addEvent)
    {
        _refreshEvent = refEvent;
        _addNewEvent = addEvent;
    }

    public void AddToTheEnd(bool value)
    {
        _addToTheEnd = value;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Above 1 means pulled past the top and below 0 past the bottom; only going more than 0.1
        // beyond an end arms an event, e.g. 1.15 arms refresh while -0.05 just shows the hint.
        if (scrollRect.verticalNormalizedPosition > 0)
        {
            if (scrollRect.verticalNormalizedPosition > 1.1)
            {
                topTip.text = "释放刷新";
                if (_refreshEvent != null)
                    _eventType = DragEventType.REFEVENT;
            }
            else
            {
                topTip.text = "下拉刷新";
                _eventType = DragEventType.NULL;
            }
            return;
        }

        // Once told the list has ended, bottom pulls only show the end text and never arm loading.
        if (_addToTheEnd)
        {
            bottomTip.text = "我是有底线的";
            return;
        }

        if (scrollRect.verticalNormalizedPosition < -0.1)
        {
            bottomTip.text = "释放加载更多";
            if (_addNewEvent != null)
                _eventType = DragEventType.ADDEVENT;
        }
        else
        {
            bottomTip.text = "加载更多";
            _eventType = DragEventType.NULL;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (_eventType == DragEventType.REFEVENT)
        {
            if (_refreshEvent != null)
                _refreshEvent.Invoke();
        }
        else if (_eventType == DragEventType.ADDEVENT)
        {
            if (_addNewEvent != null)
                _addNewEvent.Invoke();
        }
        _eventType = DragEventType.NULL;
    }

    public enum DragEventType
    {
        NULL = 0,
        REFEVENT,
        ADDEVENT,
    }
}
