/*
 * Drives scene transitions around a game session as coroutines on the loader singleton. Static
 * entry points fetch the instance, do nothing if it is not a MoM_LevelLoader, and start a
 * coroutine. That coroutine may play a cutscene and poll each frame until it completes, then
 * either starts the game or returns to the title screen. Both exit paths close the message log,
 * load the title scene, unload runtime database assets, reset the serializer and free unused
 * assets, in that order.
 */
using System;
using System.Collections;
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class MoM_LevelLoader : LevelLoader
	{
        public static void EndGame(Cutscene cutscene)
		{
			MoM_LevelLoader loader = s_instance as MoM_LevelLoader;
			if (loader != null)
				loader.StartCoroutine(loader.CoroutineLoadEndGame(cutscene));
		}

		public static void QuitToTitlescreen()
		{
			MoM_LevelLoader loader = s_instance as MoM_LevelLoader;
			if (loader != null)
				loader.StartCoroutine(loader.CoroutineQuitToTitlescreen());
		}

        /// <summary>
        /// When a cutscene is wanted, its scene is loaded additively before the target scene. A
        /// frame is yielded after each load, then unused assets are released and a collection is
        /// forced.
        /// </summary>
        public IEnumerator CoroutinePreloadGame(string sceneToLoad, bool showCutscene, Cutscene cutsceneID)
        {
            if (showCutscene)
            {
                yield return StartCoroutine(CoroutineAdditiveLoadScene(MoM_Globals.SCENE_NAME_CUTSCENE));

                yield return null;
            }

            yield return StartCoroutine(CoroutineAdditiveLoadScene(sceneToLoad));
            yield return null;

            yield return Resources.UnloadUnusedAssets();
            GC.Collect();
            yield return null;
        }

        public static void BeginGame(bool showCutscene, Cutscene cutsceneID)
        {
            MoM_LevelLoader loader = s_instance as MoM_LevelLoader;
            if (loader != null)
                loader.StartCoroutine(loader.CoroutineBeginGame(showCutscene, cutsceneID));
        }

        public IEnumerator CoroutineBeginGame(bool showCutscene, Cutscene cutsceneID)
        {
            if (showCutscene)
            {
                MoM_AudioController.StopAmbient();
                MoM_CutsceneController.HalfTransitionAndPlay(cutsceneID, true);

                // Checked once per frame; the coroutine keeps waiting for as long as the cutscene
                // does not report completion.
                while (!CutsceneController.CutsceneCompleted)
                {
                    yield return null;
                }

                // Removes the cutscene controller's object 0.1 seconds later, before the game is
                // started.
                Destroy(CutsceneController.Instance.gameObject, 0.1f);
            }

            GameController.StartGame();
        }

		private IEnumerator CoroutineLoadEndGame(Cutscene cutsceneID)
		{
            MoM_AudioController.StopAmbient();
			yield return StartCoroutine(CoroutineAdditiveLoadScene(MoM_Globals.SCENE_NAME_CUTSCENE));

			// Uses a full transition, unlike the half transition used when a game begins.
			MoM_CutsceneController.FullTransitionAndPlay(cutsceneID, false);

			while (!CutsceneController.CutsceneCompleted)
			{
				yield return null;
			}

            // Flushed before closing so buffered entries are written out.
            MasterMessageCache.FlushLogStream();
            MasterMessageCache.CloseLogStream();

			MoM_AudioController.StopAmbient();
			yield return StartCoroutine(CoroutineLoadScene(MoM_Globals.SCENE_NAME_TITLESCREEN));

            // One frame passes after the title scene loads before runtime assets are unloaded and
            // the serializer reset.
            yield return null;

			MoMDBManager.DB.UnloadRuntimeAssets();
			GameSerializer.Reset();

            yield return Resources.UnloadUnusedAssets();
            GC.Collect();
		}

        /// <summary>
        /// Same teardown as the end-game path, without loading or playing a cutscene.
        /// </summary>
        private IEnumerator CoroutineQuitToTitlescreen()
        {
            MasterMessageCache.FlushLogStream();
            MasterMessageCache.CloseLogStream();

			MoM_AudioController.StopAmbient();
			yield return StartCoroutine(CoroutineLoadScene(MoM_Globals.SCENE_NAME_TITLESCREEN));

            yield return null;

			MoMDBManager.DB.UnloadRuntimeAssets();
			GameSerializer.Reset();

            yield return Resources.UnloadUnusedAssets();
            GC.Collect();
        }
	}
}
