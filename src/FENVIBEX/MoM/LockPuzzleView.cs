using UnityEngine;
using System.Collections;

namespace FENVIBEX.MoM {
	
	/// <summary>
	/// View for the lock puzzle.
	/// </summary>
	public class LockPuzzleView : PuzzleViewBase {

		// Tweens
		public TweenPosition ViewTween;
		
		// Lock Puzzle
		public LockPuzzleManager LockPuzzle;
		
		public UITexture PuzzleBackground;
        public Texture MechanicalBGTexture;

        /// <summary>
        /// Tear down delegate events.
        /// </summary>
        void OnDestroy() {
			// Unregistering stops the manager from calling back into this destroyed view.
			if (LockPuzzle != null) {
				UnregisterPuzzleEvents(LockPuzzle);
			}
		}

		/// <summary>
		/// Creates the LockPuzzleManger.
		/// </summary>
		public void CreateLockPuzzle(LockPuzzleManager.LockPuzzleData saveData) {
			// Events are registered after setup. Setup raises neither event.
			LockPuzzle.SetUpLockPuzzle(saveData);
			RegisterPuzzleEvents(LockPuzzle);

			InitializeAbilityType(saveData.AbilityType);
			// Shows the saved total with zero moves this session, since MoveMade fires only on a
			// counted move.
			OnMoveCountUpdated(0, saveData.TotalMoves);

            // Only Mechanical swaps the texture. Wooden keeps whatever texture PuzzleBackground
            // already has.
            if (saveData.PuzzleSkin == LockPuzzleManager.LockPuzzleData.LockPuzzleSkin.Mechanical)
            {
                PuzzleBackground.mainTexture = MechanicalBGTexture;
            }
        }

        /// <summary>
        /// Shows this view in an animated fashion.
        /// </summary>
        public override void Show() {
			base.Show();
			// The object is activated before the tween is played.
			gameObject.SetActive(true);
			FENVIBEXTools.ResetPlayForward(ViewTween);
		}
		
		/// <summary>
		/// Hides this view in an animated fashion.
		/// </summary>
		public override void Hide() {
			base.Hide();
			StartCoroutine(CoroutineHide());
		}
		
		/// <summary>
		/// Helper function to register puzzle delegates to fire the correct functions.
		/// </summary>
		/// <param name="lockPuzzle">A puzzle about to go live.</param>
		private void RegisterPuzzleEvents(LockPuzzleManager lockPuzzle) {
			lockPuzzle.MoveMade -= OnMoveCountUpdated;
			lockPuzzle.MoveMade += OnMoveCountUpdated;
			lockPuzzle.PuzzleCompleted -= OnPuzzleCompleted;
			lockPuzzle.PuzzleCompleted += OnPuzzleCompleted;
		}

		/// <summary>
		/// Helper function to unregister puzzle delegates to fire the correct functions.
		/// </summary>
		/// <param name="lockPuzzle">A puzzle about to go inactive.</param>
		private void UnregisterPuzzleEvents(LockPuzzleManager lockPuzzle) {
			lockPuzzle.MoveMade -= OnMoveCountUpdated;
			lockPuzzle.PuzzleCompleted -= OnPuzzleCompleted;
		}

		/// <summary>
		/// Coroutine to hide this particular view.
		/// </summary>
		private IEnumerator CoroutineHide() {
			yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(ViewTween));
			// Raised only after the reverse tween finishes, carrying the completion state.
			PuzzleClosedEvent(LockPuzzle.IsComplete);
		}
	}	
}
