using System.Collections;
using UnityEngine;

/// <summary>
/// 游戏步骤基类: GameStepControl drives each step through Prepare (load, the step scene kept
/// hidden), BeginStep (shown), Finish, QuitStep (hidden) and ReleaseAsset, and hands it the taps
/// that are not on the UI.
/// </summary>
public abstract class GameStepBase : MonoBehaviour, IGameStep, IGameGuide
{
    public EGAMESTEP stepType;

    /// <summary>
    /// The step was finished once since the letter was entered.
    /// </summary>
    public bool isComplete;

    /// <summary>
    /// The step was finished since it last began.
    /// </summary>
    protected bool isFinish;

    /// <summary>
    /// Hints may show; false while the rest screen is up.
    /// </summary>
    protected bool isGuideAble = true;

    protected bool isGuideShow;

    /// <summary>
    /// The step scene, a child of this object.
    /// </summary>
    protected Transform step;

    /// <summary>
    /// Loads still running; Prepare waits until it is back to 0.
    /// </summary>
    protected int _needLoadResCount;

    /// <summary>
    /// A new letter: nothing finished yet.
    /// </summary>
    public virtual void Init()
    {
        isComplete = false;
        isFinish = false;
    }

    public abstract IEnumerator Prepare(object customPar = null);

    public abstract void ReleaseAsset();

    public virtual void BeginStep()
    {
        isFinish = false;
        isGuideAble = true;
        if (step)
        {
            step.gameObject.SetActive(true);
        }
    }

    public virtual void QuitStep()
    {
        if (step)
        {
            step.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The first call after BeginStep completes the step and tells GameStepControl.
    /// </summary>
    public virtual void Finish()
    {
        if (isFinish)
        {
            return;
        }
        isFinish = true;
        isComplete = true;
        GameStepControl.Instance.StepFinish();
    }

    /// <summary>
    /// A tap, a held touch and its release, not on the UI; the steps add what a tap does.
    /// </summary>
    public virtual void OnClick(Vector2 clickPos)
    {
    }

    public virtual void OnPress(Vector2 clickPos)
    {
    }

    public virtual void OnTouchUp(Vector2 clickPos)
    {
    }

    public virtual void OpenGuide(bool isPlayAudio)
    {
        isGuideShow = true;
    }

    public virtual void CloseGuide()
    {
        isGuideShow = false;
    }

    /// <summary>
    /// Turns the hint off when it shows, on (with its sound) when it does not.
    /// </summary>
    public virtual void TransGuide()
    {
        if (isGuideShow)
        {
            CloseGuide();
        }
        else
        {
            OpenGuide(true);
        }
    }
}
