/*
 * Shows a list of sprites one at a time on a UI Image, a SpriteRenderer or both, at frameRate
 * frames per second, counting down loops and optionally deactivating its object when they run out.
 * Play resets the loop counter from playTime and starts at frame 0. Update then advances frames
 * through SetFrame, which handles the wrap, the final frame and the end callback.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

[ExecuteInEditMode]
public class FramePlayer : MonoBehaviour
{
    public UnityEngine.UI.Image img;
    public SpriteRenderer spRender;


    public float frameRate = 20;
    public bool ignoreTimeScale = false;
    public List<Sprite> imageSequences = new List<Sprite>();
    public bool playOnEnable = true;
    [UnityEngine.Header("播放次数，-1为无限循环")]
    public int playTime = -1;

    int mIndex; //当前帧
    float mFrameTime; //每帧时长计时
    public bool autoDisable = true;
    bool mIsPlaying = false;
    public float animLength { get; private set; }

    int _playTime = -1;

    Callback mEndCallback;

    private void OnEnable()
    {
        if (playOnEnable)
        {
            // Overwritten at once, since Play copies playTime into _playTime again.
            _playTime = playTime;
            // Null keeps the current sequence and end callback.
            Play(null);
        }
    }

    public void SetLoopTimes(int times)
    {
        _playTime = times;
    }
    public void Play(List<Sprite> sequence = null, Callback callback = null)
    {
        if (sequence != null)
        {
            imageSequences = sequence;
        }

        if (callback != null)
        {
            mEndCallback = callback;
        }
        mIsPlaying = true;
        _playTime = playTime;
        // Length in seconds, e.g. 10 sprites at 20 fps give 0.5.
        animLength = imageSequences.Count / frameRate;
        SetFrame(0);
    }

    void SetFrame(int frame)
    {
        mIndex = frame;
        mFrameTime = 0;

        // Stepping past the last frame uses up one loop. With playTime 2, the first pass leaves 1
        // and wraps to frame 0; the second leaves 0, holds the last sprite and fires the callback.
        // A negative start such as -1 never reaches 0, so it loops.
        if (mIndex >= imageSequences.Count)
        {
            _playTime--;
            if (_playTime == 0)
            {
                mIndex = imageSequences.Count - 1;
            }
            else
            {
                mIndex = 0;
            }
            if (_playTime == 0)
            {
                if (mEndCallback != null)
                {
                    mEndCallback();
                }
                if (autoDisable)
                {
                    gameObject.SetActive(false);
                }
            }
        }

        if (mIndex < imageSequences.Count)
        {
            var sp = imageSequences[mIndex];
            if (img)
            {
                img.sprite = sp;
                img.SetNativeSize();
            }

            if (spRender)

            {
                spRender.sprite = sp;
            }
        }
    }

    private void Update()
    {
        if (mIsPlaying)
        {
            mFrameTime += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            // At most one frame advances per Update, and SetFrame zeroes the timer, so leftover
            // time is dropped.
            if (mFrameTime >= (1 / frameRate))
            {
                if (_playTime != 0)
                    SetFrame(mIndex + 1);
                else
                {
                    if (autoDisable)
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
