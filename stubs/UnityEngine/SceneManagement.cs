// Stand-in for UnityEngine.SceneManagement's SceneManager: the host program rebuilds the named scene on the next frame.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadSceneAsync(string sceneName)
		{
			EngineHost.Post(() => EngineHost.SceneLoader?.Invoke(sceneName));
		}
	}
}
