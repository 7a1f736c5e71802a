/*
 * Waiting screen whose image bobs endlessly: OnCreate starts a yoyo tween that moves it 15 units
 * up over one second and back.
 */
using UnityEngine;
using UnityFramework;
using DG;
using DG.Tweening;

/// <summary>
/// 等待界面
/// </summary>
public class UIWaiting : UIBase
{
    [SerializeField]
    private Transform image;


    #region 生命周期

    public override void OnCreate()
    {
        base.OnCreate();
        image.DOLocalMoveY(image.localPosition.y + 15,1f).SetLoops(-1,LoopType.Yoyo);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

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

    /// <summary>
    /// Left empty, so the back key is ignored while waiting and the base handler is not called.
    /// </summary>
    public override void OnBackPressed()
    {

    }

    #endregion
}
