/*
 * Plays a chapter-specific effect on a right answer, alongside the character's RIGHT animation,
 * which returns to IDLE when it ends. Init hides every entry of animationObj and then sets up by
 * chapter: Chapter2 clones entry 0 under entry 1 and keeps its TrojanHorse, and Chapter3 uses
 * entry 0's Swing. Chapter4 runs a coroutine that rocks the chosen side and shows effect objects.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class PracticeType2 : PracticeTypeBase {
	[SerializeField] private FrameAnimationController animationController; //角色动画控制器
	[SerializeField] private GameObject[] animationObj;

	private Swing swing;
	private TrojanHorse trojanHorse;

	private void OnDisable( ) {
		// Destroys the clone that Init made in Chapter2, so the next Init starts with none under
		// animationObj[1].
		if ( GameManager.Instance.CurChapter == ECHAPTER.Chapter2 ) {
			if ( trojanHorse ) {
				Destroy( trojanHorse.gameObject );
			}
		}
	}

	public override void Init( ) {
		base.Init( );
		for ( int i = 0; i < animationObj.Length; i++ ) {
			animationObj[i].SetActive( false );
		}
		switch ( GameManager.Instance.CurChapter ) {
			case ECHAPTER.Chapter1:
				break;

			case ECHAPTER.Chapter2:
				animationObj[1].SetActive( true );
				GameObject go = Instantiate( animationObj[0], animationObj[1].transform );
				go.SetActive( true );
				trojanHorse = go.GetComponent<TrojanHorse>( );
				break;

			case ECHAPTER.Chapter3:
				animationObj[0].SetActive( true );
				swing = animationObj[0].GetComponent<Swing>( );
				break;

			case ECHAPTER.Chapter4:
				break;

			default:
				break;
		}
	}

	public override void SetProblemIndex( int index ) {
		base.SetProblemIndex( index );
		// swing is set only in Chapter3, so other chapters skip this reset.
		if ( swing ) {
			swing.Init( );
		}
	}

	/// <summary>
	/// 进入正确的动画
	/// </summary>
	public override void PlaySelectRightAnima( ) {
		base.PlaySelectRightAnima( );
		if ( animationController ) {
			animationController.ChangeAnimation( ANIMATIONTYPE.RIGHT, PlayAnimaEnd );
		}
		switch ( GameManager.Instance.CurChapter ) {
			case ECHAPTER.Chapter1:

				break;

			case ECHAPTER.Chapter2:
				if ( trojanHorse ) {
					trojanHorse.PlayAnima( );
				}
				break;

			case ECHAPTER.Chapter3:
				if ( swing && swing.isActiveAndEnabled ) {
					swing.PlayAnima( curSelectBtnIndex );
				}
				break;

			case ECHAPTER.Chapter4:
				// StartCoroutine fails on an inactive GameObject, hence the check.
				if ( gameObject.activeSelf ) {
					StartCoroutine( PlayMagicAnima( ) );
				}
				break;

			default:
				break;
		}
	}

	private void PlayAnimaEnd( ) {
		if ( animationController ) {
			animationController.ChangeAnimation( ANIMATIONTYPE.IDLE );
		}
	}

	private IEnumerator PlayMagicAnima( ) {
		// Entries 3 and 4 are the effects for the first and second side.
		if ( curSelectBtnIndex == 0 ) {
			animationObj[3].SetActive( true );
		}
		else {
			animationObj[4].SetActive( true );
		}
		Transform tf = curSelectBtnIndex == 0 ? Left : Right;
		float offset = curSelectBtnIndex == 0 ? -10 : 10;
		// A Yoyo tween with 4 loops rotates the side to ±10 degrees and back twice over 2 seconds,
		// then hides both effect objects.
		tf.DORotate( new Vector3( 0, 0, offset ), 0.5f ).SetLoops( 4, LoopType.Yoyo ).SetEase( Ease.Linear ).OnComplete( ( ) => {
			animationObj[3].SetActive( false );
			animationObj[4].SetActive( false );
		} );
		yield return new WaitForSeconds( 0.7f );
		// After 0.7 seconds, shows the entry indexed by the current round if one exists; for
		// example, round 2 shows animationObj[2].
		if ( animationObj.Length > base.CurProblemIndex ) {
			animationObj[CurProblemIndex].SetActive( true );
		}
	}
}
