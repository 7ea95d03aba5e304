/*
 * Plays a cutscene by loading a prefab from Resources and adding it as a child of UIRoot, then
 * starting CutsceneAudio. The prefab path is the base path plus the cutscene enum's name. Taps
 * move through two steps: the first arms a skip state, and the second stops the audio and every
 * coroutine and marks the cutscene completed. Static entry points reach the running object through
 * the singleton's s_instance.
 */
using UnityEngine;
using System;
using System.Collections;
using FENVIBEX.MoM;

namespace FENVIBEX.Common
{
    public class CutsceneController : SingletonBehaviour<CutsceneController>
    {
        public UIPanel UIRoot;
        public CutsceneAudio CutsceneAudio;

        /// <summary>
        /// Reset to false at the start of each play and set only by OnExitCutscene. It stays false
        /// if loading stops early.
        /// </summary>
        protected bool _cutsceneCompleted = false;
        protected bool _showingSkip = false;

        #region Paths

        protected const string kBaseResourcePath = "";

        #endregion

        public static CutsceneController Instance
        {
            get
            {
                return s_instance as CutsceneController;
            }
        }

        public static bool CutsceneCompleted
        {
            get
            {
                var instance = s_instance as CutsceneController;
                return instance._cutsceneCompleted;
            }
        }

        #region Public methods

        /// <summary>
        /// Does nothing when no controller instance exists. The cutscene itself runs as a coroutine
        /// on that instance.
        /// </summary>
        public static void HalfTransitionAndPlay(Cutscene cutsceneID)
        {
            var instance = s_instance as CutsceneController;
            if (instance != null)
            {
                instance.StartCoroutine(instance.CoroutinePlayCutscene(cutsceneID));
            }
        }

        protected IEnumerator CoroutinePlayCutscene(Cutscene cutsceneID)
        {
            _cutsceneCompleted = false;
            _showingSkip = false;

            string prefabResourcePath = GetPrefabResourcePathForCutscene(cutsceneID);
            // An empty path or a missing prefab ends the coroutine before anything is added or
            // played.
            if (prefabResourcePath == String.Empty)
                yield break;

            GameObject newPrefab = Resources.Load<GameObject>(prefabResourcePath);
            if (newPrefab == null)
                yield break;

            NGUITools.AddChild(this.UIRoot.gameObject, newPrefab);

            // Plays whatever clip CutsceneAudio already holds; this coroutine assigns none.
            this.CutsceneAudio.Play();

            yield return null;
        }

        // Get prefab path for a given cutscene
        public static string GetPrefabResourcePathForCutscene(Cutscene cutsceneToLoad)
        {
            // The enum member's name forms the resource path, so each Cutscene member needs a
            // matching prefab name under Resources.
            string path = kBaseResourcePath + cutsceneToLoad.ToString();
            return path;
        }

        public virtual void OnCutsceneTapped()
        {
            // Two taps are needed to leave: the first only sets _showingSkip, and the second calls
            // OnExitCutscene.
            if (_showingSkip)
                OnExitCutscene();
            else
                _showingSkip = true;
        }

        #endregion

        #region Private methods

        protected override void Initialize()
        {
        }

        protected virtual void OnExitCutscene()
        {
            this.CutsceneAudio.Stop();

            // Stops any cutscene coroutine still in progress on this behaviour before the cutscene
            // is marked completed.
            base.StopAllCoroutines();
            _cutsceneCompleted = true;
        }

        #endregion
    }
}
