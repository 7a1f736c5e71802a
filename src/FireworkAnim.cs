/*
 * Launches one of three rockets when its button is clicked and no launch is running. The launch
 * plays the rocket's attack frame animation, whose end calls Fire to fly the rocket up. On arrival
 * a pathway image slides in. Then the firework effect and a large letter showing that rocket's
 * letter texture appear, the registered callback gets the rocket's GameObject, and the letter
 * hides a second later. _handleAble, _curRectTransform and _curRawImage carry the chosen rocket
 * through these tween callbacks.
 */
using DG.Tweening;

using System;



using UnityEngine;

using UnityEngine.UI;

using UnityFramework;



public class FireworkAnim : MonoBehaviour

{

    [SerializeField]

    RectTransform _rocket01, _rocket02, _rocket03;

    [SerializeField]

    RawImage _letter01, _letter02, _letter03, _letter;

    [SerializeField]

    Transform _fireworkTransform, _pathwayTransform;

    [SerializeField]

    Sprite _redSprite, _greenSprite;

    [SerializeField]

    GameObject _goFirework;



    [SerializeField]

    Button _btnRocket01, _btnRocket02, _btnRocket03;



    FrameAnimationController _frameAnimationController;

    RectTransform _curRectTransform;

    RawImage _curRawImage;



    /// <summary>
    /// True while a launch is running. It is set in PlayAnim and cleared only in DoLocalMoveDone,
    /// so clicks in between are ignored.
    /// </summary>
    public Boolean _handleAble = false;



    Callback <GameObject> _callback;



    void Awake()

    {

        AddEvent();

    }



    void OnDestroy()

    {

        RemoveEvent();

    }



    private void AddEvent()

    {

        _btnRocket01.onClick.AddListener(OnRocketOneClick);

        _btnRocket02.onClick.AddListener(OnRocketTwoClick);

        _btnRocket03.onClick.AddListener(OnRocketThreeClick);

        BroadcastManager.AddListener <Callback <GameObject> > ((ushort)ECustomDefine.CUSTOMEVENTTYPE_PLAYFIREWORKANIM, Init);

    }



    private void RemoveEvent()

    {

        _btnRocket01.onClick.RemoveListener(OnRocketOneClick);

        _btnRocket02.onClick.RemoveListener(OnRocketTwoClick);

        _btnRocket03.onClick.RemoveListener(OnRocketThreeClick);

        BroadcastManager.RemoveListener <Callback <GameObject> > ((ushort)ECustomDefine.CUSTOMEVENTTYPE_PLAYFIREWORKANIM, Init);

    }


    /// <summary>
    /// Listener for the play-firework event; it only stores the callback that DoLocalMoveDone
    /// calls. Its one-argument signature is what binds the Init method group here rather than to
    /// the public overload.
    /// </summary>
    private void Init(Callback <GameObject> callback)

    {

        _callback = callback;

    }



    public void Init()

    {

        _goFirework.SetActive(false);

        _letter.gameObject.SetActive(false);

    }



    private void OnRocketOneClick()

    {

        if (_handleAble)
        {
            return;
        }

        PlayAnim(_rocket01, _letter01);

        // The pathway sprite is set only after the busy check passes. Rockets one and three get
        // the red sprite, rocket two the green one.
        _pathwayTransform.GetComponent <Image>().sprite = _redSprite;

    }



    private void OnRocketTwoClick()

    {

        if (_handleAble)
        {
            return;
        }

        PlayAnim(_rocket02, _letter02);

        _pathwayTransform.GetComponent <Image>().sprite = _greenSprite;

    }



    private void OnRocketThreeClick()

    {

        if (_handleAble)
        {
            return;
        }

        PlayAnim(_rocket03, _letter03);

        _pathwayTransform.GetComponent <Image>().sprite = _redSprite;

    }



    private void PlayAnim(RectTransform rect, RawImage image)

    {

        if (_handleAble)

        {

            return;

        }

        _handleAble = true;

        _curRectTransform = rect;

        _curRawImage = image;

        _frameAnimationController = rect.GetComponent <FrameAnimationController> ();

        // Fire runs when the attack animation ends. The broadcast lets the active step play the
        // firework sound.
        _frameAnimationController.ChangeAnimation(ANIMATIONTYPE.Attack, Fire);

        BroadcastManager.Broadcast((ushort)ECustomDefine.CUSTOMEVENTTYPE_FIREWORKSHOWSOUNDAUDIO);

    }



    private void Fire()

    {

        _frameAnimationController.ChangeAnimation(ANIMATIONTYPE.Idle);

        _curRawImage.gameObject.SetActive(false);

        // Screen.height / 2 is integer division. With a 1080-pixel screen, a rocket at y 200 and a
        // height of 100, distance is 540 - 200 - 20 = 320, so the rocket rises to y 520 over the
        // player's animLength.
        float distance = Screen.height / 2 - _curRectTransform.position.y - _curRectTransform.sizeDelta.y / 5;

        _curRectTransform.DOMove(new Vector3(_curRectTransform.position.x, _curRectTransform.position.y + distance, _curRectTransform.position.z), _frameAnimationController.player.animLength).OnComplete(DoMoveDone);

    }



    private void DoMoveDone()

    {

        _curRectTransform.gameObject.SetActive(false);

        _goFirework.SetActive(true);

        _letter.gameObject.SetActive(false);

        _pathwayTransform.gameObject.SetActive(true);

        _pathwayTransform.DOLocalMove(Vector3.zero, 0.2F).OnComplete(DoLocalMoveDone);

    }



    private void DoLocalMoveDone()

    {

        // Cancelling first keeps a HideLetter left over from an earlier launch from hiding this
        // letter early.
        CancelInvoke("HideLetter");

        _letter.texture = _curRawImage.texture;

        _handleAble = false;

        _pathwayTransform.gameObject.SetActive(false);

        // Puts the pathway back at its start height so the next DOLocalMove to zero slides it in
        // again.
        _pathwayTransform.localPosition = new Vector3(0, 450, 0);

        _letter.gameObject.SetActive(true);

        _letter.SetNativeSize();

        _goFirework.GetComponent <FramePlayer> ().enabled = true;

        if (_callback != null)

        {

            _callback(_curRectTransform.gameObject);

        }

        Invoke("HideLetter", 1F);

    }



    private void HideLetter()

    {

        _letter.gameObject.SetActive(false);

    }

}
