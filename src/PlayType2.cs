/*
 * Extends PlayType1 so the tappable content appears in three groups, three completed taps each.
 * Init, which the base Show also calls, resets the counters, hides every group and shows Group1.
 * Each completed tap goes through the overridden ClickCallBack to CheckGroup, which counts down
 * the current group and moves to the next after three taps. Showing a group plays a
 * chapter-specific entrance for each child and keeps _letterLocked set until an entrance callback
 * clears it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class PlayType2 : PlayType1
{

    [SerializeField] private GameObject Group1;
    [SerializeField] private GameObject Group2;
    [SerializeField] private GameObject Group3;

    [SerializeField] private RectTransform Anchor;

    /// <summary>
    /// Taps needed per group; Init resets them to 3.
    /// </summary>
    private int Group1Count = 3, Group2Count = 3, Group3Count = 3;
    private int curGroup = 1;
    /// <summary>
    /// Cached start positions for child indexes 0 to 2, shared by all three groups; Vector2.zero
    /// marks a slot not yet recorded.
    /// </summary>
    private Vector2[] StartPos = new Vector2[] { Vector2.zero, Vector2.zero, Vector2.zero };

    public override void Awake()
    {
        base.Awake();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Runs from the base Show before the images are activated, so every Show starts again at
    /// Group1.
    /// </summary>
    public override void Init()
    {
        base.Init();
        Group1Count = 3;
        Group2Count = 3;
        Group3Count = 3;
        curGroup = 1;
        Group1.SetActive(false);
        Group2.SetActive(false);
        Group3.SetActive(false);
        ShowGroupObj();
    }

    public override void Show()
    {
        base.Show();
    }

    /// <summary>
    /// The base hides the object and decrements SpNum before the group counter moves.
    /// </summary>
    public override void ClickCallBack(GameObject go)
    {
        base.ClickCallBack(go);
        CheckGroup();
    }

    private void CheckGroup()
    {
        if (curGroup == 1)
        {
            Group1Count--;
            if (Group1Count <= 0)
            {
                curGroup = 2;
                ShowGroupObj();
            }
        }
        else if (curGroup == 2)
        {
            Group2Count--;
            if (Group2Count <= 0)
            {
                curGroup = 3;
                ShowGroupObj();
            }
        }
        else if (curGroup == 3)
        {
            Group3Count--;
            // Group3 is the last: when its count runs out curGroup stays 3, and as Group3 is
            // already active ShowGroupObj changes nothing.
            if (Group3Count <= 0)
            {
                curGroup = 3;
                ShowGroupObj();
            }
        }
    }

    /// <summary>
    /// Only a group that goes from hidden to shown gets its entrance played; already active groups
    /// are left as they are.
    /// </summary>
    private void ShowGroupObj()
    {
        if (curGroup == 1)
        {
            if (!Group1.activeSelf)
            {
                Group1.SetActive(true);
                // Group1's FireworkAnim, if present, is reinitialized before its entrance.
                var anim = Group1.GetComponent<FireworkAnim>();
                if (anim)
                {
                    anim.Init();
                }

                PlayAnima(Group1);
            }
            if (Group2.activeSelf)
            {
                Group2.SetActive(false);
            }
            if (Group3.activeSelf)
            {
                Group3.SetActive(false);
            }
        }
        else if (curGroup == 2)
        {
            if (Group1.activeSelf)
            {
                Group1.SetActive(false);
            }
            if (!Group2.activeSelf)
            {
                Group2.SetActive(true);
                PlayAnima(Group2);
            }
            if (Group3.activeSelf)
            {
                Group3.SetActive(false);
            }
        }
        else if (curGroup == 3)
        {
            if (Group1.activeSelf)
            {
                Group1.SetActive(false);
            }
            if (Group2.activeSelf)
            {
                Group2.SetActive(false);
            }
            if (!Group3.activeSelf)
            {
                Group3.SetActive(true);
                PlayAnima(Group3);
            }
        }
    }

    /// <summary>
    /// An overload distinct from the base parameterless PlayAnima, which drives the frame animation
    /// player instead.
    /// </summary>
    private void PlayAnima(GameObject group)
    {
        // Blocks ClickSpr; each child's entrance callback clears the flag, so the first child to
        // finish releases taps.
        _letterLocked = true;
        for (int i = 0; i < group.transform.childCount; i++)
        {
            var go = group.transform.GetChild(i);
            go.gameObject.SetActive(true);
            // The first time an index is seen its current position is recorded; later calls put
            // the child back there before animating, so replays start from the same layout.
            // Storing as Vector2 drops z.
            if (StartPos[i] == new Vector2(0, 0))
            {
                StartPos[i] = go.position;
            }
            else
            {
                go.position = StartPos[i];
            }

            switch (GameManager.Instance.CurChapter)
            {
                case ECHAPTER.Chapter1:
                    Chapter1Anima(go, StartPos[i]);
                    break;
                case ECHAPTER.Chapter2:
                    Chapter2Anima(go, StartPos[i]);
                    break;
                case ECHAPTER.Chapter3:
                    Chapter3Anima();
                    break;
                case ECHAPTER.Chapter4:
                    Chapter4Anima(go);
                    break;
                default:
                    break;
            }
        }
    }

    private void Chapter1Anima(Transform tf, Vector3 endPos)
    {
        // Starts the child above centre: with Screen.height 1080 and a height of 200, toY = 540 +
        // 100 = 640, then it bounces to its cached position over 1 second. Screen.height / 2 is
        // integer division.
        float toY = (Screen.height / 2) + (tf.GetComponent<RectTransform>().sizeDelta.y / 2);
        tf.position = new Vector3(tf.position.x, toY, tf.position.z);
        // DOKill(false) stops any running tween on this transform without completing it, so a
        // replay does not compete with an earlier move.
        tf.DOKill(false);
        tf.DOMove(endPos, 1).SetEase(Ease.OutBounce).OnComplete(() =>
        {
            Chapter1AnimaEnd(tf);
        });
    }

    private void Chapter1AnimaEnd(Transform tf)
    {
        _letterLocked = false;
    }

    private void Chapter2Anima(Transform tf, Vector3 endPos)
    {
        // Starts the child left of centre: with Screen.width 1920 and a width of 300, toX = -960 -
        // 150 = -1110, then it moves to its cached position over 1 second.
        float toX = (-Screen.width / 2) - (tf.GetComponent<RectTransform>().sizeDelta.x / 2);
        tf.position = new Vector3(toX, tf.position.y, tf.position.z);
        tf.DOKill(false);
        tf.DOMove(endPos, 1).SetEase(Ease.Flash).OnComplete(() =>
        {
            Chapter2AnimaEnd(tf);
        });
    }

    private void Chapter2AnimaEnd(Transform tf)
    {
        _letterLocked = false;
    }

    private void Chapter3Anima()
    {
        // Broadcast once per child; the receiver's callback releases the tap lock.
        BroadcastManager.Broadcast<Callback>(BroadcastType.CarpetSlide, Chapter3AnimaEnd);
    }

    private void Chapter3AnimaEnd()
    {
        _letterLocked = false;
    }

    private void Chapter4Anima(Transform tf)
    {
        float toY = (-Screen.height / 2) - (tf.GetComponent<RectTransform>().sizeDelta.y / 2);
        // Rises from 500 units below Anchor to Anchor's y over 1 second, keeping its own x and z.
        tf.position = new Vector3(tf.position.x, Anchor.position.y - 500, tf.position.z);
        Vector3 endPos = new Vector3(tf.position.x, Anchor.position.y, tf.position.z);
        tf.DOKill(false);
        tf.DOMove(endPos, 1).SetEase(Ease.Flash).OnComplete(() =>
        {
            Chapter4AnimaEnd(tf);
        });
    }

    private void Chapter4AnimaEnd(Transform tf)
    {
        // Searches this child and its ancestors for FireworkAnim, clears its _handleAble flag,
        // then reveals the RawImage on the child's first child, which must exist.
        var anim = tf.GetComponentInParent<FireworkAnim>();
        if (anim)
        {
            anim._handleAble = false;
        }
        _letterLocked = false;
        tf.GetChild(0).GetComponent<RawImage>().enabled = true;
    }


}
