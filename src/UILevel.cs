/*
 * Runs the in-level HUD: buttons for back, previous step and next step, a step progress bar, a
 * score label and a sound for each step. Button presses are turned into broadcasts, and the game
 * replies with broadcasts of its own: GOSTEP redraws the bar and buttons and plays a sound,
 * SETSCORE updates the label, and TRANSSTEPBTN turns input on or off. Listeners are added in
 * OnCreate and removed in OnDestroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityFramework;
using UnityEngine.UI;

public class UILevel:UIBase
{
    [SerializeField] Button BackBtn;
    [SerializeField] Button LastStep;
    [SerializeField] Button NextStep;
    /// <summary>
    /// Needs at least three entries. Indexes 0, 1 and 2 belong to the Identify, Play and Practice
    /// steps.
    /// </summary>
    [SerializeField] GameObject[] Stepbar;
    [SerializeField] Text Score;
    /// <summary>
    /// Indexed by the integer value of the current step type, so the clips must follow the enum's
    /// order.
    /// </summary>
    [SerializeField] AudioClip[] StepSoundAuido;
    public override void OnCreate()
    {
        base.OnCreate();
        BackBtn.onClick.AddListener(GoBack);
        LastStep.onClick.AddListener(GoLastStep);
        NextStep.onClick.AddListener(GoNextStep);
        BroadcastManager.AddListener(GBroadcast.GOSTEP, GoStep);
        BroadcastManager.AddListener<string>(GBroadcast.SETSCORE, SetScore);
        BroadcastManager.AddListener<bool>(GBroadcast.TRANSSTEPBTN, TransStepHandel);
        InitScore();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        BackBtn.onClick.RemoveListener(GoBack);
        LastStep.onClick.RemoveListener(GoLastStep);
        NextStep.onClick.RemoveListener(GoNextStep);
        BroadcastManager.RemoveListener(GBroadcast.GOSTEP, GoStep);
        BroadcastManager.RemoveListener<string>(GBroadcast.SETSCORE, SetScore);
        BroadcastManager.RemoveListener<bool>(GBroadcast.TRANSSTEPBTN, TransStepHandel);
        // Unloads each clip's audio data and then drops the array, so a second pass finds null and
        // does nothing.
        if (StepSoundAuido!=null)
        {
            for (int i = 0; i < StepSoundAuido.Length; i++)
            {
                StepSoundAuido[i].UnloadAudioData();
            }
            StepSoundAuido = null;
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
        
    }

    #region Method
    void GoBack()
    {
        // The flag is set by the TRANSSTEPBTN broadcast. While it is false, all three buttons do
        // nothing.
        if (_handelAble)
        {
            // The waiting screen opens first. This panel closes and the broadcasts go out only in
            // its callback.
            UIManager.Instance.OpenUI(EUITYPE.Waiting, (UI) =>
            {
                UIManager.Instance.CloseUI(this, null);
                BroadcastManager.Broadcast(GBroadcast.GOGAMESTART);
                BroadcastManager.Broadcast(GBroadcast.STOPAUDIO);
            });
        }   
    }
    void GoNextStep()
    {
        if (_handelAble)
        {
            BroadcastManager.Broadcast(GBroadcast.GONEXTSTEP);
        }     
    }
    void GoLastStep()
    {
        if (_handelAble)
        {
            BroadcastManager.Broadcast(GBroadcast.GOLASTSTEP);
        }   
    }
    void GoStep()
    {
        ChangeStepBar();
        TransStepBtnHandle();
        // A step type with no matching clip index throws here, after the bar and buttons have
        // already been updated.
        AudioManager.Instance.PlaySound(StepSoundAuido[(int)GameStepControl.Instance.CurStep.stepType]);
    }
    #region 处理StepBtn
    private void TransStepBtnHandle()
    {
        // For a learned letter both buttons are shown. Otherwise LastStep is left as it is, and
        // NextStep appears only once the step is complete.
        if (GameManager.Instance.CurLetterData.IsLearn)
        {
            if (!LastStep.gameObject.activeSelf)
            {
                LastStep.gameObject.SetActive(true);
            }
            if (!NextStep.gameObject.activeSelf)
            {
                NextStep.gameObject.SetActive(true);
            }
            return;
        }
        if (GameStepControl.Instance.CurStep.isComplete)
        {
            if (!NextStep.gameObject.activeSelf)
            {
                NextStep.gameObject.SetActive(true);
            }
            return;
        }
        if (NextStep.gameObject.activeSelf)
        {
            NextStep.gameObject.SetActive(false);
        }
    }
    
    #endregion
    /// <summary>
    /// Forward steps add bars without hiding earlier ones. For example, Practice turns on bar 2 and
    /// leaves bars 0 and 1 alone. Identify resets bars 1 and 2.
    /// </summary>
    void ChangeStepBar()
    {
        switch (GameStepControl.Instance.CurStep.stepType)
        {
            case EGAMESTEP.Identify:
                Stepbar[0].SetActive(true);
                Stepbar[1].SetActive(false);
                Stepbar[2].SetActive(false);
                break;
            case EGAMESTEP.Play:
                Stepbar[1].SetActive(true);
                Stepbar[2].SetActive(false);
                break;
            case EGAMESTEP.Practice:
                Stepbar[2].SetActive(true);
                break;
        }
    }
    void InitScore()
    {
        int babyScore;
        // Reads slot 3 of the baby data. Text that is not a number shows "0".
        if(int.TryParse(ProxyPlayer.Instance.BabyDataList[3],out babyScore))
        {
            Score.text = babyScore.ToString();
        }
        else
        {
            Score.text = "0";
        }
    }
    /// <summary>
    /// Shows the broadcast string as it is, without parsing it.
    /// </summary>
    void SetScore(string score)
    {
        Score.text = score;
    }
    void TransStepHandel(bool value)
    {
        _handelAble = value;
    }
    #endregion
}
