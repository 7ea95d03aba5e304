/*
 * Hosts a rotate puzzle on screen. It builds a RotatePuzzleManager from a prefab and save data,
 * slides the view in and out with ViewTween, and forwards the rotate buttons to the manager. The
 * manager's move and completion events feed the base view's handlers, and closing reports whether
 * the puzzle was finished.
 */
using UnityEngine;
using System.Collections;
using FENVIBEX.MoM;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class RotatePuzzleView : PuzzleViewBase
    {
        public GameObject RotatePuzzlePrefab;

        public TweenPosition ViewTween;

        private RotatePuzzleManager _rotatePuzzle;

        void OnDestroy()
        {
            // Unsubscribes only when a puzzle was built, since CreateRotatePuzzle can return
            // before assigning it.
            if (_rotatePuzzle != null)
            {
                UnregisterPuzzleEvents(_rotatePuzzle);
            }
        }

        public void CreateRotatePuzzle(RotatePuzzleManager.RotatePuzzleData saveData)
        {
            GameObject newPuzzle = null;
            if(saveData == null)
            {
                DebugBehaviour.LogError("SlidePuzzle has no save data - Missing database entry?");
                return;
            }

            newPuzzle = Instantiate(RotatePuzzlePrefab);
             
            if(newPuzzle == null)
            {
                Debug.LogWarning("NewPuzzle is Null");
                return;
            }

            _rotatePuzzle = newPuzzle.GetComponent<RotatePuzzleManager>();

            // Parented under the tweened object so the puzzle slides with the view.
            _rotatePuzzle.transform.parent = ViewTween.transform;
            _rotatePuzzle.transform.localPosition = Vector3.zero;
            _rotatePuzzle.transform.localScale = Vector3.one;

            // InitializePuzzle subscribes to the dials' clicks before SetUpRotatePuzzle copies the
            // layout into the dials and draws them.
            _rotatePuzzle.InitializePuzzle();
            _rotatePuzzle.SetUpRotatePuzzle(saveData);
            InitializeAbilityType(saveData.AbilityType);
            RegisterPuzzleEvents(_rotatePuzzle);

            // Shows zero moves for this session alongside the saved total.
            OnMoveCountUpdated(0, saveData.TotalMoves);
        }

        public override void Show()
        {
            base.Show();
            this.gameObject.SetActive(true);
            FENVIBEXTools.ResetPlayForward(ViewTween);
        }

        public override void Hide()
        {
            base.Hide();
            StartCoroutine(CoroutineHide());
        }
        
        // Called from UI Button
        public void OnRotateRightClicked()
        {
            // Rotates whichever dial was clicked last. The manager ignores this until a dial has
            // been clicked, once the puzzle is complete, or while that dial is tweening.
            _rotatePuzzle.RotatePieceRight();
        }
        
        public void OnRotateLeftClicked()
        {
            _rotatePuzzle.RotatePieceLeft();
        }

        private void RegisterPuzzleEvents(RotatePuzzleManager rotatePuzzle)
        {
            // Removing each handler before adding it keeps it from being attached twice.
            rotatePuzzle.MoveMade -= OnMoveCountUpdated;
            rotatePuzzle.MoveMade += OnMoveCountUpdated;

            rotatePuzzle.PuzzleCompleted -= OnPuzzleCompleted;
            rotatePuzzle.PuzzleCompleted += OnPuzzleCompleted;
        }

        private void UnregisterPuzzleEvents(RotatePuzzleManager rotatePuzzle)
        {
            rotatePuzzle.MoveMade -= OnMoveCountUpdated;
            rotatePuzzle.PuzzleCompleted -= OnPuzzleCompleted;
        }

        private IEnumerator CoroutineHide()
        {
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(ViewTween));
            // The closed event fires only after the reverse tween ends, and it passes the
            // completion state (not complete when no puzzle was created).
            PuzzleClosedEvent(_rotatePuzzle != null && _rotatePuzzle.IsComplete);
        }
    }
}
