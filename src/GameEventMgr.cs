/*
 * Declares two contracts with no behaviour of their own: a guide that opens, closes or
 * transitions, and a game step with lifecycle and touch callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IGameGuide
{
    void OpenGuide(bool isPlayAudio);
    void CloseGuide();
    void TransGuide();
}
public interface IGameStep
{
    void Init();
    /// <summary>
    /// Returns an IEnumerator, so a Unity coroutine can yield on it while assets load; customPar
    /// defaults to null.
    /// </summary>
    IEnumerator Prepare(object customPar = null);
    void ReleaseAsset();
    void BeginStep();
    void QuitStep();
    void Finish();

    /// <summary>
    /// 点击特效
    /// </summary>
    void OnClick(Vector2 clickPos);

    /// <summary>
    /// 跟随特效播放
    /// </summary>
    void OnPress(Vector2 clickPos);
    void OnTouchUp(Vector2 clickPos);
}
