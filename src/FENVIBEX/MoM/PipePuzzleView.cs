/*
 * Hosts one pipe puzzle: CreatePipePuzzle instantiates the puzzle prefab under ViewTween, sets it
 * up from save data, fills the ability and move labels through the base class, and subscribes to
 * the manager's move and completion events. The rotate buttons forward to the manager, and Hide
 * plays ViewTween in reverse before raising PuzzleClosed with the manager's completion state.
 */
using System.Collections;
using UnityEngine;

namespace FENVIBEX.MoM
{
    /// <summary>
    /// Container behaviour for displaying pipe puzzles
    /// </summary>
    public class PipePuzzleView : PuzzleViewBase
    {
        /// <summary>
        /// Reference to the tile pipe puzzle Prefab
        /// </summary>
        public GameObject PipePuzzlePrefab;

        /// <summary>
        /// Display tween.
        /// </summary>
        public TweenPosition ViewTween;

        /// <summary>
        /// Set only by a successful CreatePipePuzzle; the rotate buttons and CoroutineHide read it.
        /// </summary>
        PipePuzzleManager _pipePuzzle;

        void OnDestroy()
        {
            if (_pipePuzzle != null)
            {
                UnregisterPuzzleEvents(_pipePuzzle);
            }
        }

        public void CreatePipePuzzle(PipePuzzleManager.PuzzlePipeData saveData)
        {
            GameObject newPuzzle = null;

            // Without save data nothing is created and _pipePuzzle stays unset.
            if (saveData == null)
            {
                DebugBehaviour.LogError("SlidePuzzle has no save data - Missing database entry?");
                return;
            }

            newPuzzle = Instantiate(PipePuzzlePrefab);


            if (newPuzzle == null)
            {
                Debug.LogWarning("NewPuzzle is Null");
                return;
            }

            _pipePuzzle = newPuzzle.GetComponent<PipePuzzleManager>();
            _pipePuzzle.transform.parent = ViewTween.transform;
            _pipePuzzle.transform.localPosition = Vector3.zero;
            _pipePuzzle.transform.localScale = Vector3.one;

            // InitializePuzzle runs before SetUpPipePuzzle, and events are subscribed only after
            // setup; the labels then start at 0 of TotalMoves.
            _pipePuzzle.InitializePuzzle();
            _pipePuzzle.SetUpPipePuzzle(saveData);
            InitializeAbilityType(saveData.AbilityType);
            RegisterPuzzleEvents(_pipePuzzle);
            OnMoveCountUpdated(0, saveData.TotalMoves);

        }



#region Base Overriden Functions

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

        #endregion

        #region Button Callbacks

        public void OnRotateRightClicked()
        {
            _pipePuzzle.RotatePieceRight();
        }

        public void OnRotateLeftClicked()
        {
            _pipePuzzle.RotatePieceLeft();
        }


#endregion

        #region PuzzleManager Event Registration

        void RegisterPuzzleEvents(PipePuzzleManager pipePuzzle)
        {
            // Removing before adding keeps one subscription per handler even if this runs twice.
            pipePuzzle.MoveMade -= OnMoveCountUpdated;
            pipePuzzle.MoveMade += OnMoveCountUpdated;
            pipePuzzle.PuzzleCompleted -= OnPuzzleCompleted;
            pipePuzzle.PuzzleCompleted += OnPuzzleCompleted;
        }

        void UnregisterPuzzleEvents(PipePuzzleManager pipePuzzle)
        {
            pipePuzzle.MoveMade -= OnMoveCountUpdated;
            pipePuzzle.PuzzleCompleted -= OnPuzzleCompleted;
        }
        
        #endregion

        #region Coroutines

        IEnumerator CoroutineHide()
        {
            // Waits for the reverse tween to finish so PuzzleClosed fires only after the view has
            // slid out.
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(ViewTween));
            PuzzleClosedEvent(_pipePuzzle.IsComplete);
        }
        
        #endregion
    }
}
