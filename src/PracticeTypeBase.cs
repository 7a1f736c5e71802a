/*
 * Runs one two-choice letter quiz panel: two buttons, one showing the current letter's capital and
 * the other a distractor letter. SetAnswer picks which button holds the correct letter and loads a
 * distractor asynchronously, and LoadLetterDone fills both images and shows the buttons. Clicks
 * are ignored until a StepSetSelectAble broadcast enables them. A click is reported through
 * StepClick and StepPlaySelect, and the result then comes back through SelectResult to play the
 * right or wrong animation. The isTransChapter flag, set by StartTransChapter and cleared by Init,
 * drops pending letter loads once a chapter change begins.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 游戏类型父类
/// </summary>
public class PracticeTypeBase : MonoBehaviour
{
    /// <summary>
    /// The button indices used throughout are 0 for Letter1 and 1 for Letter2, both for
    /// CurAnswerIndex and for curSelectBtnIndex.
    /// </summary>
    [SerializeField]
    protected Button Letter1;

    [SerializeField]
    protected Button Letter2;

    /// <summary>
    /// Found by child name in Awake; the starting local position is kept so MoveSelectLetter can
    /// slide the group back to exactly where it began.
    /// </summary>
    protected Transform Left;
    protected Vector3 LeftPos;

    protected Transform Right;
    protected Vector3 RightPos;

    /// <summary>
    /// Sent through SetStepPPTBg on every Init so the background matches this panel.
    /// </summary>
    public int BgIndex = -1;

    private RawImage capitalImages1;
    private RawImage capitalImages2;

    public bool isSelectionFlyToPoint = false;

    protected int CurProblemIndex;
    /// <summary>
    /// Index of the button (0 or 1) that shows the correct capital; set by SetAnswer and read by
    /// LoadLetterDone and LetterShake.
    /// </summary>
    protected int CurAnswerIndex;
    protected int curSelectBtnIndex;

    /// <summary>
    /// Gate for ClickSpr; changed only by StepSetSelectAble broadcasts and reset to false by Init.
    /// </summary>
    private bool isSelectAble = false;

    private bool isTransChapter = false;

    private void Awake()
    {
        // Requires children named "Left" and "Right"; if either is missing, reading localPosition
        // on the next line throws.
        Left = transform.Find("Left");
        LeftPos = Left.localPosition;

        Right = transform.Find("Right");
        RightPos = Right.localPosition;

        Letter1.onClick.AddListener(() => {
            ClickSpr(0);
        });
        capitalImages1 = Letter1.GetComponent<RawImage>();

        Letter2.onClick.AddListener(() => {
            ClickSpr(1);
        });
        capitalImages2 = Letter2.GetComponent<RawImage>();

        // Buttons stay hidden until LoadLetterDone has real textures to show.
        Letter1.gameObject.SetActive(false);
        Letter2.gameObject.SetActive(false);

        // Each subscription here has a matching removal in OnDestroy, so no broadcast reaches a
        // destroyed panel.
        BroadcastManager.AddListener<bool>(Protocal.StepSetSelectAble, SetSelectAble);
        BroadcastManager.AddListener(Protocal.StartTransChapter, SetTransChapter);
        BroadcastManager.AddListener(Protocal.SelectRightAnima, PlaySelectRightAnima);
    }

    private void OnDestroy()
    {
        capitalImages1 = null;
        capitalImages2 = null;
        Letter1.onClick.RemoveAllListeners();
        Letter2.onClick.RemoveAllListeners();
        BroadcastManager.RemoveListener<bool>(Protocal.StepSetSelectAble, SetSelectAble);
        BroadcastManager.RemoveListener(Protocal.StartTransChapter, SetTransChapter);
        BroadcastManager.RemoveListener(Protocal.SelectRightAnima, PlaySelectRightAnima);
    }

    private void SetTransChapter()
    {
        isTransChapter = true;
    }

    private void SetSelectAble(bool value)
    {
        isSelectAble = value;
    }

    /// <summary>
    /// Resets per-round state: buttons hidden and clickable, clicks blocked until the next
    /// StepSetSelectAble, and any earlier chapter-transition flag cleared so letter loads work
    /// again.
    /// </summary>
    public virtual void Init()
    {
        BroadcastManager.Broadcast<int>(Protocal.SetStepPPTBg, BgIndex);

        Letter1.interactable = true;
        Letter2.interactable = true;

        Letter1.gameObject.SetActive(false);
        Letter2.gameObject.SetActive(false);

        isSelectAble = false;

        isTransChapter = false;
    }

    public virtual void Show()
    {
        Init();
    }

    /// <summary>
    /// Chooses a distractor letter: a random unlocked letter other than the current one, or
    /// GetLockLetterSprite when there are no unlocked letters or the current letter is the only
    /// one.
    /// </summary>
    private void GetRandomLetterSprite()
    {
        if (isTransChapter)
        {
            return;
        }

        if (ProxyPlayer.Instance.GetUnLockLetterDatas().Count > 0)
        {
            // Works on a new list so that removing the current letter does not change the player's
            // unlocked data; only the first matching entry is removed.
            List<LetterData> otherLetters = new List<LetterData>(ProxyPlayer.Instance.GetUnLockLetterDatas().ToArray());
            for (int i = 0; i < otherLetters.Count; i++)
            {
                if (otherLetters[i].Letter == GameManager.Instance.CurLetter)
                {
                    otherLetters.RemoveAt(i);
                    break;
                }
            }

            if (otherLetters.Count == 0)
            {
                GetLockLetterSprite();
                return;
            }

            int rnd = UnityEngine.Random.Range(0, otherLetters.Count);

            LetterResourceCatch.Instance.GetLetterResource(otherLetters[rnd].Letter, LoadLetterDone);
        }
        else
        {
            GetLockLetterSprite();
        }
    }

    /// <summary>
    /// Uses the chapter's first not-yet-learned letter as the distractor. When that letter is the
    /// current one, the chapter's second letter (index 1) is used instead, so the chapter list must
    /// hold at least two letters.
    /// </summary>
    private void GetLockLetterSprite()
    {
        LetterData firstNoLearnLetter = ProxyPlayer.Instance.GetChapterFirstNoLearnLetter(GameManager.Instance.CurChapter);
        if (GameManager.Instance.CurLetter == firstNoLearnLetter.Letter)
        {
            List<LetterData> chapterLetters = ProxyPlayer.Instance.GetLetterChapterList(GameManager.Instance.CurChapter);

            LetterResourceCatch.Instance.GetLetterResource(chapterLetters[1].Letter, LoadLetterDone);
        }
        else
        {
            LetterResourceCatch.Instance.GetLetterResource(firstNoLearnLetter.Letter, LoadLetterDone);
        }
    }

    /// <summary>
    /// The callback for the async letter load. With CurAnswerIndex 0, Letter1 gets the current
    /// letter's capital and Letter2 the loaded one; with 1 the two are swapped.
    /// </summary>
    private void LoadLetterDone(LetterResource resource)
    {
        if (isTransChapter)
        {
            return;
        }

        if (CurAnswerIndex == 0)
        {
            capitalImages1.texture = GameManager.Instance.CapitalSprite;
            capitalImages2.texture = resource.CapitalSprite;
        }
        else
        {
            capitalImages1.texture = resource.CapitalSprite;
            capitalImages2.texture = GameManager.Instance.CapitalSprite;
        }

        Letter1.gameObject.SetActive(true);
        Letter2.gameObject.SetActive(true);
        // Clears any tilt left by the SelectRight shake, which does not restore the rotation
        // itself.
        Letter1.transform.localEulerAngles = new Vector3(0, 0, 0);
        Letter2.transform.localEulerAngles = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Disables both buttons right away so only one choice counts per attempt, then reports the
    /// chosen index for another component to judge.
    /// </summary>
    private void ClickSpr(int index)
    {
        if (!isSelectAble)
        {
            return;
        }

        Letter1.interactable = false;
        Letter2.interactable = false;

        curSelectBtnIndex = index;
        BroadcastManager.Broadcast<int>(Protocal.StepClick, curSelectBtnIndex);
        BroadcastManager.Broadcast(Protocal.StepPlaySelect);
    }

    /// <summary>
    /// Starts a round: stores which button is correct, starts the distractor load, and makes both
    /// buttons clickable again.
    /// </summary>
    public void SetAnswer(int index)
    {
        CurAnswerIndex = index;

        GetRandomLetterSprite();
        
        Letter1.interactable = true;
        Letter2.interactable = true;
    }



    /// <summary>
    /// Result 0 counts as correct; any other value is treated as wrong.
    /// </summary>
    public void SelectResult(int result)
    {
        if (result == 0)
        {
            SelectRight();
        }
        else
        {
            SelectWrong();
        }
    }

    private void SelectRight()
    {
        var tempLetter = curSelectBtnIndex == 0 ? Letter1 : Letter2;

        // Shakes up to 20 degrees around z for 1 second with vibrato 10.
        tempLetter.transform.DOShakeRotation(1f, new Vector3(0, 0, 20), 10);

        SelectionFlyToPoint();
    }

    private void SelectWrong()
    {
        var tempLetter = curSelectBtnIndex == 0 ? Letter1 : Letter2;

        // Shrinks and restores the chosen button through Util.TweenScaleBack, passing
        // ClickCallBack so the buttons become clickable again for another try.
        Util.TweenScaleBack(tempLetter.transform, new Vector3(0.25f, 0.25f, 0.25f), 0.3f, "SelectWrong", null, ClickCallBack);
    }

    /// <summary>
    /// Virtual so subclasses can add behaviour when a wrong pick is retried.
    /// </summary>
    public virtual void ClickCallBack()
    {
        Letter1.interactable = true;
        Letter2.interactable = true;
    }

    /// <summary>
    /// Hint animation: shakes the correct button and resets its rotation when the shake ends, while
    /// playing the current letter's audio.
    /// </summary>
    public void LetterShake()
    {
        if (CurAnswerIndex == 0)
        {
            Letter1.transform.DOShakeRotation(1f, new Vector3(0, 0, 20), 10).OnComplete(() => { Letter1.transform.localEulerAngles = Vector3.zero; });
        }
        else
        {
            Letter2.transform.DOShakeRotation(1f, new Vector3(0, 0, 20), 10).OnComplete(() => { Letter2.transform.localEulerAngles = Vector3.zero; });
        }

        AudioManager.Instance.PlaySound(GameManager.Instance.LetterAudioClip2, true, 1, null);
    }

    /// <summary>
    /// Problem 0 only stores the index; later problems also run the slide-out and slide-in
    /// transition.
    /// </summary>
    public virtual void SetProblemIndex(int index)
    {
        CurProblemIndex = index;

        if (CurProblemIndex != 0)
        {
            MoveSelectLetter();
        }
    }

    /// <summary>
    /// Each side slides 1850 left over 0.5s, jumps to 1850 right of its rest point, then slides
    /// back over 0.5s. For LeftPos.x = 0 the path is 0 to -1850, a jump to 1850, then back to 0.
    /// After Right lands, the letter audio plays and its completion broadcasts StepSetSelectAble
    /// true, which unlocks ClickSpr.
    /// </summary>
    private void MoveSelectLetter()
    {
        float offsetX = 1850f;
        Left.DOLocalMoveX(LeftPos.x - offsetX, 0.5f).OnComplete(() => {
            Left.localPosition = LeftPos + new Vector3(offsetX, 0, 0);
            Left.DOLocalMoveX(LeftPos.x, 0.5f);
        });

        Right.DOLocalMoveX(RightPos.x - offsetX, 0.5f).OnComplete(()=> {
            Right.localPosition = RightPos + new Vector3(offsetX, 0, 0);
            Right.DOLocalMoveX(RightPos.x, 0.5f).OnComplete(() => {
                AudioManager.Instance.PlaySound(GameManager.Instance.LetterAudioClip2, false, 1, (clip) => {
                    BroadcastManager.Broadcast<bool>(Protocal.StepSetSelectAble, true);
                });
            });
        });
    }

    /// <summary>
    /// Empty hooks for subclasses; PlaySelectRightAnima runs on the SelectRightAnima broadcast and
    /// SelectionFlyToPoint after a correct pick.
    /// </summary>
    public virtual void PlaySelectRightAnima()
    {

    }

    public virtual void SelectionFlyToPoint()
    {

    }
}
