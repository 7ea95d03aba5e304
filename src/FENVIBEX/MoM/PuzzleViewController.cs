/*
 * Opens one puzzle view at a time as a child of this singleton. Each static Start method returns
 * silently when no instance exists; otherwise it hides the game view and calls the matching Impl
 * method, which stores the close callback, clears puzzleClosed, adds the prefab as a child, builds
 * and shows the view, records it as CurrentPuzzle and subscribes OnPuzzleClosed. When the view
 * raises PuzzleClosed, OnPuzzleClosed shows the game view again, invokes the stored callback once
 * and destroys the view. _callback, puzzleClosed and CurrentPuzzle are shared by all puzzle kinds,
 * so starting a puzzle while another is open replaces the earlier callback.
 */
using UnityEngine;

namespace FENVIBEX.MoM
{
    /// <summary>
    /// Singleton behaviour that controls displaying puzzles
    /// </summary>
    public class PuzzleViewController : SingletonBehaviour<PuzzleViewController>
    {
        
        /// <summary>
        /// Reference to the picture puzzle display prefab
        /// </summary>
        public GameObject PicturePuzzlePrefab;

        /// <summary>
        /// Reference to the code puzzle display prefab
        /// </summary>
        public GameObject CodePuzzlePrefab;

        /// <summary>
        /// Reference to the lock puzzle display prefab
        /// </summary>
        public GameObject LockPuzzlePrefab;

        /// <summary>
        /// Reference to the tower puzzle display prefab
        /// </summary>
        public GameObject TowerPuzzlePrefab;

        /// <summary>
        /// Reference to the pipe puzzle prefab.
        /// </summary>
        public GameObject PipePuzzlePrefab;

        /// <summary>
        /// Prefab added as a child by ImplCreateRotatePuzzle; it must carry a RotatePuzzleView.
        /// </summary>
        public GameObject RotatePuzzlePrefab;

        /// <summary>
        /// Currently displayed puzzle 
        /// </summary>
        public PuzzleViewBase CurrentPuzzle;

        /// <summary>
        /// Reset to false by each Impl method and set true on the first close, so further
        /// PuzzleClosed events are ignored until another puzzle starts.
        /// </summary>
        bool puzzleClosed;

        /// <summary>
        /// The single pending close callback; OnPuzzleClosed clears it before invoking it.
        /// </summary>
        PuzzleClosedDelegate _callback;

        /// <summary>
        /// finished carries the completed flag raised by the puzzle view.
        /// </summary>
        public delegate void PuzzleClosedDelegate(bool finished);

        /// <summary>
        /// Nothing to set up; puzzles are created on demand by the Start methods.
        /// </summary>
        protected override void Initialize()
        {
        }

        /// <summary>
        /// Cleanup references to puzzle prefabs
        /// </summary>
        protected override void Shutdown()
        {
            // Detaches from the open view so its later PuzzleClosed events no longer reach this
            // controller, then drops the prefab references.
            if (CurrentPuzzle != null)
            {
                CurrentPuzzle.PuzzleClosed -= OnPuzzleClosed;
            }

            if (PicturePuzzlePrefab != null)
            {
                PicturePuzzlePrefab = null;
            }

            if (CodePuzzlePrefab != null)
            {
                CodePuzzlePrefab = null;
            }

            if (LockPuzzlePrefab != null)
            {
                LockPuzzlePrefab = null;
            }

            if (TowerPuzzlePrefab != null)
            {
                TowerPuzzlePrefab = null;
            }

            if (PipePuzzlePrefab != null)
            {
                PipePuzzlePrefab = null;
            }

            if (RotatePuzzlePrefab != null)
            {
                RotatePuzzlePrefab = null;
            }

            base.Shutdown();
        }


        #region Public Static methods

        //NOTE: These static functions are only checking the singleton instance in case someone checked in something in a face and didn't check in the singleton instance
        public static bool IsVisible
        {
            // True only between a successful Impl call and the matching OnPuzzleClosed, which
            // clears CurrentPuzzle.
            get
            {
                var instance = s_instance as PuzzleViewController;
                return instance != null && instance.CurrentPuzzle != null;
            }
        }

        /// <summary>
        /// Starts a picture puzzle.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="callbackPuzzleClosed">Callback puzzle closed.</param>
        public static void StartPicturePuzzle(PicturePuzzleManager.PuzzleSlideData data, PuzzleViewController.PuzzleClosedDelegate callbackPuzzleClosed)
        {
            var instance = s_instance as PuzzleViewController;
            // With no instance the call returns without hiding the game view and the callback is
            // never invoked; the other Start methods behave the same.
            if (instance == null)
            {
                return;
            }
            // The game view is hidden before the puzzle is built and is shown again only by
            // OnPuzzleClosed.
            MoM_GameViewManager.Hide(true);

            instance.ImplCreatePicturePuzzle(data, callbackPuzzleClosed);

        }

        /// <summary>
        /// Starts a lock puzzle.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="callbackPuzzleClosed">Callback puzzle closed.</param>
        public static void StartLockPuzzle(LockPuzzleManager.LockPuzzleData data, PuzzleViewController.PuzzleClosedDelegate callbackPuzzleClosed)
        {
            var instance = s_instance as PuzzleViewController;
            if (instance == null)
            {
                return;
            }
            MoM_GameViewManager.Hide(true);
            instance.ImplCreateLockPuzzle(data, callbackPuzzleClosed);

        }

        /// <summary>
        /// Starts a code puzzle.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="callbackPuzzleClosed">Callback puzzle closed.</param>
        public static void StartCodePuzzle(CodePuzzleManager.CodePuzzleData data, PuzzleViewController.PuzzleClosedDelegate callbackPuzzleClosed)
        {
            var instance = s_instance as PuzzleViewController;
            if (instance == null)
            {
                return;
            }
            MoM_GameViewManager.Hide(true);

            instance.ImplCreateCodePuzzle(data, callbackPuzzleClosed);

        }

        /// <summary>
        /// Starts a tower puzzle.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="callbackPuzzleClosed">Callback puzzle closed.</param>
        public static void StartTowerPuzzle(TowerPuzzleManager.PuzzleTowerData data, PuzzleViewController.PuzzleClosedDelegate callbackPuzzleClosed)
        {
            var instance = s_instance as PuzzleViewController;
            if (instance == null)
            {
                return;
            }
            MoM_GameViewManager.Hide(true);

            instance.ImplCreateTowerPuzzle(data, callbackPuzzleClosed);

        }

        /// <summary>
        /// Starts a pipe puzzle.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="callbackPuzzleClosed">Callback puzzle closed.</param>
        public static void StartPipePuzzle(PipePuzzleManager.PuzzlePipeData data, PuzzleViewController.PuzzleClosedDelegate callbackPuzzleClosed)
        {
            var instance = s_instance as PuzzleViewController;
            if (instance == null)
            {
                return;
            }
            MoM_GameViewManager.Hide(true);

            instance.ImplCreatePipePuzzle(data, callbackPuzzleClosed);
        }

        public static void StartRotatePuzzle(RotatePuzzleManager.RotatePuzzleData data, PuzzleViewController.PuzzleClosedDelegate callbackPuzzleClosed)
        {
            var instance = s_instance as PuzzleViewController;
            if (instance == null)
            {
                return;
            }
            MoM_GameViewManager.Hide(true);

            instance.ImplCreateRotatePuzzle(data, callbackPuzzleClosed);
        }
        #endregion

        #region Private member Funcions

        void ImplCreatePicturePuzzle(PicturePuzzleManager.PuzzleSlideData saveData, PuzzleViewController.PuzzleClosedDelegate callbackPuzzleClosed)
        {
            // The callback is stored and puzzleClosed reset before the prefab is checked, so if
            // the prefab lacks a PicturePuzzleView the new child stays in place, the callback
            // waits unsubscribed and CurrentPuzzle keeps its old value.
            _callback = callbackPuzzleClosed;
            puzzleClosed = false;

            GameObject go = NGUITools.AddChild(gameObject, PicturePuzzlePrefab);
            PicturePuzzleView puzzle = go.GetComponent<PicturePuzzleView>();
            if (puzzle == null)
            {
                return;
            }
            puzzle.CreatePicturePuzzle(saveData);
            // Show runs before CurrentPuzzle is set, so IsVisible reports false during creation
            // and Show.
            puzzle.Show();

            CurrentPuzzle = puzzle;
            // Removing first keeps one subscription even if the same view is registered again.
            CurrentPuzzle.PuzzleClosed -= OnPuzzleClosed;
            CurrentPuzzle.PuzzleClosed += OnPuzzleClosed;
     
        }

        /// <summary>
        /// Same sequence as ImplCreatePicturePuzzle, using LockPuzzlePrefab and LockPuzzleView.
        /// </summary>
        void ImplCreateLockPuzzle(LockPuzzleManager.LockPuzzleData saveData, PuzzleViewController.PuzzleClosedDelegate callbackPuzzleClosed)
        {
            _callback = callbackPuzzleClosed;
            puzzleClosed = false;

            GameObject go = NGUITools.AddChild(gameObject, LockPuzzlePrefab);
            LockPuzzleView puzzle = go.GetComponent<LockPuzzleView>();
            if (puzzle == null)
            {
                return;
            }
            puzzle.CreateLockPuzzle(saveData);
            puzzle.Show();

            CurrentPuzzle = puzzle;
            CurrentPuzzle.PuzzleClosed -= OnPuzzleClosed;
            CurrentPuzzle.PuzzleClosed += OnPuzzleClosed;

        }


        /// <summary>
        /// Same sequence as ImplCreatePicturePuzzle, using CodePuzzlePrefab and CodePuzzleView,
        /// plus a layer change.
        /// </summary>
        void ImplCreateCodePuzzle(CodePuzzleManager.CodePuzzleData saveData, PuzzleViewController.PuzzleClosedDelegate callbackPuzzleClosed)
        {
            _callback = callbackPuzzleClosed;
            puzzleClosed = false;

            GameObject go = NGUITools.AddChild(gameObject, CodePuzzlePrefab);
            CodePuzzleView puzzle = go.GetComponent<CodePuzzleView>();
            if (puzzle == null)
            {
                return;
            }
            // Only the code puzzle's root object is moved to the PuzzleUI layer here; setting
            // layer does not change its children.
            puzzle.gameObject.layer = LayerMask.NameToLayer("PuzzleUI");
            puzzle.CreateCodePuzzle(saveData);
            puzzle.Show();

            CurrentPuzzle = puzzle;
            CurrentPuzzle.PuzzleClosed -= OnPuzzleClosed;
            CurrentPuzzle.PuzzleClosed += OnPuzzleClosed;

        }

        /// <summary>
        /// Same sequence as ImplCreatePicturePuzzle, using TowerPuzzlePrefab and TowerPuzzleView.
        /// </summary>
        void ImplCreateTowerPuzzle(TowerPuzzleManager.PuzzleTowerData saveData, PuzzleViewController.PuzzleClosedDelegate callbackPuzzleClosed)
        {
            _callback = callbackPuzzleClosed;
            puzzleClosed = false;

            GameObject go = NGUITools.AddChild(gameObject, TowerPuzzlePrefab);
            TowerPuzzleView puzzle = go.GetComponent<TowerPuzzleView>();
            if (puzzle == null)
            {
                return;
            }
            puzzle.CreateTowerPuzzle(saveData);
            puzzle.Show();

            CurrentPuzzle = puzzle;
            CurrentPuzzle.PuzzleClosed -= OnPuzzleClosed;
            CurrentPuzzle.PuzzleClosed += OnPuzzleClosed;

        }

        /// <summary>
        /// Same sequence as ImplCreatePicturePuzzle, using PipePuzzlePrefab and PipePuzzleView.
        /// </summary>
        void ImplCreatePipePuzzle(PipePuzzleManager.PuzzlePipeData saveData, PuzzleViewController.PuzzleClosedDelegate callbackPuzzleClosed)
        {
            _callback = callbackPuzzleClosed;
            puzzleClosed = false;

            GameObject go = NGUITools.AddChild(gameObject, PipePuzzlePrefab);
            PipePuzzleView puzzle = go.GetComponent<PipePuzzleView>();
            if (puzzle == null)
            {
                return;
            }
            puzzle.CreatePipePuzzle(saveData);
            puzzle.Show();

            CurrentPuzzle = puzzle;
            CurrentPuzzle.PuzzleClosed -= OnPuzzleClosed;
            CurrentPuzzle.PuzzleClosed += OnPuzzleClosed;
        }

        /// <summary>
        /// Same sequence as ImplCreatePicturePuzzle, using RotatePuzzlePrefab and RotatePuzzleView.
        /// </summary>
        void ImplCreateRotatePuzzle(RotatePuzzleManager.RotatePuzzleData saveData, PuzzleViewController.PuzzleClosedDelegate callbackPuzzleClosed)
        {
            _callback = callbackPuzzleClosed;
            puzzleClosed = false;

            GameObject go = NGUITools.AddChild(gameObject, RotatePuzzlePrefab);
            RotatePuzzleView puzzle = go.GetComponent<RotatePuzzleView>();
            if (puzzle == null)
            {
                return;
            }
            puzzle.CreateRotatePuzzle(saveData);
            puzzle.Show();

            CurrentPuzzle = puzzle;
            CurrentPuzzle.PuzzleClosed -= OnPuzzleClosed;
            CurrentPuzzle.PuzzleClosed += OnPuzzleClosed;
        }
        #endregion

        /// <summary>
        /// Restores the game view, reports the result, then destroys the puzzle. The callback runs
        /// before destruction, so it can still look at CurrentPuzzle; a puzzle it starts keeps its
        /// own callback and view.
        /// </summary>
        public void OnPuzzleClosed(bool completed)
        {
            if (!puzzleClosed) //hacky, fixed pieces do not tween back to their original position if the puzzle was skipped, check this to prevent the callback from being invoked twice
            {
                // The game view returns before the callback runs, so a callback that starts
                // another puzzle hides it again through the Start method.
                MoM_GameViewManager.Show(true);

                // State is copied to locals and cleared before the callback, because a callback
                // that starts a new puzzle overwrites _callback, puzzleClosed and CurrentPuzzle;
                // clearing afterwards would wipe the new puzzle's state.
                PuzzleClosedDelegate callback = _callback;
                PuzzleViewBase closedPuzzle = CurrentPuzzle;
                _callback = null;
                puzzleClosed = true;

                if (callback != null)
                {
                    callback(completed);
                }

                // Destroys the closed view even if the callback replaced CurrentPuzzle; Unity
                // removes it at the end of the frame.
                Destroy(closedPuzzle.gameObject);
                // Example: if the callback started a pipe puzzle, CurrentPuzzle now holds the new
                // view and is kept, so IsVisible stays true.
                if (CurrentPuzzle == closedPuzzle)
                {
                    CurrentPuzzle = null;
                }

            }
          
        }
	}
}
