// Stand-in for UnityEngine.SceneManagement's SceneManager: the host program rebuilds the named scene on the next frame.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			EngineHost.Post(() =>
			{
				EngineHost.SceneLoader?.Invoke(sceneName);
				op.Complete();
			});
			return op;
		}
	}
}
