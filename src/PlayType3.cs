/*
 * Runs a tap-to-advance letter stage. Show resets progress, slides the character in from a start
 * point left of its resting place and places every capital, lowercase and icon image at the right
 * anchor. Taps and long presses on GO fill fTimeCount; each time it passes its threshold
 * MoveLetter flies the next letterRectTransform entry above the button, MoveComplete plays a clip
 * picked by its name and shakes it, and ShakeFinish sends it to the left anchor and advances
 * spriteIndex. After the last entry the character moves off to the right and GameOver is
 * broadcast. _animLocked and letterMoving hold off input while these motions run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using DG.Tweening;
public class PlayType3 : MonoBehaviour
{
    [SerializeField]
    private Button GoBtn;

    [SerializeField]
    private GameObject _goEffect;
    [SerializeField] private RawImage[] capitalImages;
    [SerializeField] private RawImage[] lowerImages;
    [SerializeField] private RawImage[] iconImages;

    [SerializeField] private RectTransform[] letterRectTransform;

    [SerializeField] private RectTransform _letterPos;

    [SerializeField]
    private RectTransform AnchorRight;

    [SerializeField]
    private RectTransform AnchorLeft;

    private int spriteIndex = 0; // 当前按钮上的图片序号

    private bool isPress = false; // 是否长按

    private bool letterMoving = false; // 字母移动到按钮上面中

    /// <summary>
    /// Progress toward the next letter flight; taps and long presses add to it at different rates,
    /// and it returns to 0 each time a letter flies.
    /// </summary>
    private float fTimeCount = 0;

    public int BgIndex = -1;

    public FrameAnimationController animationController;

    private bool isPlaying;

    private bool _animLocked; // 播放动画时禁用

    private Vector3 _startPos; // 保存角色的初始位置

    /// <summary>
    /// Seconds the run animation keeps going after the latest tap; each tap resets it to 1 and
    /// Update counts it down.
    /// </summary>
    private float ClickCD = 1;

    private bool isClick;
    /// <summary>
    /// Awake records the character's position so Init can put it back on every Show, and starts the
    /// button pulse at once.
    /// </summary>
    void Awake()
    {
        BroadcastManager.Broadcast(BroadCastId.StepPlay_ChangeBg, BgIndex);
        _startPos = animationController.transform.position;
        GoBtn.onClick.AddListener(ClickGO);
        GoBtn.GetComponent<RepeatButton>().onPress.AddListener(LongPress);
        GoBtn.GetComponent<RepeatButton>().onRelease.AddListener(
           () => {
               if (isPress)
               {
                   PlayAnimaEnd();
               }
           });
        ChangeGoBtnSize();
    }
    private void OnDestroy()
    {
        DOTween.Kill(this);
        capitalImages = null;
        lowerImages = null;
        iconImages = null;
        GoBtn.onClick.RemoveListener(ClickGO);
        GoBtn.GetComponent<RepeatButton>().onPress.RemoveListener(LongPress);
        GoBtn.GetComponent<RepeatButton>().onRelease.RemoveAllListeners();
    }
    /// <summary>
    /// While a tap is pending, keeps the run animation going until ClickCD reaches 0, then returns
    /// the character to standby; a tap during the countdown restarts it from 1.
    /// </summary>
    private void Update()
    {
        if (isClick)
        {
            if (ClickCD > 0)
            {
                ClickCD -= Time.deltaTime;
                if (!isPlaying)
                {
                    PlayAnim(-1);
                }
            }
            else
            {
                isClick = false;
                PlayAnimaEnd();
            }
        }
    }
    void Init()
    {
        BroadcastManager.Broadcast(BroadCastId.StepPlay_ChangeBg, BgIndex);
        spriteIndex = 0;
        isPress = false;
        letterMoving = false;
        fTimeCount = 0;
        animationController.transform.position = _startPos;
        MoveToCenter();
    }
    void MoveToCenter()
    {
        _animLocked = true;
        PlayAnim(-1);
        // Screen.width / 2 is integer division; e.g. width 1920 and a 300-wide character give -960
        // - 150 = -1110.
        float startX = - Screen.width / 2 - animationController.GetComponent<RectTransform>().sizeDelta.x / 2;
        // From() makes the tween start at startX and end at the current position, so the character
        // enters from the left; MoveEnd unlocks input when it arrives.
        animationController.transform.DOMove(new Vector3(startX, animationController.transform.position.y, animationController.transform.position.z), 1).From().SetEase(Ease.OutQuad).OnComplete(MoveEnd);
    }
    void MoveEnd()
    {
        _animLocked = false;
        PlayAnimaEnd();
    }
    public void Show()
    {
        Init();
        if (!GoBtn.gameObject.activeSelf)
        {
            GoBtn.gameObject.SetActive(true);
        }
        Vector3 curPos = AnchorRight.position;
        for (int i = 0; i < capitalImages.Length; i++)
        {
            capitalImages[i].DOKill();
            capitalImages[i].texture = GameManager.Instance.CapitalSprite;
            capitalImages[i].rectTransform.position = curPos;
            capitalImages[i].SetNativeSize();
            capitalImages[i].gameObject.SetActive(true);
        }
        for (int i = 0; i < lowerImages.Length; i++)
        {
            lowerImages[i].DOKill();
            lowerImages[i].texture = GameManager.Instance.LowerSprite;
            lowerImages[i].rectTransform.position = curPos;
            lowerImages[i].SetNativeSize();
            lowerImages[i].gameObject.SetActive(true);
        }
        for (int i = 0; i < iconImages.Length; i++)
        {
            iconImages[i].DOKill();
            iconImages[i].texture = GameManager.Instance.IconSprite;
            iconImages[i].rectTransform.position = curPos;
            iconImages[i].SetNativeSize();
            iconImages[i].gameObject.SetActive(true);
        }
    }
    private void ClickGO()
    {
        if (_animLocked)
        {
            return;
        }
        if (letterMoving)
        {
            return;
        }

        // After a long press, the next click only clears isPress and adds no progress.
        if (isPress)
        {
            isPress = false;
            return;
        }

        DOTween.Kill("ChangeGoBtnSize");
        // Each tap adds ten frame-times, e.g. at 0.02 s per frame a tap adds 0.2, so about the
        // sixth tap passes 1 and flies a letter.
        fTimeCount += Time.deltaTime * 10;
        if (fTimeCount > 1)
        {
            fTimeCount = 0;
            MoveLetter(); // 播放字母飞动的动画
        }
        ClickCD = 1;
        isClick = true;
    }
    public void LongPress()
    {
        if (_animLocked)
        {
            return;
        }
        if (letterMoving)
        {
            return;
        }
        DOTween.Kill("ChangeGoBtnSize");
        isPress = true;
        // Each press call adds two frame-times, so passing 3 needs a summed press time of 1.5 s,
        // e.g. 90 calls at 1/60 s.
        fTimeCount += Time.deltaTime * 2;
        if (fTimeCount > 3)
        {
            fTimeCount = 0;
            MoveLetter(); // 播放字母飞动的动画
        }

        if (!isPlaying)
        {
            PlayAnim(-1);
        }
    }
    /// <summary>
    ///  字母飞到按钮上方
    /// </summary>
    private void MoveLetter()
    {
        // Stops once every letter has flown; ShakeFinish has already started MoveOut by then.
        if (spriteIndex >= letterRectTransform.Length)
        {
            return;
        }
        letterMoving = true;
        letterRectTransform[spriteIndex].transform.DOMove(_letterPos.position, 0.5f).SetEase(Ease.OutQuad).OnComplete(MoveComplete);
    }
    /// <summary>
    ///  飞动结束后 字母晃动
    /// </summary>
    private void MoveComplete()
    {
        // The clip is chosen by a substring of the object's name; a name with none of the three
        // plays nothing but still shakes.
        if (letterRectTransform[spriteIndex].name.Contains("capital"))
        {
            AudioManager.Instance.PlaySound(GameManager.Instance.LetterAudioClip2, true);
        }
        else if (letterRectTransform[spriteIndex].name.Contains("lower"))
        {
            AudioManager.Instance.PlaySound(GameManager.Instance.LetterAudioClip1, true);
        }
        else if (letterRectTransform[spriteIndex].name.Contains("icon"))
        {
            AudioManager.Instance.PlaySound(GameManager.Instance.WordAudioClip2, true);
        }
        letterRectTransform[spriteIndex].transform.DOShakeRotation(1, new Vector3(0, 0, 20))
            .SetEase(Ease.OutQuad).OnComplete(ShakeFinish);
    }
    public void ShakeFinish()
    {
        // Sent to the left anchor before spriteIndex advances, since the index still names the
        // letter that just finished.
        letterRectTransform[spriteIndex].transform.DOMove(AnchorLeft.position, 1);
        spriteIndex++;
        letterMoving = false;
        if (spriteIndex == letterRectTransform.Length) // 图片播放完 角色走出去
        {
            MoveOut();
        }
    }
    // 字母都放完之后 玩家离开画面
    private void MoveOut()
    {
        _animLocked = true;
        GoBtn.gameObject.SetActive(false);
        PlayAnim(-1);
        // Half the screen width plus the full character width, plus 200 below, e.g. 960 + 300 +
        // 200 = 1460 for a 1920-wide screen and a 300-wide character.
        float exitX = Screen.width / 2 + animationController.GetComponent<RectTransform>().sizeDelta.x;
        animationController.transform.DOMove(new Vector3(exitX + 200, animationController.transform.position.y, animationController.transform.position.z), 1).SetEase(Ease.OutQuad).OnComplete(MoveOutEnd);
    }

    private void MoveOutEnd()
    {
        MoveEnd();
        BroadcastManager.Broadcast(BroadCastId.GameOver);
    }
    /// <summary>
    /// Passes PlayAnimaEnd as the change callback and broadcasts the finger flag as true;
    /// PlayAnimaEnd sets it back to false and restarts the button pulse.
    /// </summary>
    private void PlayAnim(int times)
    {
        isPlaying = true;
        BroadcastManager.Broadcast(BroadCastId.StepPlay_SetFingerEnable,true);
        if (animationController != null)
        {
            animationController.ChangeAnimation(ANIMATIONTYPE.USTATE_SOQI, PlayAnimaEnd);
            animationController.player.SetLoopTimes(times);
            if (_goEffect)
            {
                _goEffect.SetActive(true);
            }
        }
    }
    public void PlayAnimaEnd()
    {
        ChangeGoBtnSize();
        isPlaying = false;
        BroadcastManager.Broadcast(BroadCastId.StepPlay_SetFingerEnable, false);
        if (animationController != null)
        {
            animationController.ChangeAnimation(ANIMATIONTYPE.STANDBY);
            if (_goEffect)
            {
                _goEffect.SetActive(false);
            }
        }
    }
    // 动态缩放GO按钮
    private void ChangeGoBtnSize()
    {
        if (GoBtn)
        {
            // The pulse is found by this id, so both its tweens keep the same id for later kills
            // to reach them.
            DOTween.Kill("ChangeGoBtnSize");
            GoBtn.transform.DOScale(Vector3.one, 0.5f).SetId("ChangeGoBtnSize").OnComplete(
                () => {
                    GoBtn.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.5f).SetLoops(-1, LoopType.Yoyo).SetId("ChangeGoBtnSize");
                });
        }
    }
}
