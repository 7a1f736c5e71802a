/*
 * Starts the looping map animation for one of four chapters, but only once every letter in that
 * chapter's range is unlocked according to ProxyPlayer. Chapters 1, 3 and 4 start by enabling a
 * FramePlayer. Chapter 2 spins a transform with DOTween while spinning each of its children the
 * opposite way.
 */
using UnityEngine;
using DG.Tweening;

public class UIChapterAnim : MonoBehaviour
{
    [SerializeField]
    private Transform _transChapter2;
    [SerializeField]
    private float _chapter2AnimTime;
    [SerializeField]
    private FramePlayer _chapter1Anim;
    [SerializeField]
    private FramePlayer _chapter3Anim;
    [SerializeField]
    private FramePlayer _chapter4Anim;

    /// <summary>
    /// 播放地图动画
    /// </summary>
    /// <param name="ChapterIndex"></param>
    public void PlayAnim(int ChapterIndex)
    {
        // Any index other than 0 to 3 matches no case and starts no animation.
        switch (ChapterIndex)
        {
            case 0:
                // Each case checks a range of letter indices, both ends included: 0 to 7 checks
                // letters 0 through 7.
                if(IsUnLock(0, 7))
                    _chapter1Anim.enabled = true;
                break;
            case 1:
                if(IsUnLock(8, 14))
                    PlayChapter2Anim();
                break;
            case 2:
                if(IsUnLock(15, 21))
                    _chapter3Anim.enabled = true;
                break;
            case 3:
                if(IsUnLock(22, 25))
                    _chapter4Anim.enabled = true;
                break;
        }
    }

    /// <summary>
    /// 播放章节2动画
    /// </summary>
    private void PlayChapter2Anim()
    {
        // -360 with FastBeyond360 makes a full turn instead of being treated as no change;
        // SetLoops(-1) repeats it forever at a constant speed because of Ease.Linear.
        _transChapter2.DOLocalRotate(new Vector3(0,0,-360), _chapter2AnimTime,RotateMode.FastBeyond360)
            .SetEase(Ease.Linear).SetLoops(-1);
        RotateChild();
    }

    /// <summary>
    /// 章节2子物体旋转
    /// </summary>
    private void RotateChild()
    {
        // Each child turns +360 over the same linear time as the parent's -360, so the two
        // rotations cancel and the children keep their on-screen orientation while orbiting.
        for (int i = 0; i < _transChapter2.childCount; i++)
        {
            _transChapter2.GetChild(i).DOLocalRotate(new Vector3(0, 0, 360), _chapter2AnimTime, RotateMode.FastBeyond360)
            .SetEase(Ease.Linear).SetLoops(-1);
        }
    }

    /// <summary>
    /// 是否解锁
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    private bool IsUnLock(int start,int end)
    {
        // Returns false at the first locked letter; if start is greater than end the loop never
        // runs and the result is true.
        for(int i = start;i <= end; i++)
        {
            bool isUnLock = ProxyPlayer.Instance.IsUnLockLetter((ELETTER)i);
            if (!isUnLock)
            {
                return false;
            }
        }
        return true;
    }
}
