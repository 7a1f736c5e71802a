/*
 * Result screen shown after a game step. Init picks a layout from the current step type. Practice
 * shows the letter card with a looping flip, a result text and letter audio. Good or Great shows a
 * rating badge, plays a sound and starts a 3-second countdown that returns to the letter chooser.
 * Both layouts then animate a gold icon onto the coin label and count it up. SongShow is a
 * separate entry that only shows a rating, plays two clips, runs a callback and closes. The
 * buttons close the screen and broadcast the game's next action.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using DG.Tweening;
using System.Collections;

public class UIStepResult: UIBase
{
    [SerializeField] private GameObject ShareWindow; //分享窗口
    [SerializeField] private Button BackBtn;    //返回按钮
    [SerializeField] private Button CloseBtn; //右上角关闭按钮
    [SerializeField] private Button NextLetter;//下一个字母按钮
    [SerializeField] private Button RePlayBtn;//重听一遍按钮
    [SerializeField] private GameObject Good;//good
    [SerializeField] private GameObject Great;//great
    [SerializeField] private GameObject Coin;//金币
    [SerializeField] private Text CoinLab;//金币数量
    [SerializeField] private GameObject Gold;//金币
    private RectTransform GoldRec;
    [SerializeField] private Text desc;          //结果文本
    [SerializeField] private Button MagicCardBtn;//魔法卡
    [SerializeField] private Transform MagicCard;//魔法卡牌子
    [SerializeField] private Button shareBtn; //分享按钮
    [SerializeField] private UIShare sharePanel;//分享
    [SerializeField] private GameObject resultPanel;//结果界面
    [SerializeField] private RawImage capitalLetter;//大写
    [SerializeField] private RawImage lowerLetter;//小写
    [SerializeField] private RawImage iconLetter; //字母Logo
    [SerializeField] private RawImage wordLetter; //小单词
    [SerializeField] private GameObject front;//正面
    [SerializeField] private GameObject back; //背面
    [SerializeField] private AudioClip[] SoundAuido;
    /// <summary>
    /// Seconds CutDown waits before closing and returning to the letter chooser.
    /// </summary>
    private int CutDownTime = 3;//倒计时时间
    private Coroutine CutDown_co;
    private Coroutine SetCoin_co;
    /// <summary>
    /// Coin count passed to Init. ShowGold displays it first and SetCoin counts it up from there.
    /// </summary>
    private int LastStepScore;
    public override void OnCreate()
    {
        base.OnCreate();
        SetLetterPos();
        GoldRec = Gold.GetComponent<RectTransform>();
        BackBtn.onClick.AddListener(GoBack);
        CloseBtn.onClick.AddListener(GoNextLetter);
        NextLetter.onClick.AddListener(GoNextLetter);
        RePlayBtn.onClick.AddListener(RePlay);
        MagicCardBtn.onClick.AddListener(OpenMagicCard);
        shareBtn.onClick.AddListener(OpenShare);
    }

    /// <summary>
    /// Listeners, coroutines, the card's flip and preloaded audio data are all released here, so
    /// reopening the screen starts clean.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        BackBtn.onClick.RemoveListener(GoBack);
        CloseBtn.onClick.RemoveListener(GoNextLetter);
        NextLetter.onClick.RemoveListener(GoNextLetter);
        RePlayBtn.onClick.RemoveListener(RePlay);
        MagicCardBtn.onClick.RemoveListener(OpenMagicCard);
        shareBtn.onClick.RemoveListener(OpenShare);
        MagicCard.DOKill();
        if (CutDown_co != null)
        {
            StopCoroutine(CutDown_co);
        }

        if (SetCoin_co != null)
        {
            StopCoroutine(SetCoin_co);
        }
        
        if (SoundAuido != null)
        {
            for (int i = 0; i < SoundAuido.Length; i++)
            {
                SoundAuido[i].UnloadAudioData();
            }

            SoundAuido = null;
        }
    }

    public override void OnVisible()
    {
        base.OnVisible();
    }

    public override void OnStop()
    {
        base.OnStop();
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
        if (_handelAble)
        {
            GoBack();
        }
    }

    /// <summary>
    /// 魔法卡牌翻转
    /// </summary>
    private void MagicCardRoate()
    {
        // Turns the card to 180° after a 1 s delay. The face swap happens between 80° and 100°,
        // where the card is edge-on, so the change is hidden. The x-scale of -1 keeps the back
        // from appearing mirrored. OnComplete starts the second half.
        MagicCard.DOLocalRotate(new Vector3(0f, 180f, 0f), 1f,RotateMode.FastBeyond360).SetDelay(1f).OnUpdate(()=>{
            if (MagicCard.localEulerAngles.y > 80 && MagicCard.localEulerAngles.y<100) { 
                MagicCard.localScale = new Vector3(-1, 1, 1);
                if (front.activeSelf)
                {
                    front.SetActive(false);
                }
                if (!back.activeSelf)
                {
                    back.SetActive(true);
                }
            }
        }).OnComplete(()=> {
            MagicCardRoate2();
        }); 
    }
    /// <summary>
    /// 魔法卡牌翻转2
    /// </summary>
    private void MagicCardRoate2()
    {
        // Second half: turns from 180° to 360°. Between 260° and 280° the front returns and the
        // scale is unmirrored. OnComplete calls MagicCardRoate again, so the flip loops until
        // MagicCard.DOKill, which Init and OnDestroy call.
        MagicCard.DOLocalRotate(new Vector3(0f, 360f, 0f), 1f,RotateMode.FastBeyond360).SetDelay(1f).OnUpdate(()=>{
            if (MagicCard.localEulerAngles.y > 260 && MagicCard.localEulerAngles.y<280) { 
                MagicCard.localScale = new Vector3(1, 1, 1);
                if (!front.activeSelf)
                {
                    front.SetActive(true);
                }
                if (back.activeSelf)
                {
                    back.SetActive(false);
                }
            }
        }).OnComplete(() => {
            MagicCardRoate();
        }); 
    }
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="lastStepScore">上一步的金币数</param>
    public void Init(int lastStepScore)
    {
        LastStepScore = lastStepScore;
        // Practice gets the card, text and letter audio. Every other step type gets a badge and
        // the auto-return countdown.
        if (GameStepControl.Instance.CurStep.stepType == EGAMESTEP.Practice)
        {
            if (!ShareWindow.activeSelf)
            {
                ShareWindow.SetActive(true);
            }
            ///显示魔法卡，显示字母Logo与小单词，翻牌
            capitalLetter.texture = GameManager.Instance.CapitalSprite;
            capitalLetter.SetNativeSize();
            lowerLetter.texture = GameManager.Instance.LowerSprite;
            lowerLetter.SetNativeSize();
            iconLetter.texture = GameManager.Instance.IconSprite;
            iconLetter.SetNativeSize();
            wordLetter.texture = GameManager.Instance.WordSprite;
            wordLetter.SetNativeSize();
            // Resets the rotation and kills any running flip first, so repeated Init calls do not
            // stack flip tweens.
            MagicCard.localEulerAngles = new Vector3(0f, 0f, 0f);
            MagicCard.DOKill();
            MagicCardRoate();
            desc.text = string.Format("我学会了【 {0} 】！", GameManager.Instance.CurLetter.ToString());

            Good.SetActive(false);
            Great.SetActive(false);
            // Clip 2 plays first, and the current letter's second audio clip follows when it ends.
            AudioManager.Instance.PlaySound(SoundAuido[2], false, 1, (AudioClip clip) =>
            {
                AudioManager.Instance.PlaySound(GameManager.Instance.LetterAudioClip2, false, 1, null);
            });
        }
        else
        {
            //显示好评优，关闭魔法卡，关闭字母Logo与小单词
            if (GameStepControl.Instance.CurStep.stepType == EGAMESTEP.Good)
            {
                Good.SetActive(true);
                Great.SetActive(false);
                AudioManager.Instance.PlaySound(SoundAuido[0], false, 1);
            }
            else
            {
                Good.SetActive(false);
                Great.SetActive(true);
                AudioManager.Instance.PlaySound(SoundAuido[1], false, 1);
            }
            if (ShareWindow.activeSelf)
            {
                ShareWindow.SetActive(false);
            }
            StartCutDown();
        }
        // Runs for both layouts, so the coin animation always follows Init.
        ShowGold();
    }

    /// <summary>
    /// Even times shows Great with clip 1 and odd times shows Good with clip 0; for example, 4
    /// gives Great and 3 gives Good. After the clip, WaitForRePlayLetterSong waits 0.5 s, plays
    /// clip 3, waits its full length, invokes callback and closes the screen.
    /// </summary>
    public void SongShow(int times, Callback callback = null)
    {
        ShareWindow.SetActive(false);
        Coin.SetActive(false);
        Gold.SetActive(false);
        if (times % 2 == 0)
        {
            Good.SetActive(false);
            Great.SetActive(true);
            AudioManager.Instance.PlaySound(SoundAuido[1], false, 1, (AudioClip audio) =>
            {
                RePlayLetterSong(callback);
            });
        }
        else
        {
            Great.SetActive(false);
            Good.SetActive(true);
            AudioManager.Instance.PlaySound(SoundAuido[0], false, 1, (AudioClip audio) =>
            {
                RePlayLetterSong(callback);
            });
        }
    }

    private void RePlayLetterSong(Callback callback)
    {
        StartCoroutine(WaitForRePlayLetterSong(callback));
    }

    IEnumerator WaitForRePlayLetterSong(Callback callback)
    {
        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlaySound(SoundAuido[3], false);
        yield return new WaitForSeconds(SoundAuido[3].length);
        if (callback != null)
        {
            callback();
        }
        UIManager.Instance.CloseUI(this);
    }

    /// <summary>
    /// 显示金币
    /// </summary>
    private void ShowGold()
    {
        // The label starts at LastStepScore. The gold icon then moves onto the label over 0.6 s,
        // and ShowGoldEnd takes over.
        CoinLab.text = LastStepScore.ToString();
        if (!Coin.activeSelf)
        {
            Coin.SetActive(true);
        }
        Gold.SetActive(true);
        Util.TweenMoveTo(GoldRec, CoinLab.rectTransform.position, 0.6f, "ShowGold", ShowGoldEnd);
    }

    private void ShowGoldEnd()
    {
        Gold.SetActive(false);
        // Moved back to the local origin, so the next ShowGold starts from the same place.
        Gold.transform.localPosition = Vector3.zero;
        // Pops the label to 1.3x and back, then starts the count-up.
        Util.TweenScaleBack(CoinLab.transform, new Vector3(1.3f, 1.3f, 1.3f), 0.1f, "CoinLabBig");
        SetCoin_co = StartCoroutine(SetCoin());
    }

    /// <summary>
    /// Adds one every 0.1 s for three steps. For example, a score of 10 shows 11, 12 and then 13,
    /// ending at LastStepScore + 3.
    /// </summary>
    IEnumerator SetCoin()
    {
        int time = 0;
        while (time < 3)
        {
            time += 1;
            yield return new WaitForSeconds(0.1f);
            CoinLab.text = (LastStepScore + time).ToString();
        }
    }

    /// <summary>
    /// 开始倒计时
    /// </summary>
    private void StartCutDown()
    {
        // Stopping the previous countdown keeps two from running at once, which would close the
        // screen and broadcast twice.
        if (CutDown_co != null)
        {
            StopCoroutine(CutDown_co);
        }
        CutDown_co = StartCoroutine(CutDown());
    }

    /// <summary>
    /// 倒计时（倒计时一定时间后选中，返回选字母界面）
    /// </summary>
    /// <returns></returns>
    IEnumerator CutDown()
    {
        // _handelAble is checked only when the coroutine starts. If it is false, the coroutine
        // ends without closing or broadcasting.
        if (_handelAble)
        {
            yield return new WaitForSeconds(CutDownTime);
            UIManager.Instance.CloseUI(this);
            //选中，返回
            BroadcastManager.Broadcast((ushort)EBROADCAST.ShowChooseLetterPanel);
        }
    }

    private void GoBack()
    {
        if (_handelAble)
        {
            // The Waiting screen opens first. This screen closes, and the broadcasts go out, only
            // from its open callback.
            UIManager.Instance.OpenUI(EUITYPE.Waiting, (UIBase uibase) =>
            {
                UIManager.Instance.CloseUI(this);
                BroadcastManager.Broadcast((ushort)EBROADCAST.CloseGamePanel);//关闭游戏界面
                BroadcastManager.Broadcast((ushort)EBROADCAST.BackResetGameData);//进入选字母界面前重置数据
            });
        }
    }

    /// <summary>
    /// 下一个字母
    /// </summary>
    private void GoNextLetter()
    {
        if (_handelAble)
        {
            UIManager.Instance.CloseUI(this);
            BroadcastManager.Broadcast((ushort)EBROADCAST.ChooseNextLetter);
            //友盟事件
            UmengHandle.Instance.Event(UmengEvent.game_nextletter);
        }
    }

    /// <summary>
    /// 重玩一遍
    /// </summary>
    private void RePlay()
    {
        if (_handelAble)
        {
            UIManager.Instance.CloseUI(this); 
            // Replays the step by broadcasting NextStepStart with the current letter's data.
            BroadcastManager.Broadcast((ushort)EBROADCAST.NextStepStart, GameManager.Instance.CurLetterData);
            //友盟事件
            UmengHandle.Instance.Event(UmengEvent.game_again);
        }
    }
    /// <summary>
    /// 魔法卡牌点击
    /// </summary>
    private void OpenMagicCard()
    {
        // When the card screen opens, OpenLetterPage turns it to the page given by the current
        // letter's integer value.
        UIManager.Instance.OpenUI(EUITYPE.MagicWordCard, OpenLetterPage);
    }

    void OpenLetterPage(UIBase uibase)
    {
        //友盟magic_card
        UmengHandle.Instance.Event(UmengEvent.game_card);
        ((UIMagicWordCard)uibase).ToLetterPage((int)GameManager.Instance.CurLetter);
    }

    /// <summary>
    /// 分享
    /// </summary>
    private void OpenShare()
    {
        // The share panel receives the result text, and the result panel is hidden while sharing.
        sharePanel.gameObject.SetActive(true);
        sharePanel.Init(desc.text);
        resultPanel.SetActive(false);
        //友盟事件
        UmengHandle.Instance.Event(UmengEvent.game_share);
    }

    /// <summary>
    /// Runs once, from OnCreate. Init changes the letter textures and sizes but not these
    /// positions.
    /// </summary>
    private void SetLetterPos()
    {
        LetterPos cur = ProxyPlayer.Instance.GetLetterPosData(GameManager.Instance.CurLetter);
        capitalLetter.rectTransform.anchoredPosition3D = cur.LetterPos1;
        lowerLetter.rectTransform.anchoredPosition3D = cur.LetterPos2;
    }
}
