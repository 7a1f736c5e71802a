/*
 * Plays a three-bubble sequence when the firework-finished event arrives with a callback: yellow
 * starts at once, red 0.2 s later and blue 0.2 s after red. Each bubble grows to its own scale
 * while following its list of path points. It then fades out, snaps back to zero scale and
 * position with full alpha, and lowers a shared counter. The stored callback runs when the counter
 * reaches zero after the third bubble.
 */
using DG.Tweening;



using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

using UnityFramework;



public class BubbleAnim : MonoBehaviour

{

    [SerializeField]

    Transform _yellowBubble, _blueBubble, _redBubble;



    [SerializeField]

    float _duration;



    [SerializeField]

    List <Transform> _yellowMovePos = new List <Transform>();

    [SerializeField]

    List <Transform> _blueMovePos = new List <Transform>();

    [SerializeField]

    List <Transform> _redMovePos = new List <Transform>();



    /// <summary>
    /// Target scale per bubble, keyed by the three bubble transforms. Play looks up only these
    /// keys, and Awake's Add throws if two fields hold the same transform.
    /// </summary>
    Dictionary <Transform, Vector3> _dicBubble;



    int _animCount = 3;



    Callback _callback;



    void Awake()

    {

        BroadcastManager.AddListener <Callback> ((ushort)ECustomDefine.CUSTOMEVENTTYPE_FIREWORKSHOWFINISH, Init);

        _dicBubble = new Dictionary <Transform, Vector3>();

        _dicBubble.Add(_yellowBubble, Vector3.one * 0.35f);

        _dicBubble.Add(_blueBubble, Vector3.one * 0.25f);

        _dicBubble.Add(_redBubble, Vector3.one * 0.3f);

    }



    void OnDestroy()

    {

        BroadcastManager.RemoveListener <Callback> ((ushort)ECustomDefine.CUSTOMEVENTTYPE_FIREWORKSHOWFINISH, Init);

    }



    private void Init(Callback callback)

    {

        _callback = callback;

        _animCount = 3;

        PlayYellow();

    }



    private void PlayYellow()

    {

        Play(_yellowBubble, _yellowMovePos);

        // Invoke finds the method by its string name, so renaming PlayRed or PlayBlue breaks the
        // chain without a compile error.
        Invoke("PlayRed", 0.2f);

    }



    private void PlayBlue()

    {

        Play(_blueBubble, _blueMovePos);

    }



    private void PlayRed()

    {

        Play(_redBubble, _redMovePos);

        Invoke("PlayBlue", 0.2f);

    }



    private void Play(Transform trans, List <Transform> pos)

    {

        trans.DOScale(_dicBubble[trans], _duration);

        Vector3[] arrPos = new Vector3[pos.Count];

        for (int i = 0; i < pos.Count; i++)

        {

            arrPos [i] = pos[i].position;

        }

        trans.DOPath(arrPos, _duration).OnComplete(() => { DoPathDone(trans);});

    }



    private void DoPathDone(Transform trans)

    {

        Image image = trans.GetComponent <Image>();

        image.DOFade(0, 0.2f).OnComplete(() => { DoFadeDone(trans, image); });

    }



    private void DoFadeDone(Transform trans, Image img)

    {

        trans.localScale = Vector3.zero;

        trans.localPosition = Vector3.zero;

        // A zero-duration fade restores full alpha so the hidden bubble is ready for the next run.
        img.DOFade(1, 0);

        _animCount--;

        if (_animCount == 0 && _callback != null)

        {

            _callback();

        }

    }

}
