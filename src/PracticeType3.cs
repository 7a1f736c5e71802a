/*
 * Moves a character along points, one step per correct answer. Init places it on points[0], and
 * each right choice sends it to points[CurProblemIndex + 1], by a jump in Chapter1 or a linear
 * move in Chapter3. Chapter4 instead plays a MagicCard taken from points[0]. After RIGHT, the
 * character goes to IDLE, or to JUMPDOWN after the third round in Chapter3.
 */
using DG.Tweening;
using UnityEngine;
using UnityFramework;

public class PracticeType3 : PracticeTypeBase {
	[SerializeField] private FrameAnimationController animationController; //角色动画控制器
	[SerializeField] private Transform[] points;

	private MagicCard magicCard;

	public override void Init( ) {
		base.Init( );
		if ( animationController && points.Length > 0 ) {
			animationController.transform.position = points[0].position;
		}
		switch ( GameManager.Instance.CurChapter ) {
			case ECHAPTER.Chapter1:

				break;

			case ECHAPTER.Chapter2:

				break;

			case ECHAPTER.Chapter3:

				break;

			case ECHAPTER.Chapter4:
				if ( points != null && points[0] != null ) {
					magicCard = points[0].GetComponent<MagicCard>( );
					magicCard.Init( );
				}
				break;

			default:
				break;
		}
	}

	public override void SetProblemIndex( int index ) {
		base.SetProblemIndex( index );
	}

	/// <summary>
	/// 进入正确的动画
	/// </summary>
	public override void PlaySelectRightAnima( ) {
		base.PlaySelectRightAnima( );
		switch ( GameManager.Instance.CurChapter ) {
			case ECHAPTER.Chapter1:
				if ( animationController && points.Length > 0 ) {
					// Round 0 targets points[1] and round 2 targets points[3], so three rounds
					// need at least four points; this is one jump of power 10 over 0.4 seconds.
					animationController.transform.DOJump( points[CurProblemIndex + 1].position, 10, 1, 0.4f );
				}
				break;

			case ECHAPTER.Chapter2:
				break;

			case ECHAPTER.Chapter3:
				if ( animationController && points.Length > 0 ) {
					animationController.transform.DOMove( points[CurProblemIndex + 1].position, 1f ).SetEase( Ease.Linear );
				}
				break;

			case ECHAPTER.Chapter4:
				// magicCard is set only in the Chapter4 case of Init.
				magicCard.Play( CurProblemIndex );
				break;

			default:
				break;
		}
		if ( animationController ) {
			animationController.ChangeAnimation( ANIMATIONTYPE.RIGHT, PlayAnimaEnd );
		}
	}

	private void PlayAnimaEnd( ) {
		if ( GameManager.Instance.CurChapter == ECHAPTER.Chapter3 ) {
			// Index 2 is the last of the three rounds.
			if ( CurProblemIndex == 2 ) {
				animationController.ChangeAnimation( ANIMATIONTYPE.JUMPDOWN );
			}
			else {
				animationController.ChangeAnimation( ANIMATIONTYPE.IDLE );
			}
		}
		else {
			animationController.ChangeAnimation( ANIMATIONTYPE.IDLE );
		}
	}
}
