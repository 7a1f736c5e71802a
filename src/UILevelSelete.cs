/*
 * Runs a chapter selection screen whose chapter panels slide sideways as a looping carousel, with
 * buttons leading to other screens. OnVisible places the current chapter at the centre, and on the
 * first visit, recorded in PlayerPrefs, plays a tour that steps through every chapter behind an
 * input mask. MoveToChapter and JumpToChapter share one spacing, _dirX, and keep the chosen
 * chapter centred with its neighbours one step to either side; a finished move refreshes the side
 * buttons' sprites and the chapter animation. Selecting a letter closes the screen and broadcasts
 * that letter's data.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UILevelSelete : UIBase
{
    [SerializeField]
    private Button HomeBtn;

    [SerializeField]
    private Button MagicCardBtn;

    [SerializeField]
    private Button LetterSongBtn;

    [SerializeField]
    private Button NextLevelBtn;

    [SerializeField]
    private Button LastLevelBtn;

    [SerializeField]
    private AudioClip SoundAuido;

    [SerializeField]
    private AudioClip[] StepSoundAuido;

    [SerializeField]
    private Transform[] Chapters;

    [SerializeField]
    private Transform _centerPos;

    [SerializeField]
    private Sprite[] ChapterSprites;

    [SerializeField]
    private GameObject _goMask;

    /// <summary>
    /// Index of the centred chapter; the move code wraps it within 0 to 3.
    /// </summary>
    private int ChapterIndex;

    private Vector3 _dirX;

    private UIChapterAnim _uiChapterAnim;


    /// <summary>
    /// True while the first-visit tour runs; it silences step sounds and analytics and keeps the
    /// mask up after each move.
    /// </summary>
    private bool isFirstIn = true;
    private string _firstInKey = "SummaryPage";


    public override void OnCreate()
    {
        base.OnCreate();
        isFirstIn = true;
        // The spacing for every move is the x distance from the centre to Chapters[1], so that
        // panel must sit one step from the centre in the scene.
        _dirX = new Vector3(Mathf.Abs(_centerPos.localPosition.x - Chapters[1].localPosition.x), 0, 0);
        _uiChapterAnim = GetComponent<UIChapterAnim>();


        HomeBtn.onClick.AddListener(GoHome);
        MagicCardBtn.onClick.AddListener(GoMagicCard);
        LetterSongBtn.onClick.AddListener(GoLetterSong);
        NextLevelBtn.onClick.AddListener(GoNextChapter);
        LastLevelBtn.onClick.AddListener(GoLastChapter);

        BroadcastManager.AddListener<ELETTER>(DuckBuBuMessage.SelectLetter, SelectLetter);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        HomeBtn.onClick.RemoveListener(GoHome);
        MagicCardBtn.onClick.RemoveListener(GoMagicCard);
        LetterSongBtn.onClick.RemoveListener(GoLetterSong);
        NextLevelBtn.onClick.RemoveListener(GoNextChapter);
        LastLevelBtn.onClick.RemoveListener(GoLastChapter);

        BroadcastManager.RemoveListener<ELETTER>(DuckBuBuMessage.SelectLetter, SelectLetter);

    }

    public override void OnVisible()
    {
        base.OnVisible();
        Init();

        SetChapter();
        ChangeButtonSprite();
        UIManager.Instance.CloseUI(EUITYPE.Waiting, null);

        AudioManager.Instance.PlaySound(SoundAuido);
        BroadcastManager.Broadcast(DuckBuBuMessage.SendSelectLetterUnLockCanSelect);

        BroadcastManager.Broadcast(MainMenuMsg.OpenOrCloseModeBtn, true);
    }

    public override void OnStop()
    {
        base.OnStop();
        AudioManager.Instance.StopSound();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnBackPressed()
    {
        // The mask is up during moves and the tour, so back presses are ignored until it hides.
        if (_handelAble && !_goMask.activeSelf)
        {
            GoHome();
        }
    }

    private void Init()
    {
        ChangeBgSize();

        // A missing key means the screen has never been seen, so it is seeded as unseen.
        if (!PlayerPrefs.HasKey(_firstInKey))
        {
            PlayerPrefs.SetInt(_firstInKey, 1);
        }

        //1为未看 0为看过
        isFirstIn = PlayerPrefs.GetInt(_firstInKey) == 1;

        if (isFirstIn)
        {
            // The tour waits one second first, so SetChapter, called next in OnVisible, positions
            // the panels before the first step.
            StartCoroutine(SwitchChapter());
        }
    }


    private void ChangeBgSize()
    {

        for (int i = 0; i < Chapters.Length; i++)
        {
            // Each panel keeps its width but is stretched to the height of the UI root.
            Vector2 size = Chapters[i].GetComponent <RectTransform>().sizeDelta;

            Chapters[i].GetComponent<RectTransform>().sizeDelta = new Vector2(size.x,
                UIManager.Instance.UIRootSize.y);

        }

    }



    private IEnumerator SwitchChapter()
    {
        _goMask.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        // One step per panel, 1.2 seconds apart so each 0.5-second slide finishes first; with four
        // panels the carousel ends back on the chapter it started from.
        for (int i = 0; i < Chapters.Length; i++)
        {

            GoNextChapter();

            if (i != Chapters.Length - 1)
            {
                yield return new WaitForSeconds(1.2f);
            }
        }
        yield return new WaitForSeconds(1.0f);

        // Marks the tour as seen so later visits skip it.
        PlayerPrefs.SetInt(_firstInKey, 0);

        isFirstIn = false;

        _goMask.SetActive(false);
        
    }




    /// <summary>
    /// Handler for the SelectLetter broadcast registered in OnCreate; the screen closes before the
    /// letter's data is sent on.
    /// </summary>
    private void SelectLetter(ELETTER eLETTER)
    {
        UIManager.Instance.CloseUI(EUITYPE.LevelSelete);

        LetterData letterData = AllLetter.GetLetterData(eLETTER);
        BroadcastManager.Broadcast(ALetterManager.EnterAsynWord, letterData);
    }

    #region BUTTON_EVENT
    private void GoHome()
    {
        UIManager.Instance.OpenUI(EUITYPE.MainMenu);
        UIManager.Instance.CloseUI(this);
        UmengHandle.Instance.Event(UmengEvent.page_home);
    }
    private void GoLetterSong()
    {
        UIManager.Instance.OpenUI(EUITYPE.LetterSong);
        UmengHandle.Instance.Event(UmengEvent.page_abcsong);
    }
    private void GoMagicCard()
    {

        UIManager.Instance.OpenUI(EUITYPE.MagicWordCard);
        UmengHandle.Instance.Event(UmengEvent.page_card);
    }
    private void GoNextChapter()
    {
        ChapterIndex++;
        MoveToChapter(ChapterIndex);
    }
    private void GoLastChapter()
    {
        ChapterIndex--;
        MoveToChapter(ChapterIndex);
    }

    #endregion

    #region SET_CHAPTER
    /// <summary>
    /// 设置初始章节
    /// </summary>
    private void SetChapter()
    {
        // ChapterIndex starts at 0, so when the game's current chapter is 0 on the first show, the
        // panels stay where the scene placed them.
        if (ChapterIndex == (int)GameManager.Instance.CurChapter)
        {
            return;
        }

        ChapterIndex = (int)GameManager.Instance.CurChapter;
        //章节排序*_*
        JumpToChapter(ChapterIndex);
    }

    /// <summary>
    /// 传送到指定章节
    /// </summary>
    /// <param name="index"></param>
    private void JumpToChapter(int index)
    {
        // Places all four panels: e.g. index 3 puts panel 3 at the centre, 2 to its left, 0 to its
        // right and 1, since 5 wraps to 1, two steps right.
        int afterNextIndex = index + 2;

        if (afterNextIndex >= Chapters.Length)
        {
            afterNextIndex = afterNextIndex - Chapters.Length;
        }

        Chapters[afterNextIndex].localPosition = _centerPos.localPosition + _dirX * 2;

        Chapters[index].localPosition = _centerPos.localPosition;

        int lastIndex = index - 1;

        if (lastIndex < 0)
        {
            lastIndex = Chapters.Length - 1;
        }

        Chapters[lastIndex].localPosition = Chapters[index].localPosition - _dirX;

        int nextIndex = index + 1;

        if (nextIndex >= Chapters.Length)
        {
            nextIndex = 0;
        }

        Chapters[nextIndex].localPosition = Chapters[index].localPosition + _dirX;
    }
    #endregion


    #region MOVE_CHAPTER
    /// <summary>
    /// 移动章节
    /// </summary>
    /// <param name="index"></param>
    private void MoveToChapter(int index)
    {
        _goMask.SetActive(true);
        ChapterIndex = index;

        // Wrapping past either end first moves the target panel to the side it will slide in from;
        // e.g. stepping from 3 to 4 puts panel 0 one step right of centre, panel 3 at the centre
        // and panel 1 two steps right, and all three then slide one step left.
        if (index > 3)
        {
            ChapterIndex = 0;
            index = ChapterIndex;
            Chapters[index].localPosition = _centerPos.localPosition + _dirX;
        }
        else if (index < 0)
        {
            ChapterIndex = 3;
            index = ChapterIndex;
            Chapters[index].localPosition = _centerPos.localPosition - _dirX;
        }

     

        int lastIndex = index - 1;

        if (lastIndex < 0)
        {
            lastIndex = Chapters.Length - 1;
        }

        // Neighbours are placed relative to the target's current position, not the centre, so the
        // three panels move as one row.
        Chapters[lastIndex].localPosition = Chapters[index].localPosition - _dirX;

        int nextIndex = index + 1;

        if (nextIndex >= Chapters.Length)
        {
            nextIndex = 0;
        }

        Chapters[nextIndex].localPosition = Chapters[index].localPosition + _dirX;

        // Only the target's tween calls DoMoveDone; all three share the same 0.5-second linear
        // ease, so they finish together.
        Chapters[lastIndex].DOLocalMove(_centerPos.localPosition - _dirX, 0.5f).SetEase(Ease.Linear);
        Chapters[index].DOLocalMove(_centerPos.localPosition, 0.5f).SetEase(Ease.Linear).OnComplete(DoMoveDone);
        Chapters[nextIndex].DOLocalMove(_centerPos.localPosition + _dirX, 0.5f).SetEase(Ease.Linear);

        if (!isFirstIn)
        {
            SentUmeng(index);
            
            // StepSoundAuido is indexed by chapter, so it needs one clip per chapter.
            AudioManager.Instance.PlaySound(StepSoundAuido[index]);
        }

    }

    private void SentUmeng(int index)
    {

        // Reports a page event for chapters 0 to 3; any other index reports nothing.
        switch (index)
        {
            case 0:
                UmengHandle.Instance.Event(UmengEvent.page_1mx);
                break;

            case 1:
                UmengHandle.Instance.Event(UmengEvent.page_2yl);

                break;

            case 2:
                UmengHandle.Instance.Event(UmengEvent.page_3zj);
                break;

            case 3:
                UmengHandle.Instance.Event(UmengEvent.page_4ms);

                break;
        }


    }

    private void DoMoveDone()
    {
        // During the tour the mask stays up; SwitchChapter hides it at the end.
        if (!isFirstIn)
        {

            _goMask.SetActive(false);
        }

        ChangeButtonSprite();
    }

    /// <summary>
    /// 修改按钮里面图片资源
    /// </summary>
    private void ChangeButtonSprite()
    {
        // The buttons show the neighbouring chapters' sprites with the same wrap, e.g. chapter 0
        // shows 1 on next and 3 on last.
        int nextIndex = ChapterIndex + 1;
        int lastIndex = ChapterIndex - 1;

        if (nextIndex > 3)
        {
            nextIndex = 0;
        }
        if (lastIndex < 0)
        {
            lastIndex = 3;
        }

        NextLevelBtn.image.sprite = ChapterSprites[nextIndex];
        LastLevelBtn.image.sprite = ChapterSprites[lastIndex];

        _uiChapterAnim.PlayAnim(ChapterIndex);
    }
       
    #endregion
}
