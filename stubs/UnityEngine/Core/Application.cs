// Stand-in for Unity: Application, Screen, Input, SystemInfo, QualitySettings, Handheld and RuntimePlatform (the player's state; input set by the player).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		/// <summary>
		/// platform is always Android here, whatever machine runs the code.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath { get { return Directory.CreateDirectory(Path.Combine(Engine.PlayerDataPath, "Data")).FullName; } }

		public static void LoadLevel(string name) { Engine.RequestScene(name, false, null); }
		public static void LoadLevel(int index) { LoadLevel(SceneName(index)); }
		public static void LoadLevelAdditive(string name) { Engine.RequestScene(name, true, null); }
		public static AsyncOperation LoadLevelAsync(string name) { return LoadAsync(name, false); }
		public static AsyncOperation LoadLevelAsync(int index) { return LoadAsync(SceneName(index), false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return LoadAsync(name, true); }

		static string SceneName(int index) { return index >= 0 && index < Engine.SceneNames.Count ? Engine.SceneNames[index] : "#" + index; }

		static AsyncOperation LoadAsync(string name, bool additive)
		{
			AsyncOperation operation = new AsyncOperation();
			Engine.RequestScene(name, additive, operation);
			return operation;
		}

		public static void Quit() { Engine.QuitRequested = true; }
		/// <summary>
		/// Unity opens the address in the system browser; here it is only written to the console.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		/// <summary>
		/// dpi here, like SystemInfo.systemMemorySize, is a fixed number, unlike Unity, which reads
		/// it from the device.
		/// </summary>
		public static float dpi { get { return 160f; } }
	}

	/// <summary>Input as plain state: the player presses keys (Press) and sets the mouse and touches; a press shows as down for one frame and up two frames later,
	/// or, pressed for some seconds, stays held until that time of the game clock.</summary>
	public static class Input
	{
		static HashSet<KeyCode> down = new HashSet<KeyCode>();
		static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, float> holding = new Dictionary<KeyCode, float>();

		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static bool GetKey(KeyCode key) { return down.Contains(key) || held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		public static void Press(KeyCode key, float seconds = 0f) { down.Add(key); if (seconds > 0f) holding[key] = Time.time + seconds; }

		internal static void EndFrame()
		{
			foreach (KeyCode key in holding.Where(hold => hold.Value <= Time.time).Select(hold => hold.Key).ToArray()) holding.Remove(key);
			HashSet<KeyCode> next = new HashSet<KeyCode>(down);
			next.UnionWith(holding.Keys);
			up = held;
			up.ExceptWith(next);
			held = next;
			down = new HashSet<KeyCode>();
		}
	}

	public static class SystemInfo
	{
		public static int systemMemorySize { get { return 2048; } }
	}

	public static class QualitySettings
	{
		static int level = 2;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
	}

	public static class Handheld
	{
		public static void Vibrate() { Engine.Trace("vibrate"); }
	}
}
