/*
 * Snaps a vertical scroll column to the child nearest a centre marker. OnDrag sets the dragging
 * flag, which pauses ScrollRectCenter's easing. OnEndDrag stores the nearest child's index and
 * target y, broadcasts so that DatePanel refreshes, and then clears the flag so easing resumes
 * toward that target.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityFramework;
// 监听ScrollRect的拖拽事件，实现自动对齐到中心
[RequireComponent(typeof(ScrollRectCenter))]
public class ScrollRectCenterProxy : MonoBehaviour, IEndDragHandler, IDragHandler {

    [SerializeField]
    private RectTransform _centerTransform;
    private int _indexCenter;
    private bool _isDrag;
    private float _targetPosition;

    private ScrollRect _scrollRect;
    private LayoutGroup _layoutGroup;

    public int IndexCenter {
        get {
            return _indexCenter;
        }
        set {
            _indexCenter = value;
        }
    }

    public bool IsDrag {
        get {
            return _isDrag;
        }
    }

    public float TargetPosition {
        get {
            return _targetPosition;
        }
        set {
            _targetPosition = value;
        }
    }

    private void Start() {
        _scrollRect = GetComponent<ScrollRect>();
        _layoutGroup = _scrollRect.content.GetComponent<LayoutGroup>();
    }

    public void OnEndDrag(PointerEventData eventData) {
        // The index must be stored before the broadcast, because DatePanel.Refresh reads
        // IndexCenter while handling it.
        OnUpdateContentPosition();
        BroadcastManager.Broadcast((ushort)ENUM_BROADCT_TYPE.Broadcast_DatePanel);
        _isDrag = false;
    }

    public void OnDrag(PointerEventData eventData) {
        _isDrag = true;
    }

    private void OnUpdateContentPosition() {
        _indexCenter = GetIndex();
        // Index 1 gives 0, index 3 gives 350, and index 0 gives -175.
        _targetPosition = DatePanel._offset * (_indexCenter - 1);
    }

    private int GetIndex() {
        int index = 0;
        // Only world y is compared, and ties keep the earlier child.
        float distance = Mathf.Abs(_centerTransform.transform.position.y - _scrollRect.content.GetChild(0).transform.position.y);
        for(int i = 0; i < _scrollRect.content.childCount; i++) {
            var temp = Mathf.Abs(_centerTransform.transform.position.y - _scrollRect.content.GetChild(i).transform.position.y);
            if(temp < distance) {
                index = i;
                distance = temp;
            }
        }
        return index;
    }
}
