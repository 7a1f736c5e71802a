/*
 * Rest screen that counts down 300 seconds, loops a note animation, plays a note sound and then a
 * background clip, and closes itself when time runs out. OnVisible records the start time and
 * broadcasts a screen state of false. OnStop kills the tweens, stops the sound, restores the music
 * and broadcasts true. Back press does nothing. Leaving early goes through a hidden lock button:
 * tapping the screen reveals it, pressing it twice quickly opens the parental lock panel, and a
 * successful unlock closes the screen.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 休息界面
/// </summary>
public class UIRest : UIBase, IPointerClickHandler
{
    [SerializeField] private Text _txtTime;
    [SerializeField] private Button _btnLock;
    [SerializeField] private Transform _noteTransform;
    [SerializeField] private Transform[] _noteMovePos;
    private float _clickTime = .3f;
    [SerializeField] private float _animSpeed = 1f;
    [SerializeField] private AudioClip _audioNode;
    [SerializeField] private AudioClip _audioBgm;
    
    private bool _isClick;
    private int _clickCount;
    private float _interval;
    private DateTime _enableTime;//结算最新时间
    private TimeSpan ts;
    /// <summary>
    /// Remaining seconds. Update recomputes it from wall-clock time, so it does not drift with the
    /// frame rate.
    /// </summary>
    private float _restTime = 300;//单位秒
    
    public override void OnCreate() {
        base.OnCreate();
        AddEvent();
    }
	
	public override void OnDestroy() {
	    base.OnDestroy();
        RemoveEvent();
	}
	
	public override void OnVisible() {
	    base.OnVisible();
        _enableTime = System.DateTime.Now;
        // Reset so that a reopened screen starts a fresh count from 300.
        _restTime = 300;
        PlayAnim();
        AudioManager.Instance.PushMusic();
        // When the note clip finishes, PlayBGM starts the background clip after a 0.5 s delay.
        AudioManager.Instance.PlaySound(_audioNode, false, 1, PlayBGM);

	    BroadcastManager.Broadcast((ushort) EBROADCAST.ChangeScreenState, false);
    }
	
	public override void OnStop() {
	    base.OnStop();
        _noteTransform.DOKill();
        _noteTransform.GetComponent<Image>().DOKill();
        AudioManager.Instance.StopSound();
        AudioManager.Instance.PlayMusic();
        BroadcastManager.Broadcast((ushort) EBROADCAST.ChangeScreenState, true);
    }

	public override void OnResume ()
	{
		base.OnResume ();
	}

	public override void OnPause()
	{
		base.OnPause ();
	}

    public override void OnBackPressed()
    {
        //DO NOTHING
    }

    private void AddEvent() {
        _btnLock.onClick.AddListener(OnLockClick);
    }

    private void RemoveEvent() {
        _btnLock.onClick.RemoveListener(OnLockClick);
    }

    private void PlayBGM(AudioClip clip) {
        StartCoroutine(Wait2PlayBGM());
    }

    private System.Collections.IEnumerator Wait2PlayBGM() {
        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlaySound(_audioBgm, false, -1);
    }

    private void PlayAnim() {
        Vector3[] movePos = new Vector3[_noteMovePos.Length];
        for (int i = 0; i < _noteMovePos.Length; i++) {
            movePos[i] = _noteMovePos[i].position;
        }
        // All three tweens loop forever. The fade uses Yoyo, so alpha rises to 1 over half the
        // duration and falls back, while the path and scale restart each cycle. OnStop kills the
        // transform and Image tweens.
        _noteTransform.DOPath(movePos, _animSpeed).SetEase(Ease.Linear).SetLoops(-1);
        _noteTransform.GetComponent<Image>().DOFade(1, _animSpeed / 2f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        _noteTransform.DOScale(Vector3.one * 1.5f, _animSpeed).SetEase(Ease.Linear).SetLoops(-1);
    }
    
    private void Update() {
        ts = System.DateTime.Now - _enableTime;
        if (_restTime > 0) {
            // Shows the value computed on the previous frame and then updates it. For example,
            // 125.4 seconds left shows 02:05.
            _txtTime.text = $"{(int) (_restTime / 60):D2}:{(int) (_restTime % 60):D2}";
            _restTime = 300 - (float) ts.TotalSeconds;
        }
        else {
            // Once _restTime reaches zero or below, the screen closes.
            UIManager.Instance.CloseUI(this);
        }

        // Each press resets _interval, so a second press must come within 0.5 s of the first. A
        // longer gap resets the count to 0 before it can reach 2.
        if (_isClick) {
            _interval += Time.deltaTime;
            if (_interval > 0.5f) {
                _isClick = false;
                _interval = 0;
                _clickCount = 0;
            }

            if (_clickCount == 2) {
                // OnParentLockPanelShow hands the opened panel its success and failure callbacks.
                UIManager.Instance.OpenUI(EUITYPE.ParentLock, OnParentLockPanelShow);
                _isClick = false;
                _interval = 0;
                _clickCount = 0;
            }
        }
    }

    private void OnLockClick() {
        _isClick = true;
        _interval = 0;
        _clickCount++;
    }
    
    private void OnParentLockPanelShow(UIBase uiBase) {
        var lockPanel = uiBase as UIParentLock;
        lockPanel.SetData(UnlockSuccess, UnlockFailed);
        // Cancels the pending auto-hide, so the lock button stays visible while the panel is open.
        CancelInvoke(nameof(HideLockArea));
    }
    
    private void UnlockSuccess() {
        UIManager.Instance.CloseUI(this);
        UIManager.Instance.CloseUI(EUITYPE.ParentLock);
        //友盟事件
		UmengHandle.Instance.Event(UmengEvent.resk_unlock);
    }

    private void UnlockFailed() {
        UIManager.Instance.CloseUI(EUITYPE.ParentLock);
        // After a failed unlock the button is hidden, so the screen must be tapped again to reveal
        // it.
        HideLockArea();
    }

    private void HideLockArea() {
        _btnLock.gameObject.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData) {
        // Tapping anywhere toggles the lock button. Showing it schedules HideLockArea after 3 s,
        // and hiding it cancels that schedule.
        if (!_btnLock.gameObject.activeSelf) {
            _btnLock.gameObject.SetActive(true);
            Invoke(nameof(HideLockArea), 3f);
        }
        else {
            _btnLock.gameObject.SetActive(false);
            CancelInvoke(nameof(HideLockArea));
        }
    }
}
