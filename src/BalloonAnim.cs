/*
 * Plays a staggered flight of three balloons when the balloon broadcast arrives, then calls the
 * supplied callback once all three have landed. Init resets shared state and launches balloon one.
 * Invoke then chains the second and third launches half a second apart, by method name. Each path
 * completion starts a bob and decrements the shared counter; the completion that brings it to zero
 * disables the frame players and fires the callback.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class BalloonAnim : MonoBehaviour
{
    [SerializeField]
    private Transform _balloon01, _balloon02, _balloon03;
    [SerializeField]
    private List<Transform> _balloon01MovePos = new List<Transform>();
    [SerializeField]
    private List<Transform> _balloon02MovePos = new List<Transform>();
    [SerializeField]
    private List<Transform> _balloon03MovePos = new List<Transform>();
    [SerializeField]
    private float _duration;

    //气球计数
    private int _balloonCount = 3;
    //回调
    private Callback _callback;


    private void Awake()
    {
        UnityFramework.BroadcastManager.AddListener<Callback>((ushort)EBROADCAST.EBROADCAST_GAME_BALLOON, Init);
    }
    private void OnDestroy()
    {
        UnityFramework.BroadcastManager.RemoveListener<Callback>((ushort)EBROADCAST.EBROADCAST_GAME_BALLOON, Init);
    }

    /// <summary>
    /// Triggered by the balloon broadcast; restarting kills running tweens and pending launches and
    /// puts each balloon at its first path point, so repeated broadcasts restart cleanly.
    /// </summary>
    void Init(Callback callback)
    {
        _callback = callback;
        _balloonCount = 3;
        _balloon01.DOKill();
        _balloon02.DOKill();
        _balloon03.DOKill();
        CancelInvoke();
        _balloon01.position = _balloon01MovePos[0].position;
        _balloon02.position = _balloon02MovePos[0].position;
        _balloon03.position = _balloon03MovePos[0].position;

        PlayBalloonOne();
    }
    void PlayBalloonOne()
    {
        Play(_balloon01, _balloon01MovePos);
        // Invoke resolves methods by string, so these names must match the method names exactly;
        // renaming either side silently breaks the launch chain.
        Invoke("PlayBalloonTwo", 0.5f);
    }
    void PlayBalloonTwo()
    {
        Play(_balloon02, _balloon02MovePos);
        Invoke("PlayBallThree", 0.5f);
    }
    void PlayBallThree()
    {
        Play(_balloon03, _balloon03MovePos);
    }
    void Play(Transform trans, List<Transform> pos)
    {
        trans.GetComponent<FramePlayer>().enabled = true;
        Vector3[] path = new Vector3[pos.Count];
        for (int i = 0; i < pos.Count; i++)
        {
            path[i] = pos[i].position;
        }
        // Each balloon takes the same _duration whatever its path length, so the staggered
        // launches also mean staggered landings.
        trans.DOPath(path, _duration).OnComplete(() => DoPathCDone(trans));
    }
    void DoPathCDone(Transform trans)
    {
        // Bobs 5 units down and back in 10 yoyo loops of 0.25s, 2.5s in all; the counter drops at
        // once, not after the bob ends.
        trans.DOMove(trans.position - Vector3.up * 5, 0.25f).SetLoops(10, LoopType.Yoyo);
        _balloonCount--;
        if (_balloonCount == 0)
        {
            _balloon01.GetComponent<FramePlayer>().enabled = false;
            _balloon02.GetComponent<FramePlayer>().enabled = false;
            _balloon03.GetComponent<FramePlayer>().enabled = false;

            if (_callback != null)
            {
                _callback();
            }
        }
    }
}
