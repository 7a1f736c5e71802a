/*
 * Shows the letter cards in pages of groups that slide as a looping carousel, behind a waiting
 * screen until every card has reported that it is loaded. Each LoadFinish broadcast from a card
 * counts down _needLoadResource; at zero every card gets OnItemClick as its handler, the waiting
 * screen closes and a clip plays. A mask panel blocks input while a group slides or a card flips,
 * and is hidden either when the slide ends or when a card broadcasts OnItemMoveDone. ToLetterPage
 * jumps straight to the page holding a letter by stepping forward with zero-length moves.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIMagicWordCard : UIBase
{
    [SerializeField]
    private Button _btnBack;
    [SerializeField]
    private Button _btnNext;
    [SerializeField]
    private Button _btnLast;
    [SerializeField]
    private Text _txtProgress;
    [SerializeField]
    private Transform _moveTransform;
    [SerializeField]
    private Transform _centerPos;
    [SerializeField]
    private GameObject _goMaskPanel;
    [SerializeField]
    private AudioClip _lockClip;
    [SerializeField]
    private AudioClip _audioNode;
    /// <summary>
    /// Count of LoadFinish messages still awaited, reset on every show.
    /// </summary>
    private int _needLoadResource;
    [SerializeField]
    private List<MagicWordCardItem> _wordCards = new List<MagicWordCardItem>();

    [SerializeField]
    private List<Transform> _groupTransforms = new List<Transform>();
    private int _groupIndex;
    private Vector3 _dirX;
    /// <summary>
    /// Slide time; ToLetterPage sets it to zero for instant jumps and restores 0.5 afterwards.
    /// </summary>
    private float _moveDuration = 0.5f;
    public override void OnCreate()
    {
        base.OnCreate();
        _btnBack.onClick.AddListener(OnBackPressed);
        _btnNext.onClick.AddListener(OnNextPageClick);
        _btnLast.onClick.AddListener(OnLastPageClick);
        // The spacing between groups comes from the centre's distance to the second group, so the
        // list needs at least two groups laid out in the scene.
        _dirX = new Vector3(Mathf.Abs(_centerPos.localPosition.x - _groupTransforms[1].localPosition.x), 0, 0);

        BroadcastManager.AddListener(MagicWordMgs.OnItemMoveDone, HideMask);

        BroadcastManager.AddListener(MagicWordMgs.LoadFinish, LoadAsset);

    }



    public override void OnDestroy()
    {
        base.OnDestroy();
        _btnBack.onClick.RemoveListener(OnBackPressed);
        _btnNext.onClick.RemoveListener(OnNextPageClick);
        _btnLast.onClick.RemoveListener(OnLastPageClick);

        // Frees the loaded sample data of both clips when the screen is destroyed.
        _audioNode.UnloadAudioData();
        _lockClip.UnloadAudioData();

        BroadcastManager.RemoveListener(MagicWordMgs.OnItemMoveDone, HideMask);
        BroadcastManager.RemoveListener(MagicWordMgs.LoadFinish, LoadAsset);
    }



    public override void OnVisible()
    {
        base.OnVisible();
     
        _groupIndex = 0;
        _txtProgress.text = "1";
        // Expects one LoadFinish message per letter. This only reaches zero if exactly one card
        // exists per ELETTER value; otherwise the waiting screen never closes.
        _needLoadResource = Enum.GetNames(typeof(ELETTER)).Length;
       
        UIManager.Instance.OpenUI(EUITYPE.Waiting);
        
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

    /// <summary>
    /// 点击返回
    /// </summary>
    public override void OnBackPressed()
    {
        UIManager.Instance.CloseUI(this);
    }

    private void LoadAsset()
    {
        _needLoadResource--;

        if (_needLoadResource == 0)
        {
            // Handlers are given only now, so cards ignore clicks while loading.
            for (int i = 0; i < _wordCards.Count; i++)
            {
                _wordCards[i].Init(OnItemClick);
            }

            UIManager.Instance.CloseUI(EUITYPE.Waiting);
            AudioManager.Instance.PlaySound(_audioNode);
        }
    }

    private void OnItemClick(bool isFront,LetterResource letterResource)
    {
        // Locked cards only play the lock sound and leave the mask down, since they do not flip
        // and would never send OnItemMoveDone.
        if (!letterResource.LetterData.IsLearn)
        {
            AudioManager.Instance.PlaySound(_lockClip);
            return;
        }
        // Stays up until the flipping card broadcasts OnItemMoveDone.
        _goMaskPanel.SetActive(true);
       
        // isFront is the face after the flip: turning to the front plays the letter clip, and
        // turning to the back plays the word clip.
        AudioManager.Instance.PlaySound(isFront ? letterResource.LetterAudioClip2 : letterResource.WordAudioClip2);
    }


    private void HideMask()
    {
        _goMaskPanel.SetActive(false);
    }

    /// <summary>
    /// 直接跳转页面
    /// </summary>
    /// <param name="index"></param>
    public void ToLetterPage(int index)
    {
        _moveDuration = 0;
        // Steps are counted from the current group, so the target page is reached when starting
        // from group 0, as OnVisible sets; e.g. letter 10 takes one step, to group 1 with progress
        // 2. Indices outside 0 to 25 make no move.
        if (0 <= index && index <= 7)
        {
         
        }
        else if (8 <= index && index <= 15)
        {
           
            OnNextPageClick();
        }
        else if (16 <= index && index <= 23)
        {
           
            OnNextPageClick();
            OnNextPageClick();
        }
        else if (24 <= index && index <= 25)
        {
            OnNextPageClick();
            OnNextPageClick();
            OnNextPageClick();
        }

        _moveDuration = 0.5f;

    }

    /// <summary>
    /// 直接跳转页面
    /// </summary>
    /// <param name="letter"></param>
    public void ToLetterPage(ELETTER letter)
    {
        ToLetterPage((int)letter);
    }

    /// <summary>
    /// 点击下一页
    /// </summary>
    private void OnNextPageClick()
    {
        _groupIndex++;
        MoveGroup(_groupIndex);
    }

    /// <summary>
    /// 点击上一页
    /// </summary>
    private void OnLastPageClick()
    {
        _groupIndex--;
        MoveGroup(_groupIndex);
    }

    /// <summary>
    /// 移动组
    /// </summary>
    /// <param name="index"></param>
    private void MoveGroup(int index)
    {
       
        _goMaskPanel.SetActive(true);

        _groupIndex = index;

        
        // Wrapping past either end moves the target group to the side it slides in from; e.g. with
        // four groups, index 4 becomes 0 and is placed one step right of centre, then all three
        // visible groups slide left.
        if (index >= _groupTransforms.Count)
        {
            _groupIndex = 0;
            index = _groupIndex;
            _groupTransforms[index].localPosition = _centerPos.localPosition + _dirX;
        }
        else if (index < 0)
        {
            _groupIndex = _groupTransforms.Count - 1;
            index = _groupIndex;
            _groupTransforms[index].localPosition = _centerPos.localPosition - _dirX;
        }

        // Progress shows the group number counted from 1.
        _txtProgress.text = (index + 1).ToString("0");

        int lastIndex = index - 1;

        if (lastIndex < 0)
        {
            lastIndex = _groupTransforms.Count - 1;
        }

        // Neighbours are set relative to the target's current position so the row moves together.
        _groupTransforms[lastIndex].localPosition = _groupTransforms[index].localPosition - _dirX;

        int nextindex = index + 1;

        if (nextindex >= _groupTransforms.Count)
        {
            nextindex = 0;
        }

        _groupTransforms[nextindex].localPosition = _groupTransforms[index].localPosition + _dirX;

        _groupTransforms[lastIndex].DOLocalMove(_centerPos.localPosition - _dirX, _moveDuration).SetEase(Ease.Linear);
        // Only the centre group's tween hides the mask, ending the input block started above.
        _groupTransforms[index].DOLocalMove(_centerPos.localPosition, _moveDuration).SetEase(Ease.Linear).OnComplete(HideMask);
        _groupTransforms[nextindex].DOLocalMove(_centerPos.localPosition + _dirX, _moveDuration).SetEase(Ease.Linear);
    }
}
