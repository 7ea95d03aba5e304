/*
 * A puzzle view that builds a tower puzzle from save data and shows or hides it with a tween.
 * CreateTowerPuzzle picks the 4-, 5- or 6-height prefab by PuzzleType and parents it under
 * ViewTween. It then sets the puzzle up with the view's zones, applies the ability type and
 * subscribes to the move and completion events; OnDestroy unsubscribes. Hide plays the view tween
 * in reverse and only then raises PuzzleClosedEvent with the puzzle's completion state.
 */
using System.Collections;
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class TowerPuzzleView : PuzzleViewBase
    {
        public GameObject TowerPrefab_4Height;
        public GameObject TowerPrefab_5Height;
        public GameObject TowerPrefab_6Height;
        public TweenPosition ViewTween;
		
	    public TowerPuzzleZone[] Zones;

	    private TowerPuzzleManager _towerPuzzle;

	    void OnDestroy()
	    {
		    // A puzzle exists, and events were registered, only if CreateTowerPuzzle got far
		    // enough to assign it.
		    if( _towerPuzzle != null )
		    {
			    UnregisterPuzzleEvents( _towerPuzzle );
		    }
	    }

		public void CreateTowerPuzzle(TowerPuzzleManager.PuzzleTowerData saveData)
		{
			GameObject newPuzzle = null;
			
			if (saveData == null)
			{
                DebugBehaviour.LogError("SlidePuzzle has no save data - Missing database entry?");
				return;
			}
			// Create the prefab

			switch(saveData.PuzzleType)
			{
			case TowerPuzzleManager.TowerPuzzleType.Height_4:
				newPuzzle = Instantiate(TowerPrefab_4Height);
				break;
			case TowerPuzzleManager.TowerPuzzleType.Height_5:
				newPuzzle = Instantiate(TowerPrefab_5Height);
				break;
			case TowerPuzzleManager.TowerPuzzleType.Height_6:
				newPuzzle = Instantiate(TowerPrefab_6Height);
				break;
			}

			// Reached when PuzzleType matches none of the three cases.
			if (newPuzzle == null)
			{
				Debug.LogWarning("NewPuzzle is Null");
				return;
			}

			_towerPuzzle = newPuzzle.GetComponent<TowerPuzzleManager>();
			// Parenting under the tween's transform and resetting the local position and scale
			// makes the puzzle move with the view's show and hide animation.
			_towerPuzzle.transform.parent = ViewTween.transform;
			_towerPuzzle.transform.localPosition = Vector3.zero;
			_towerPuzzle.transform.localScale = Vector3.one;
			
			// Initialize the puzzle
			_towerPuzzle.InitializePuzzle();
			_towerPuzzle.SetUpTowerPuzzle (saveData, Zones);
			
			// Apply the ability type
			this.InitializeAbilityType(saveData.AbilityType);

			// Register for events
			RegisterPuzzleEvents(_towerPuzzle);

			// Just to initialize the count, we never use the signaled count
			OnMoveCountUpdated(0, saveData.TotalMoves);
		}

		public override void Show()
		{
			base.Show();
			
			// Play animations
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
			
			// Runs only after the reverse tween finishes; _towerPuzzle is set only by
			// CreateTowerPuzzle.
			PuzzleClosedEvent(_towerPuzzle.IsComplete);
		}

		private void RegisterPuzzleEvents(TowerPuzzleManager towerPuzzle)
		{
			// Register towerPiece movement
			towerPuzzle.MoveMade -= OnMoveCountUpdated;
			// Removing the handler before adding it means repeated registration leaves a single
			// subscription.
			towerPuzzle.MoveMade += OnMoveCountUpdated;

			// Register for puzzle logic events
			towerPuzzle.PuzzleCompleted -= OnPuzzleCompleted;
			towerPuzzle.PuzzleCompleted += OnPuzzleCompleted;
		}

		private void UnregisterPuzzleEvents(TowerPuzzleManager towerPuzzle)
		{
			// Unregister for towerPiece movement
			towerPuzzle.MoveMade -= OnMoveCountUpdated;

			// Unregister for puzzle logic events
			towerPuzzle.PuzzleCompleted -= OnPuzzleCompleted;
		}
    }
}
