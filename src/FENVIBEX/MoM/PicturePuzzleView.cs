/*
 * Hosts a picture puzzle inside a view that slides in and out. CreatePicturePuzzle picks one of
 * three grid prefabs from the saved puzzle type, parents it under the view tween, initializes and
 * configures it, then subscribes the base class handlers to its move and completion events.
 * OnDestroy removes those subscriptions. Show plays the view tween forward. Hide plays it in
 * reverse in a coroutine and afterwards raises the closed event with whether the puzzle was
 * solved.
 */
using System.Collections;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class PicturePuzzleView : PuzzleViewBase
    {
        public GameObject PicturePuzzle3x3Prefab;
        public GameObject PicturePuzzle3x2Prefab;
        public GameObject PicturePuzzle4x2Prefab;

        public TweenPosition ViewTween;
        private PicturePuzzleManager _picturePuzzle;


        private void OnDestroy()
        {
            if (_picturePuzzle != null)
            {
                UnregisterPuzzleEvents(_picturePuzzle);
            }
        }


        /// <summary>
        /// Builds the grid that matches saveData.PuzzleType, places it in the view and hooks up its
        /// events. A PuzzleType outside the three handled cases leaves newPuzzle null and reaches
        /// the warning below.
        /// </summary>
        public void CreatePicturePuzzle(PicturePuzzleManager.PuzzleSlideData saveData)
        {
            GameObject newPuzzle = null;

            // With no save data, no puzzle is created and _picturePuzzle stays null, which
            // CoroutineHide reports as not solved.
            if (saveData == null)
            {
                DebugBehaviour.LogError("SlidePuzzle has no save data - Missing database entry?");
                return;
            }

            switch (saveData.PuzzleType)
            {
                case PicturePuzzleManager.PicturePuzzleType.Puzzle3x3:
                    newPuzzle = Instantiate(PicturePuzzle3x3Prefab);
                    break;
                case PicturePuzzleManager.PicturePuzzleType.Puzzle3x2:
                    newPuzzle = Instantiate(PicturePuzzle3x2Prefab);
                    break;
                case PicturePuzzleManager.PicturePuzzleType.Puzzle4x2:
                    newPuzzle = Instantiate(PicturePuzzle4x2Prefab);
                    break;
            }

            if (newPuzzle == null)
            {
                Debug.LogWarning("NewPuzzle is Null");
                return;
            }

            _picturePuzzle = newPuzzle.GetComponent<PicturePuzzleManager>();
            // Parenting under the ViewTween transform makes the puzzle move with the view's show
            // and hide tweens. Local position and scale are reset so it sits centred and unscaled
            // inside it.
            _picturePuzzle.transform.parent = ViewTween.transform;
            _picturePuzzle.transform.localPosition = Vector3.zero;
            _picturePuzzle.transform.localScale = Vector3.one;
            _picturePuzzle.InitializePuzzle();
            _picturePuzzle.SetUpPicturePuzzle(saveData);

            this.InitializeAbilityType(saveData.AbilityType);

            RegisterPuzzleEvents(_picturePuzzle);
            // Seeds the move display with zero moves for this session and the stored running
            // total.
            OnMoveCountUpdated(0, saveData.TotalMoves);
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

        #region Events
        /// <summary>
        /// Each handler is removed before it is added, so a repeated call still leaves exactly one
        /// subscription per event.
        /// </summary>
        private void RegisterPuzzleEvents(PicturePuzzleManager picturePuzzle)
        {
            picturePuzzle.MoveMade -= OnMoveCountUpdated;
            picturePuzzle.MoveMade += OnMoveCountUpdated;
            picturePuzzle.PuzzleCompleted -= OnPuzzleCompleted;
            picturePuzzle.PuzzleCompleted += OnPuzzleCompleted;
        }

        private void UnregisterPuzzleEvents(PicturePuzzleManager picturePuzzle)
        {
            picturePuzzle.MoveMade -= OnMoveCountUpdated;
            picturePuzzle.PuzzleCompleted -= OnPuzzleCompleted;
        }
        #endregion

        private IEnumerator CoroutineHide()
        {
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(ViewTween));
            // Runs only after the reverse tween has finished.
            PuzzleClosedEvent(_picturePuzzle != null && _picturePuzzle.IsComplete);

        }

    }
}
