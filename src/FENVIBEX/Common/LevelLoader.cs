using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Singleton that loads scenes for the game's flow. It sits on the persistent object, so its
	/// coroutines carry on across a single-mode load.
	/// </summary>
	public class LevelLoader : SingletonBehaviour<LevelLoader>
	{
		/// <summary>
		/// Replaces the loaded scenes with sceneName; ends once the new scene is in.
		/// </summary>
		protected IEnumerator CoroutineLoadScene(string sceneName)
		{
			SceneManager.LoadScene(sceneName);
			// The engine swaps the scenes at the end of this frame.
			yield return null;
		}

		/// <summary>
		/// Loads sceneName beside the loaded scenes; ends once it is in.
		/// </summary>
		protected IEnumerator CoroutineAdditiveLoadScene(string sceneName)
		{
			yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
		}
	}
}
