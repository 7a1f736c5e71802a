/*
 * Drives a tap-to-reveal activity built from the capitalSprite, lowerSprite and iconSprite
 * RawImages, each sitting under a parent Button. Show fills every image with a texture from
 * GameManager, counts them in SpNum and shakes them all. A tap plays that array's clip, shakes the
 * image and then hides an object through ClickCallBack; when SpNum reaches zero, ActivityFinish is
 * broadcast. A separate frame animation player, started by its own Button, plays SHIJIAN along the
 * movePos path and then settles or plays back reversed according to AnimType. _letterLocked
 * serializes image taps and _animLocked serializes player runs.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class PlayType1 : MonoBehaviour
{
    // 大小写图片
    [SerializeField]
    private RawImage[] capitalSprite;
    [SerializeField]
    private RawImage[] lowerSprite;
    [SerializeField]
    private RawImage[] iconSprite;

    //帧动画处理
    private bool _animLocked;
    // UI处理
    protected bool _letterLocked;
    // 移动路径
    [SerializeField]
    private List<Transform> movePos;

    // 动画方式
    [SerializeField]
    private AnimType type = AnimType.Normal;
    /// <summary>
    /// Keeps the inspector value of type, because PlayYoyo overwrites type with Normal and
    /// PlayAnima copies this value back before every run.
    /// </summary>
    private AnimType _curAnimType;
    public FrameAnimationController animationController;
    // 显示中的图片数量
    private int SpNum;

    /// <summary>
    /// Sent with the ShowGleam broadcast on every Init.
    /// </summary>
    public int BgIndex = -1;

    public virtual void Awake()
    {
        _curAnimType = type;
        for (int i = 0; i < capitalSprite.Length; i++)
        {
            // Copied per iteration so each lambda captures its own element rather than the shared
            // loop variable.
            int index = i;
            capitalSprite[index].transform.parent.GetComponent<Button>().onClick.AddListener(() =>
            {
                ClickSpr(capitalSprite[index], GameManager.Instance.LetterAudioClip2);
            });
        }
        for (int i = 0; i < lowerSprite.Length; i++)
        {
            int index = i;
            lowerSprite[index].transform.parent.GetComponent<Button>().onClick.AddListener(() =>
            {
                ClickSpr(lowerSprite[index], GameManager.Instance.LetterAudioClip1);
            });
        }
        for (int i = 0; i < iconSprite.Length; i++)
        {
            int index = i;
            iconSprite[index].transform.parent.GetComponent<Button>().onClick.AddListener(() =>
            {
                ClickSpr(iconSprite[index], GameManager.Instance.WordAudioClip2);
            });
        }
        // The player's Button is wired only when a controller is assigned, and OnDestroy repeats
        // the same check before unhooking it.
        if (animationController)
        {
            animationController.player.GetComponent<Button>().onClick.AddListener(PlayAnima);
        }
    }

    /// <summary>
    /// Removes every listener on the image Buttons, including ones added elsewhere, but only
    /// PlayAnima from the player Button.
    /// </summary>
    public virtual void OnDestroy()
    {
        for (int i = 0; i < capitalSprite.Length; i++)
        {
            capitalSprite[i].transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
        }
        for (int i = 0; i < lowerSprite.Length; i++)
        {
            lowerSprite[i].transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
        }
        for (int i = 0; i < iconSprite.Length; i++)
        {
            iconSprite[i].transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
        }
        if (animationController)
        {
            animationController.player.GetComponent<Button>().onClick.RemoveListener(PlayAnima);
        }
    }
    /// <summary>
    /// Reached through Show; zeroing SpNum here lets Show count the images again from scratch.
    /// </summary>
    public virtual void Init()
    {
        //播放光效
        BroadcastManager.Broadcast<int>(BroadcastType.ShowGleam, BgIndex);
        //初始化完成
        SpNum = 0;

    }
    /// <summary>
    /// Every array element is dereferenced without a null check, so all slots must be assigned.
    /// </summary>
    public virtual void Show()
    {
        Init();

        for (int i = 0; i < capitalSprite.Length; i++)
        {
            // One count per element: with 2 capital, 2 lower and 1 icon image SpNum ends at 5, and
            // five completed taps are needed for ActivityFinish.
            SpNum++;
            // In Chapter1 Type2 the grandparent is reactivated as well, because ClickSpr hides the
            // grandparent in that mode.
            if (GameManager.Instance.CurChapter == ECHAPTER.Chapter1 && GameStepControl.Instance.EshowType == ESHOWTYPE.Type2)
            {
                capitalSprite[i].transform.parent.parent.gameObject.SetActive(true);
            }
            if (!capitalSprite[i].transform.parent.gameObject.activeSelf)
            {
                capitalSprite[i].transform.parent.gameObject.SetActive(true);
            }
            // Re-enabled because ClickSpr disables the Button when it is tapped.
            capitalSprite[i].transform.parent.GetComponent<Button>().interactable = true;
            if (!capitalSprite[i].gameObject.activeSelf)
            {
                capitalSprite[i].gameObject.SetActive(true);
            }
            capitalSprite[i].texture = GameManager.Instance.CapitalSprite;
            capitalSprite[i].SetNativeSize();
        }
        for (int i = 0; i < lowerSprite.Length; i++)
        {
            SpNum++;
            if (GameManager.Instance.CurChapter == ECHAPTER.Chapter1 && GameStepControl.Instance.EshowType == ESHOWTYPE.Type2)
            {
                lowerSprite[i].transform.parent.parent.gameObject.SetActive(true);
            }
            if (!lowerSprite[i].transform.parent.gameObject.activeSelf)
            {
                lowerSprite[i].transform.parent.gameObject.SetActive(true);
            }
            lowerSprite[i].transform.parent.GetComponent<Button>().interactable = true;
            if (!lowerSprite[i].gameObject.activeSelf)
            {
                lowerSprite[i].gameObject.SetActive(true);
            }
            lowerSprite[i].texture = GameManager.Instance.LowerSprite;
            lowerSprite[i].SetNativeSize();
        }
        for (int i = 0; i < iconSprite.Length; i++)
        {
            SpNum++;
            if (GameManager.Instance.CurChapter == ECHAPTER.Chapter1 && GameStepControl.Instance.EshowType == ESHOWTYPE.Type2)
            {
                iconSprite[i].transform.parent.parent.gameObject.SetActive(true);
            }
            if (!iconSprite[i].transform.parent.gameObject.activeSelf)
            {
                iconSprite[i].transform.parent.gameObject.SetActive(true);
            }
            iconSprite[i].transform.parent.GetComponent<Button>().interactable = true;
            if (!iconSprite[i].gameObject.activeSelf)
            {
                iconSprite[i].gameObject.SetActive(true);
            }
            iconSprite[i].texture = GameManager.Instance.IconSprite;
            iconSprite[i].SetNativeSize();
        }
        LetterShake();

    }

    /// <summary>
    /// Only one tap is handled at a time. _letterLocked stays true until ClickCallBack clears
    /// it after the shake.
    /// </summary>
    private void ClickSpr(RawImage btn, AudioClip clip)
    {
        if (_letterLocked)
        {
            return;
        }
        _letterLocked = true;
        AudioManager.Instance.PlaySound(clip);
        //通知元素锁死所有特效
        BroadcastManager.Broadcast(BroadcastType.LockEffect);
        // In Chapter4 Type2 no shake runs and the Button stays interactable; the UpgradeWordFinish
        // receiver is handed ClickCallBack and must call it with the object to hide, which is also
        // what releases _letterLocked.
        if (GameManager.Instance.CurChapter == ECHAPTER.Chapter4 && GameStepControl.Instance.EshowType == ESHOWTYPE.Type2)
        {
            BroadcastManager.Broadcast<Callback<GameObject>>(BroadcastType.UpgradeWordFinish, ClickCallBack);
            return;
        }

        GameObject hideObj = null;
        // Type1 hides only the image, Chapter1 Type2 hides the grandparent, and every other case
        // hides the Button's own object.
        if (GameStepControl.Instance.EshowType == ESHOWTYPE.Type1)
        {
            hideObj = btn.gameObject;
        }
        else if (GameManager.Instance.CurChapter == ECHAPTER.Chapter1 && GameStepControl.Instance.EshowType == ESHOWTYPE.Type2)
        {
            hideObj = btn.transform.parent.parent.gameObject;
        }
        else
        {
            hideObj = btn.transform.parent.gameObject;
        }
        btn.transform.parent.GetComponent<Button>().interactable = false;
        // Same shake as LetterShake: 1 second, up to 20 degrees about z, 10 vibrations, 90
        // randomness, fading out; the hide happens only when it completes.
        btn.transform.DOShakeRotation(1f, new Vector3(0, 0, 20), 10, 90, true).OnComplete(() =>
        {
            ClickCallBack(hideObj);
            return;
        });
    }

    /// <summary>
    /// PlayType2 overrides this, calling it first and then advancing its groups.
    /// </summary>
    public virtual void ClickCallBack(GameObject go)
    {
        go.SetActive(false);
        _letterLocked = false;
        SpNum--;
        // Uses <= rather than ==, so any further call after the count runs out broadcasts
        // ActivityFinish again.
        if (SpNum <= 0)
        {
            //当显示晃动的物品全部隐藏时
            BroadcastManager.Broadcast(BroadcastType.ActivityFinish);
        }

    }

    public void LetterShake()
    {
        for (int i = 0; i < capitalSprite.Length; i++)
        {
            // Null elements are skipped here.
            if (capitalSprite[i])
            {
                capitalSprite[i].transform.DOShakeRotation(1f, new Vector3(0, 0, 20), 10, 90, true);
            }
        }
        for (int i = 0; i < lowerSprite.Length; i++)
        {
            if (lowerSprite[i])
            {
                lowerSprite[i].transform.DOShakeRotation(1f, new Vector3(0, 0, 20), 10, 90, true);
            }
        }
        for (int i = 0; i < iconSprite.Length; i++)
        {
            if (iconSprite[i])
            {
                iconSprite[i].transform.DOShakeRotation(1f, new Vector3(0, 0, 20), 10, 90, true);
            }
        }
    }

    public void PlayAnima()
    {
        // Ignores taps while a run is in progress; PlayAnimaEnd clears the flag.
        if (_animLocked)
        {
            return;
        }
        _animLocked = true;
        // Restores the configured type, since PlayYoyo sets type to Normal after starting its
        // reversed run.
        type = _curAnimType;

        if (animationController)
        {
            animationController.ChangeAnimation(ANIMATIONTYPE.SHIJIAN, PlayAnimaEnd);

            if (GameManager.Instance.CurChapter == ECHAPTER.Chapter4 && GameStepControl.Instance.EshowType == ESHOWTYPE.Type1)
            {
                // In Chapter4 Type1, listeners receive the clip length.
                BroadcastManager.Broadcast<float>(BroadcastType.MidAnimaPlay, animationController.player.animLength);
            }

        }
        // The positions are copied into an array at this point, so a reversed movePos set by
        // PlayYoyo is captured before PlayYoyo restores the order; the tween lasts animLength.
        if (movePos.Count > 0)
        {
            Vector3[] path = new Vector3[movePos.Count];
            for (int i = 0; i < movePos.Count; i++)
            {
                path[i] = movePos[i].position;
            }
            if (animationController)
            {
                animationController.player.transform.DOPath(path, animationController.player.animLength);
            }
        }
    }

    /// <summary>
    /// Passed to ChangeAnimation by PlayAnima.
    /// </summary>
    public void PlayAnimaEnd()
    {
        _animLocked = false;
        // In Chapter2 Type2 the lock is held again until the UpgradeCarFinish receiver runs its
        // callback.
        if (GameManager.Instance.CurChapter == ECHAPTER.Chapter2 && GameStepControl.Instance.EshowType == ESHOWTYPE.Type2)
        {
            _animLocked = true;
            BroadcastManager.Broadcast<Callback>(BroadcastType.UpgradeCarFinish, () =>
            {
                _animLocked = false;
            });
        }
        // Yoyo: the first run ends here, PlayYoyo starts a reversed run with type forced to
        // Normal, so the second end lands in Normal and shows FENGJINGTU. Reverse does the same
        // after turning the player 180 degrees on Y, which Normal later resets to zero.
        switch (type)
        {
            case AnimType.Normal:
                {
                    animationController.player.transform.localEulerAngles = Vector3.zero;
                    animationController.ChangeAnimation(ANIMATIONTYPE.FENGJINGTU);
                }
                break;
            case AnimType.Yoyo:
                {
                    PlayYoyo();
                }
                break;
            case AnimType.Reverse:
                {
                    animationController.player.transform.localEulerAngles = new Vector3(0, 180, 0);
                    PlayYoyo();
                }
                break;
        }
    }

    /// <summary>
    /// Reverses the frames and path, starts a run, then restores both lists. PlayAnima returns
    /// early if _animLocked is still set. Setting type after PlayAnima matters: PlayAnima copies
    /// _curAnimType into type, and this line overrides it so the reversed run ends in the Normal
    /// case.
    /// </summary>
    private void PlayYoyo()
    {
        animationController.player.imageSequences.Reverse();
        movePos.Reverse();
        PlayAnima();
        type = AnimType.Normal;
        movePos.Reverse();
        animationController.player.imageSequences.Reverse();
    }

}
