/*
 * Shows and hides the code puzzle panel with a position tween, and connects the puzzle manager's
 * events to the move labels. CreateCodePuzzle sets the puzzle up and then subscribes, and
 * OnDestroy unsubscribes. Hiding waits for the reverse tween to finish before reporting whether
 * the puzzle was solved.
 */
using UnityEngine;
using System.Collections;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class CodePuzzleView : PuzzleViewBase {


		public CodePuzzleManager 	CodePuzzle;

		public TweenPosition		ViewTween;

		void Start()
		{

		}

		void OnDestroy()
		{
			if(CodePuzzle != null)
				UnregisterPuzzleEvents(CodePuzzle);
		}

		public override void Show()
		{
			base.Show();

			gameObject.SetActive(true);

			FENVIBEXTools.ResetPlayForward(ViewTween);
		}

		public override void Hide()
		{
            base.Hide();

			StartCoroutine(CoroutineHide());			
		}

		IEnumerator CoroutineHide()
		{
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(ViewTween));

            // Completion is read only after the tween has finished, so the closed event carries
            // the final state.
            PuzzleClosedEvent(CodePuzzle.IsComplete);
		}

		public void CreateCodePuzzle(CodePuzzleManager.CodePuzzleData saveData)
		{
			CodePuzzle.SetUpPuzzle(saveData);

			RegisterPuzzleEvents(CodePuzzle);

            InitializeAbilityType(saveData.AbilityType);

            // The session counter starts at 0, while the total comes from the saved data.
            OnMoveCountUpdated(0, saveData.TotalMoves);
		}

		protected override void OnMoveCountUpdated(int curMoves, int totalMoves)
		{
			LabelCurMoves.text = curMoves.ToString();
			LabelTotalMoves.text = totalMoves.ToString();
		}

		void RegisterPuzzleEvents(CodePuzzleManager codePuzzle)
		{
			// Removing each handler before adding it keeps a single subscription if
			// CreateCodePuzzle runs more than once.
			codePuzzle.GuessMade 	-= OnMoveCountUpdated;
			codePuzzle.GuessMade	+= OnMoveCountUpdated;

			codePuzzle.PuzzleCompleted 	-= OnPuzzleCompleted;
			codePuzzle.PuzzleCompleted 	+= OnPuzzleCompleted;
		}

		void UnregisterPuzzleEvents(CodePuzzleManager codePuzzle)
		{
			codePuzzle.GuessMade 	-= OnMoveCountUpdated;

			codePuzzle.PuzzleCompleted 	-= OnPuzzleCompleted;
		}
	}
}
