/*
 * Replaces ScrollRect's late update so that, when no drag is in progress, the content eases
 * vertically toward the TargetPosition of the paired proxy.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRectCenterProxy))]
public class ScrollRectCenter : ScrollRect {

    private Vector3 currentVelocity = Vector3.zero;
    public ScrollRectCenterProxy scrollRectCenterProxy {
        get {
            return GetComponent<ScrollRectCenterProxy>();
        }
    }

    protected override void LateUpdate() {
        if(!content) {
            return;
        }
        if(!scrollRectCenterProxy.IsDrag) { 
            Vector3 targetPos = new Vector3(content.localPosition.x, scrollRectCenterProxy.TargetPosition, content.localPosition.z);
            // currentVelocity persists between frames as SmoothDamp needs, and 0.1 is the
            // smoothing time in seconds.
            content.localPosition = Vector3.SmoothDamp(content.localPosition, targetPos, ref currentVelocity, 0.1f);
        }
    }
}
