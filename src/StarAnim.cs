/*
 * Spins a star effect once for each firework-star event and hides it afterward.
 */
using DG.Tweening;




using UnityEngine;

using UnityEngine.UI;

using UnityFramework;



public class StarAnim : MonoBehaviour

{

    [SerializeField]

    GameObject _goStarEffect;



    void Awake()

    {

        BroadcastManager.AddListener <float> ((ushort)ECustomDefine.CUSTOMEVENTTYPE_PLAYFIREWORKSTAR, Play);

    }
  

    void OnDestroy()

    {

        BroadcastManager.RemoveListener <float> ((ushort)ECustomDefine.CUSTOMEVENTTYPE_PLAYFIREWORKSTAR, Play);

    }
   

    private void Play(float time)

    {

        _goStarEffect.SetActive(true);

        _goStarEffect.transform.localEulerAngles = Vector3.zero;

        // From() makes the turn start at +360° on z and return to zero, linearly, over twice the
        // given time. A time of 1.5 gives a 3-second turn before PlayEnd hides the effect.
        _goStarEffect.transform.DORotate(new Vector3(0, 0, 360), time * 2, RotateMode.LocalAxisAdd).From().SetEase(Ease.Linear).OnComplete(PlayEnd);

    }



    private void PlayEnd()

    {

        _goStarEffect.SetActive(false);

    }

}
