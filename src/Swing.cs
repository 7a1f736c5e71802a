/*
 * Animates a character that swings to one side: Start records the resting position and Init
 * restores it with the foot shown and the tail hidden. PlayAnima starts a cut animation and, on
 * timers, hides the foot at 0.3 s, shows the tail at 0.4 s, and at 0.3 s mirrors the body and
 * slides it to the left or right point. Update pins the foot and tail to their anchor points every
 * frame, so they follow the body while it moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class Swing : MonoBehaviour
{
    [SerializeField]
    private FrameAnimationController animationController;

    [SerializeField]
    private Transform foot;
    [SerializeField]
    private Transform tail;
    [SerializeField]
    private Transform footPoint;
    [SerializeField]
    private Transform tailPoint;
    [SerializeField]
    private Transform leftPoint;
    [SerializeField]
    private Transform rightPoint;
    Vector3 pos;
    private void Start()
    {
        pos = transform.position;
        Init();
    }
    private void Update()
    {
        foot.position = footPoint.position;
        tail.position = tailPoint.position;
    }
    public void Init()
    {
        transform.position = pos;
        transform.localScale = new Vector3(1, 1, 1);
        foot.localScale = new Vector3(1, 1, 1);
        tail.localScale = new Vector3(1, 1, 1);
        if (!foot.gameObject.activeSelf)
        {
            foot.gameObject.SetActive(true);
        }
        if (tail.gameObject.activeSelf)
        {
            tail.gameObject.SetActive(false);
        }
    }

    public void PlayAnima(int selectIndex)
    {
        StartCoroutine(Turn(selectIndex));

        // Turn runs even without an animation controller; the foot and tail swap only runs with
        // one.
        if (animationController)
        {
            animationController.ChangeAnimation(ANIMATIONTYPE.QIE,PlayAnimaEnd);
            StartCoroutine(HideFoot());
            StartCoroutine(ShowTail());
        }
    }

    private void PlayAnimaEnd()
    {
        if (animationController)
        {
            animationController.ChangeAnimation(ANIMATIONTYPE.STOP);
        }
    }

    private IEnumerator Turn(int selectIndex)
    {
        yield return new WaitForSeconds(0.3f);
        // Index 0 picks the left point with unmirrored x scale 1; any other index picks the right
        // point with x scale -1.
        Transform tf = selectIndex == 0 ? leftPoint : rightPoint;
        float dir       = selectIndex == 0 ? 1 : -1;
        transform.localScale = new Vector3(dir, 1, 1);
        foot.localScale = new Vector3(dir, 1, 1);
        tail.localScale = new Vector3(dir, 1, 1);
        transform.DOMove(tf.position, 0.5f);
    }

    private IEnumerator HideFoot()
    {
        yield return new WaitForSeconds(0.3f);
        if (foot.gameObject.activeSelf)
        {
            foot.gameObject.SetActive(false);
        }
    }
    private IEnumerator ShowTail()
    {
        yield return new WaitForSeconds(0.4f);
        if (!tail.gameObject.activeSelf)
        {
            tail.gameObject.SetActive(true);
        }
    }
}
