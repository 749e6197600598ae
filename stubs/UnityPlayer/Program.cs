// Stand-in for the Unity player: the start. It holds the scene table (each scene's root objects and their
// components, as the scenes that the first commit does not ship would hold them), loads the first scene,
// runs the frame loop and reads typed input: click PATH, type PATH TEXT, wait SECONDS, dump, quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

public static class UnityPlayer
{
	const float FrameSeconds = 1f / 30f;

	static readonly (string, bool, string[]) EventSystemRoot =
		("EventSystem", false, new[] { "UnityEngine.EventSystems.EventSystem", "UnityEngine.EventSystems.StandaloneInputModule" });

	// Scene name -> its root objects, each with its components (game types named as the scene would hold them).
	static readonly (string scene, (string root, bool persistent, string[] components)[] roots)[] Scenes =
	{
		("NewLoad", new[] {
			("Socket", true, new[] { "Ixvirex.Networking.NetworkManager", "ClientObserver" }),
			EventSystemRoot,
			("Load", false, new[] { "Ixvirex.Tank.UI.V3.Load" }) }),
		("NewLogin", new[] { EventSystemRoot, ("Login", false, new[] { "Ixvirex.Tank.UI.V3.Login" }) }),
		("NewLobby", new[] { EventSystemRoot, ("SceneRoot", false, new string[0]), ("Lobby", false, new[] { "Ixvirex.Tank.UI.V3.Lobby", "Ixvirex.Tank.UI.V3.WaitingProcessManager", "ChatManager" }) }),
		("Transition", new[] { ("Transition", false, new[] { "Transition" }) }),
		("Menu", new[] { ("Menu", false, new[] { "MenuUI" }) }),
		// The Judge (battle server): start it in the folder holding Setting.xml, with --scene Judge.
		("Judge", new[] { ("Socket", true, new[] { "Ixvirex.Networking.NetworkManager", "JudgeStart" }) }),
	};

	// The assets that the scenes' serialized fields name: "Type.field" -> a path under data/Resources.
	static readonly System.Collections.Generic.Dictionary<string, string> SceneAssets = new System.Collections.Generic.Dictionary<string, string>
	{
		{ "Job.PromptCsv", "Csv/Prompt" },
		{ "U_NationSelector.textAsset", "Csv/Nation" },
		{ "MyAccountUI.m_NationTextAsset", "Csv/Nation" },
	};

	static readonly ConcurrentQueue<string> Commands = new ConcurrentQueue<string>();
	static volatile bool inputEnded;

	/// <summary>Gives the engine the scene table and the scenes' assets.</summary>
	public static void RegisterScenes()
	{
		Engine.SceneAsset = (type, field, fieldType) =>
			SceneAssets.TryGetValue(type.Name + "." + field, out var path) ? Resources.Load(path, fieldType) : null;
		foreach (var (scene, roots) in Scenes)
			Engine.RegisterScene(scene, () => Build(roots));
		// The map scenes (S010, ...) hold the level loader.
		foreach (var map in new[] { "S001", "S010", "S011", "S013", "S014", "S015" })
			Engine.RegisterScene(map, () => Build(new[] { ("LevelLoader", false, new[] { "LevelLoader" }) }));
	}

	public static int Main(string[] args)
	{
		RegisterScenes();
		string first = "NewLoad";
		TextReader input = Console.In;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--scene" && i + 1 < args.Length) first = args[++i];
			else input = new StreamReader(args[i]);
		}
		var reader = new Thread(() =>
		{
			string line;
			while ((line = input.ReadLine()) != null) Commands.Enqueue(line);
			inputEnded = true;
		}) { IsBackground = true };
		reader.Start();

		Application.LoadLevel(first);
		return Run();
	}

	static void Build((string root, bool persistent, string[] components)[] roots)
	{
		foreach (var (name, persistent, components) in roots)
		{
			if (persistent && GameObject.Find("/" + name) != null)
				continue;
			var go = new GameObject(name);
			if (persistent)
				UnityEngine.Object.DontDestroyOnLoad(go);
			foreach (var typeName in components)
			{
				var type = System.Type.GetType(typeName + ", Ixvirex") ?? System.Type.GetType(typeName + ", UnityEngine");
				if (type == null)
					Console.WriteLine("player: " + typeName + " is not in the build");
				else
					go.AddComponent(type);
			}
		}
	}

	static int Run()
	{
		var clock = Stopwatch.StartNew();
		double waitUntil = 0;
		while (true)
		{
			if (clock.Elapsed.TotalSeconds >= waitUntil)
			{
				if (Commands.TryDequeue(out var line))
				{
					if (line.Trim() == "quit") return 0;
					if (line.Trim().StartsWith("wait "))
						waitUntil = clock.Elapsed.TotalSeconds + double.Parse(line.Trim().Substring(5), System.Globalization.CultureInfo.InvariantCulture);
					else
						Execute(line);
					continue;
				}
				if (inputEnded || Engine.QuitRequested) return 0;
			}
			var start = clock.Elapsed.TotalSeconds;
			Engine.Tick(FrameSeconds);
			var left = FrameSeconds - (clock.Elapsed.TotalSeconds - start);
			if (left > 0) Thread.Sleep(TimeSpan.FromSeconds(left));
		}
	}

	/// <summary>Runs one typed command: click PATH, type PATH TEXT or dump.</summary>
	public static void Execute(string line)
	{
		var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0 || parts[0].StartsWith("#")) return;
		switch (parts[0])
		{
			case "dump": Dump(); break;
			case "click": Click(string.Join(" ", parts, 1, parts.Length - 1)); break;
			case "type": TypeText(parts[1], parts.Length > 2 ? parts[2] : ""); break;
			default: Console.WriteLine("player: unknown command " + parts[0]); break;
		}
	}

	static GameObject Target(string path)
	{
		var go = Engine.FindByPath(path);
		if (go == null) Console.WriteLine("player: no object at " + path);
		return go;
	}

	static void Click(string path)
	{
		var go = Target(path);
		if (go == null) return;
		ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	static void TypeText(string path, string text)
	{
		var go = Target(path);
		if (go == null) return;
		foreach (var handler in go.GetComponents<ITypeTextHandler>())
			handler.OnTypeText(text);
	}

	static void Dump()
	{
		foreach (var root in Engine.Roots())
			Dump(root.transform, "");
	}

	static void Dump(Transform t, string indent)
	{
		var text = "";
		foreach (var c in t.GetComponents<Component>())
		{
			var prop = c == null ? null : c.GetType().GetProperty("text") ?? c.GetType().GetProperty("Text");
			if (prop != null && prop.PropertyType == typeof(string)) text += " \"" + prop.GetValue(c) + "\"";
		}
		Console.WriteLine(indent + t.name + (t.gameObject.activeSelf ? "" : " (hidden)") + text);
		for (int i = 0; i < t.childCount; i++)
			Dump(t.GetChild(i), indent + "  ");
	}
}
