/*
 * Runs a three-round practice step in which the player picks one of two letters. Prepare loads the
 * step prefab and then a set of audio clips, waiting until _needLoadResCount is back to zero. Each
 * load adds one to that count and its callback takes one off. BeginStep subscribes to broadcast
 * events and starts a chain of coroutines and audio callbacks: the prompt clip, the letter clip,
 * and then the choice bubble and a repeating guide countdown. Each ON_SELECT_LETTER choice is
 * checked against AnswerIndex, and a correct one schedules NextProblem, which moves
 * CurProblemIndex on and, after the last round, broadcasts ON_ANSWER_FINISH, which lands in
 * Finish.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;
public class GameStepPractice : GameStepBase {
	/// <summary>
	/// Delay between a correct choice and the next round; it counts from the choice, not from when
	/// the feedback audio ends.
	/// </summary>
	private float TransProblemWaitTime = 4f;

	/// <summary>
	/// Rounds are indexed 0 to ProblemCount - 1, so NextProblem finishes the step once the index
	/// passes 2.
	/// </summary>
	private const int ProblemCount = 3;

	private int CurProblemIndex; //当前的题目索引，决定是否完成答题

	/// <summary>
	/// Alternates between 0 and 1 through SetAnswer; BeginStep does not reset it, so the sequence
	/// carries on from its last value.
	/// </summary>
	private int AnswerIndex; //当前的答案索引

	/// <summary>
	/// Indices follow AssetNameList order; entries 7 to 9 are played only in SelectLetter's chapter
	/// and show-type cases.
	/// </summary>
	private AudioClip[] SoundAuido;

	private Coroutine co_CutDown;

	private Coroutine co_NextProblem;

	/// <summary>
	/// Holds the prompt coroutine first and, once the prompt audio ends, the StartSelect coroutine,
	/// so the single stop in QuitStep covers whichever one is running.
	/// </summary>
	private Coroutine co_PlaySelectLetterSoundAuido;

	public override void BeginStep( ) {
		base.BeginStep( );
		// Finish is subscribed here, so the ON_ANSWER_FINISH broadcast that NextProblem sends
		// after the last round ends the step.
		BroadcastManager.AddListener( EVENT.ON_ANSWER_FINISH, Finish );
		BroadcastManager.AddListener( EVENT.BEGIN_CUTDOWN, CutDown );
		BroadcastManager.AddListener<int>( EVENT.ON_SELECT_LETTER, SelectLetter );
		BroadcastManager.AddListener<bool>( EVENT.ONREST, OnRest );
		CurProblemIndex = 0;
		BroadcastManager.Broadcast<int>( EVENT.ON_CHANGE_PROBLEM, CurProblemIndex );
		BroadcastManager.Broadcast( EVENT.ON_REST_ANIMATION );
		// The correct side for round 0 is broadcast before the prompt audio starts.
		SetAnswer( );
		co_PlaySelectLetterSoundAuido = StartCoroutine( PlaySelectLetterSoundAuido( ) );
	}

	public override void QuitStep( ) {
		base.QuitStep( );
		// Removes the same four listeners BeginStep added, so later broadcasts no longer reach
		// this step.
		BroadcastManager.RemoveListener( EVENT.ON_ANSWER_FINISH, Finish );
		BroadcastManager.RemoveListener( EVENT.BEGIN_CUTDOWN, CutDown );
		BroadcastManager.RemoveListener<int>( EVENT.ON_SELECT_LETTER, SelectLetter );
		BroadcastManager.RemoveListener<bool>( EVENT.ONREST, OnRest );

		if ( co_CutDown != null ) {
			StopCoroutine( co_CutDown );
			co_CutDown = null;
		}

		if ( co_NextProblem != null ) {
			StopCoroutine( co_NextProblem );
			co_NextProblem = null;
		}

		if ( co_PlaySelectLetterSoundAuido != null ) {
			StopCoroutine( co_PlaySelectLetterSoundAuido );
			co_PlaySelectLetterSoundAuido = null;
		}
	}

	/// <summary>
	/// 外部调用开始准备
	/// </summary>
	/// <param name="customPar"></param>
	/// <returns></returns>
	public override IEnumerator Prepare( object customPar = null ) {
		// Each loader waits on the shared counter before returning, so the audio request is sent
		// only after the prefab load settles; the loop below catches anything still pending.
		yield return LoadStep( );
		yield return LoadSoundAuido( );
		while ( _needLoadResCount > 0 ) {
			yield return new WaitForFixedUpdate( );
		}
		yield return null;
	}

	/// <summary>
	/// 加载此步骤的第章节预制体
	/// </summary>
	/// <returns></returns>
	private IEnumerator LoadStep( ) {
		// Loads only when no instance exists; ReleaseAsset clears step so that a later Prepare
		// loads it again.
		if ( step == null ) {
			// The path uses the chapter enum's numeric value plus one; for example, a value of 0
			// gives gameobject/chapter1.
			AssetItem assetItem = new AssetItem( "gameobject/chapter" + ( ( ushort ) GameManager.Instance.CurChapter + 1 ), new string[] { "step3" } )
				.SetHotUpdate( true )
				.SetFinishCallBack( LoadStepAssetDone, null, null );
			// Incremented before Load so the wait below cannot pass before the callback runs; both
			// callback branches decrement it.
			_needLoadResCount++;
			ResourcesManager.Instance.Load( assetItem );
		}
		while ( _needLoadResCount > 0 ) {
			yield return new WaitForFixedUpdate( );
		}
		yield return null;
	}

	/// <summary>
	/// 加载此步骤的音频
	/// 设计：0是答题开始询问机器人选择哪个，
	/// 音频1、2、3是回答错误时的提示音,音频4、5、6是回答正确时的提示音.
	/// </summary>
	/// <returns></returns>
	private IEnumerator LoadSoundAuido( ) {
		// Skipped while clips from an earlier load are still held.
		if ( SoundAuido == null ) {
			AssetItem assetItem = new AssetItem( "sounds/step3", new string[] { "4_7", "4_8", "4_9", "4_10", "4_11", "4_12", "4_13", "8_6", "9_7", "11_4" } )
				.SetHotUpdate( true )
				.SetFinishCallBack( LoadSoundAuidoDone, null, null );
			_needLoadResCount++;
			ResourcesManager.Instance.Load( assetItem );
		}
		while ( _needLoadResCount > 0 ) {
			yield return new WaitForFixedUpdate( );
		}
		yield return null;
	}

	/// <summary>
	/// 加载当前的步骤预制体
	/// </summary>
	/// <param name="item"></param>
	private void LoadStepAssetDone( AssetItem item ) {
		if ( item.AssetStage == EASSETSTAGE.COMPLETE ) {
			// Only the first listed asset is used as the prefab.
			GameObject prefab = ( GameObject ) item.AssetObjectDic[item.AssetNameList[0]];
			step = Instantiate( prefab ).transform;
			step.SetParent( this.transform );
			step.localPosition = Vector3.zero;
			step.localScale = Vector3.one;
			// Zeroing size delta and anchored position leaves the instance placed and sized only
			// by its anchors relative to its new parent.
			step.GetComponent<RectTransform>( ).sizeDelta = new Vector2( 0, 0 );
			step.GetComponent<RectTransform>( ).anchoredPosition = new Vector2( 0, 0 );
			step.gameObject.SetActive( false );
			GameObjectTool.ReplaceNameWithoutClone( step );
			_needLoadResCount--;
			ResourcesManager.Instance.UnLoad( item );
		}
		else {
			XMDebug.LogError( "加载资源失败" );
			// Decremented on failure too, so the wait loops in Prepare still end; step stays null
			// in that case.
			_needLoadResCount--;
		}
	}

	/// <summary>
	/// 加载音频
	/// </summary>
	/// <param name="item"></param>
	private void LoadSoundAuidoDone( AssetItem item ) {
		if ( item.AssetStage == EASSETSTAGE.COMPLETE ) {
			SoundAuido = new AudioClip[item.AssetNameList.Count];
			for ( int i = 0; i < item.AssetNameList.Count; i++ ) {
				SoundAuido[i] = ( AudioClip ) item.AssetObjectDic[item.AssetNameList[i]];
			}
			_needLoadResCount--;
			ResourcesManager.Instance.UnLoad( item );
		}
		else {
			// The counter still drops so Prepare does not wait forever; SoundAuido keeps its
			// earlier value.
			XMDebug.LogError( "加载资源失败" );
			_needLoadResCount--;
		}
	}

	/// <summary>
	/// Destroys the instantiated step and unloads each clip's audio data, then nulls both fields so
	/// the next Prepare reloads them.
	/// </summary>
	public override void ReleaseAsset( ) {
		if ( step ) {
			Destroy( step.gameObject );
			step = null;
		}

		if ( SoundAuido != null ) {
			for ( int i = 0; i < SoundAuido.Length; i++ ) {
				SoundAuido[i].UnloadAudioData( );
			}
			SoundAuido = null;
		}
	}

	/// <summary>
	/// 重写。完成此步骤
	/// </summary>
	public override void Finish( ) {
		base.Finish( );
		GameManager.Instance.LearnLetterFinish( );
	}

	public override void OnClick( Vector2 clickPos ) {
		base.OnClick( clickPos );
	}

	public override void OnPress( Vector2 clickPos ) {
		base.OnPress( clickPos );
	}

	public override void OnTouchUp( Vector2 clickPos ) {
		base.OnTouchUp( clickPos );
	}

	/// <summary>
	/// 开始倒计时引导
	/// </summary>
	private void CutDown( ) {
		// Stopping any running countdown first keeps only one loop alive when both BEGIN_CUTDOWN
		// and StartSelect call this.
		if ( co_CutDown != null ) {
			StopCoroutine( co_CutDown );
		}
		co_CutDown = StartCoroutine( IE_CutDown( ) );
	}

	/// <summary>
	/// Shows the guide 5 seconds after starting, waits 1 more second, then restarts itself through
	/// CutDown, so the guide repeats every 6 seconds until CheckAnswerFinsh or QuitStep stops it.
	/// </summary>
	private IEnumerator IE_CutDown( ) {
		yield return new WaitForSeconds( 5f );
		OpenGuide( false );
		yield return new WaitForSeconds( 1f );
		CutDown( );
	}

	public override void OpenGuide( bool isPlayAudio = false ) {
		// isGuideAble is set by OnRest; while it is false the countdown keeps running but shows
		// nothing.
		if ( isGuideAble ) {
			// Audio is forced off whatever isPlayAudio is.
			base.OpenGuide( false );

			BroadcastManager.Broadcast( EVENT.PLAY_GUIDE_ANIMATION );
		}
	}

	/// <summary>
	/// Both counters cycle 1, 2, 3, 1 to pick feedback clips; they persist across rounds and are
	/// not reset by BeginStep.
	/// </summary>
	private int wrongTime;
	private int rightTime;

	/// <summary>
	/// 选择回调
	/// </summary>
	/// <param name="index"></param>
	private void SelectLetter( int index ) {
		if ( index == AnswerIndex ) {
			XMDebug.Log( "回答正确" );
			BroadcastManager.Broadcast<int>( EVENT.PLAY_SELECT_LETTER_ANIMATION, 0 );
			BroadcastManager.Broadcast<bool>( EVENT.ISPLAYBUBBLE, false );
			// Restarting NextProblem means a second correct choice during the wait delays the
			// advance, and the round still moves on only once.
			if ( co_NextProblem != null ) {
				StopCoroutine( co_NextProblem );
			}
			co_NextProblem = StartCoroutine( NextProblem( ) );

			// rightTime + 3 picks clips 4, 5 and 6 in turn; for example, the fourth correct choice
			// wraps rightTime to 1 and plays clip 4.
			rightTime++;
			if ( rightTime > 3 ) {
				rightTime = 1;
			}
			// The feedback clips and CheckAnswerFinsh run only after LetterAudioClip2 finishes,
			// while the NextProblem wait is already counting.
			AudioManager.Instance.PlaySound( GameManager.Instance.LetterAudioClip2, false, 1, ( AudioClip clip ) => {
				if ( GameManager.Instance.CurChapter == ECHAPTER.Chapter1 && GameStepControl.Instance.EshowType == ESHOWTYPE.Type1 ) {
					AudioManager.Instance.PlaySound( SoundAuido[7], true );
				}
				else if ( GameManager.Instance.CurChapter == ECHAPTER.Chapter4 && GameStepControl.Instance.EshowType == ESHOWTYPE.Type2 ) {
					AudioManager.Instance.PlaySound( SoundAuido[9], true );
				}
				else if ( GameManager.Instance.CurChapter == ECHAPTER.Chapter2 && GameStepControl.Instance.EshowType == ESHOWTYPE.Type3 ) {
					// In this chapter and type, the extra clip plays only on the last round.
					if ( CurProblemIndex == ProblemCount - 1 ) {
						AudioManager.Instance.PlaySound( SoundAuido[8], true );
					}
				}
				AudioManager.Instance.PlaySound( SoundAuido[rightTime + 3], true );
				BroadcastManager.Broadcast( EVENT.SELECT_LETTER_RIGHT_ANIMATION );
				// On the last round this stops the guide countdown so it does not prompt during
				// the finish.
				CheckAnswerFinsh( );
			} );
		}
		else {
			XMDebug.Log( "回答错误" );
			BroadcastManager.Broadcast<int>( EVENT.PLAY_SELECT_LETTER_ANIMATION, 1 );
			// wrongTime chooses the wrong-answer clips 1, 2 and 3 in turn.
			wrongTime++;
			if ( wrongTime > 3 ) {
				wrongTime = 1;
			}
			BroadcastManager.Broadcast<bool>( EVENT.ISPLAYBUBBLE, false );
			// The bubble stays hidden while the clip plays and is shown again when the clip ends,
			// so the player can choose again.
			AudioManager.Instance.PlaySound( SoundAuido[wrongTime], false, 1, ( AudioClip clip ) => {
				BroadcastManager.Broadcast<bool>( EVENT.ISPLAYBUBBLE, true );
			} );
		}
	}

	/// <summary>
	/// 切换下一题到的间隔时间
	/// </summary>
	private IEnumerator NextProblem( ) {
		yield return new WaitForSeconds( TransProblemWaitTime );

		CurProblemIndex++;

		// With ProblemCount 3, the third correct round moves the index from 2 to 3, which finishes
		// the step; earlier rounds move it to 1 and 2.
		if ( CurProblemIndex > ( ProblemCount - 1 ) ) {
			BroadcastManager.Broadcast( EVENT.ON_ANSWER_FINISH );
		}
		else {
			BroadcastManager.Broadcast<int>( EVENT.ON_CHANGE_PROBLEM, CurProblemIndex );
			SetAnswer( );
		}
	}

	/// <summary>
	/// 每道题目的答案轮换
	/// </summary>
	private void SetAnswer( ) {
		// Toggles the value: 0 becomes 1, and 1 becomes 2, which wraps to 0, so the correct side
		// alternates between rounds.
		AnswerIndex++;
		if ( AnswerIndex > 1 ) {
			AnswerIndex = 0;
		}
		BroadcastManager.Broadcast<int>( EVENT.SET_ANSWER, AnswerIndex );
	}

	/// <summary>
	/// 播放选择字母的音频 ，让机器人选择哪个
	/// </summary>
	/// <returns></returns>
	private IEnumerator PlaySelectLetterSoundAuido( ) {
		// Waits 1 second and plays clip 0; PlaySoundCallBack then plays the letter clip and starts
		// StartSelect.
		yield return new WaitForSeconds( 1f );
		AudioManager.Instance.PlaySound( SoundAuido[0], false, 1, PlaySoundCallBack );
	}

	private void PlaySoundCallBack( AudioClip clip ) {
		AudioManager.Instance.PlaySound( GameManager.Instance.LetterAudioClip2 );
		// Reuses the field so that QuitStep can stop StartSelect as well.
		co_PlaySelectLetterSoundAuido = StartCoroutine( StartSelect( ) );
	}

	private IEnumerator StartSelect( ) {
		yield return new WaitForSeconds( 1f );

		BroadcastManager.Broadcast<bool>( EVENT.ISPLAYBUBBLE, true );

		// Only after the prompt does the player see the bubble and does the guide countdown begin.
		CutDown( );
	}

	/// <summary>
	/// 如果答题结束就停止引导的倒计时
	/// </summary>
	private void CheckAnswerFinsh( ) {
		// Called from the right-answer audio callback; CurProblemIndex still names the answered
		// round as long as NextProblem has not yet advanced it.
		if ( CurProblemIndex == ProblemCount - 1 ) {
			if ( co_CutDown != null ) {
				StopCoroutine( co_CutDown );
				co_CutDown = null;
			}
		}
	}

	/// <summary>
	/// 开启或关闭休息
	/// </summary>
	/// <param name="isClose"></param>
	private void OnRest( bool isClose ) {
		// A true value turns the guide back on and false suspends it; the countdown itself keeps
		// running either way.
		if ( isClose ) {
			isGuideAble = true;
		}
		else {
			isGuideAble = false;
		}
	}
}
