// Stand-in for the engine's SceneManager (UnityEngine.SceneManagement): scene loads carried out at the end of the frame by the host's scene builder.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		readonly string m_Name;
		internal Scene(string name) { m_Name = name; }
		public string name { get { return m_Name ?? ""; } }
	}

	public static class SceneManager
	{
		internal static string s_Active = "";

		public static Scene GetActiveScene() { return new Scene(s_Active); }

		// Single: at the end of the frame every root object not kept is destroyed, the scene becomes active, then the host builds it.
		public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName, LoadSceneMode.Single, null); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.RequestLoad(sceneName, mode, op);
			return op;
		}
	}
}
