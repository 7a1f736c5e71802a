using System.Collections;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 字母动画播放: plays the letter animation's parts in order. Each part plays its letter sound and
/// waits its WaitTime; an Auto part then goes on, a Click or ClickScreen part shows the hint and
/// waits for a tap (EBROADCAST_GAME_ANSWER_CORRECT). A Finish part, or the end of the parts, sends
/// EBROADCAST_GAME_CORRECT, which finishes the identify step.
/// </summary>
public class LetterAnimaPlayer : MonoBehaviour
{
    [SerializeField]
    private LetterAnimaSource[] AnimaSources;

    private Coroutine _play;
    private bool _waitTap;
    private Callback _closeGuide;

    private void OnDestroy()
    {
        ClearAnima();
    }

    public void Play(EGAMESTEP step, Callback<bool> openGuide, Callback closeGuide)
    {
        ClearAnima();
        _closeGuide = closeGuide;
        BroadcastManager.AddListener((ushort)EBROADCAST.EBROADCAST_GAME_ANSWER_CORRECT, OnTap);
        _play = StartCoroutine(IE_Play(openGuide));
    }

    /// <summary>
    /// Stops the animation where it is, hint off.
    /// </summary>
    public void ClearAnima()
    {
        if (_play != null)
        {
            StopCoroutine(_play);
            _play = null;
        }
        BroadcastManager.RemoveListener((ushort)EBROADCAST.EBROADCAST_GAME_ANSWER_CORRECT, OnTap);
        if (_waitTap)
        {
            _waitTap = false;
            _closeGuide();
        }
    }

    private IEnumerator IE_Play(Callback<bool> openGuide)
    {
        for (int i = 0; i < AnimaSources.Length; i++)
        {
            if (AnimaSources[i].PlayType == ELETTERANIMAPLAYTYPE.Finish)
            {
                break;
            }
            AudioClip clip = GetAudio(AnimaSources[i].AudioType);
            if (clip)
            {
                AudioManager.Instance.PlaySound(clip);
            }
            yield return new WaitForSeconds(AnimaSources[i].WaitTime);
            if (AnimaSources[i].PlayType != ELETTERANIMAPLAYTYPE.Auto)
            {
                _waitTap = true;
                openGuide(true);
                while (_waitTap)
                {
                    yield return null;
                }
                _closeGuide();
            }
        }
        _play = null;
        BroadcastManager.RemoveListener((ushort)EBROADCAST.EBROADCAST_GAME_ANSWER_CORRECT, OnTap);
        BroadcastManager.Broadcast((ushort)EBROADCAST.EBROADCAST_GAME_CORRECT);
    }

    private void OnTap()
    {
        _waitTap = false;
    }

    private AudioClip GetAudio(ELETTERAUDIOTYPE audioType)
    {
        switch (audioType)
        {
            case ELETTERAUDIOTYPE.LetterAudioClip1:
                return GameManager.Instance.LetterAudioClip1;
            case ELETTERAUDIOTYPE.LetterAudioClip2:
                return GameManager.Instance.LetterAudioClip2;
            case ELETTERAUDIOTYPE.WordAudioClip1:
                return GameManager.Instance.WordAudioClip1;
            case ELETTERAUDIOTYPE.WordAudioClip2:
                return GameManager.Instance.WordAudioClip2;
            default:
                return null;
        }
    }
}
