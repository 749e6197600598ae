// Stand-in for Unity: UnityEngine.SceneManagement (the game names the namespace; scenes load through Application.LoadLevel).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = Application.loadedLevelName }; }
		public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }
	}
}
