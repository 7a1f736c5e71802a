/*
 * Shows a frame over the chosen side when an answer is right, and in Chapter3 also hides that
 * side's letter and background. Init and SetProblemIndex hide both frames and, in Chapter3, show
 * both backgrounds.
 */
using UnityEngine;
using UnityFramework;

public class PracticeType1 : PracticeTypeBase {
	[SerializeField] private GameObject framePlayer1;
	[SerializeField] private GameObject framePlayer2;

	[SerializeField] private GameObject SelectLetterBG1;
	[SerializeField] private GameObject SelectLetterBG2;

	public override void Init( ) {
		base.Init( );
		// Fields left unassigned in the Inspector are skipped by these checks.
		if ( framePlayer1 ) {
			framePlayer1.SetActive( false );
		}

		if ( framePlayer2 ) {
			framePlayer2.SetActive( false );
		}
		// Only Chapter3 changes anything here, by showing both backgrounds.
		switch ( GameManager.Instance.CurChapter ) {
			case ECHAPTER.Chapter1:
				break;

			case ECHAPTER.Chapter2:
				break;

			case ECHAPTER.Chapter3:
				if ( SelectLetterBG1 ) {
					SelectLetterBG1.SetActive( true );
				}
				if ( SelectLetterBG2 ) {
					SelectLetterBG2.SetActive( true );
				}
				break;

			case ECHAPTER.Chapter4:
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Each new round hides the frames and, in Chapter3, shows the backgrounds again, undoing what
	/// PlaySelectRightAnima changed in the previous round.
	/// </summary>
	public override void SetProblemIndex( int index ) {
		base.SetProblemIndex( index );
		if ( framePlayer1 ) {
			framePlayer1.SetActive( false );
		}

		if ( framePlayer2 ) {
			framePlayer2.SetActive( false );
		}
		if ( SelectLetterBG1 && GameManager.Instance.CurChapter == ECHAPTER.Chapter3 ) {
			SelectLetterBG1.SetActive( true );
		}
		if ( SelectLetterBG2 && GameManager.Instance.CurChapter == ECHAPTER.Chapter3 ) {
			SelectLetterBG2.SetActive( true );
		}
	}

	/// <summary>
	/// 进入正确的动画
	/// </summary>
	public override void PlaySelectRightAnima( ) {
		base.PlaySelectRightAnima( );
		// A curSelectBtnIndex of 0 means the first side; any other value is treated as the second.
		if ( curSelectBtnIndex == 0 ) {
			if ( framePlayer1 ) {
				framePlayer1.gameObject.SetActive( true );
			}
			switch ( GameManager.Instance.CurChapter ) {
				case ECHAPTER.Chapter1:
					break;

				case ECHAPTER.Chapter2:
					break;

				case ECHAPTER.Chapter3:
					// In Chapter3 the chosen letter and its background are hidden; SetProblemIndex
					// shows the background again on the next round.
					Letter1.gameObject.SetActive( false );
					if ( SelectLetterBG1 ) {
						SelectLetterBG1.SetActive( false );
					}

					break;

				case ECHAPTER.Chapter4:
					break;

				default:
					break;
			}
		}
		else {
			if ( framePlayer2 ) {
				framePlayer2.gameObject.SetActive( true );
			}
			switch ( GameManager.Instance.CurChapter ) {
				case ECHAPTER.Chapter1:
					break;

				case ECHAPTER.Chapter2:
					break;

				case ECHAPTER.Chapter3:
					Letter2.gameObject.SetActive( false );
					if ( SelectLetterBG2 ) {
						SelectLetterBG2.SetActive( false );
					}
					break;

				case ECHAPTER.Chapter4:
					break;

				default:
					break;
			}
		}
	}
}
