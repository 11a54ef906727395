// The engine's part for the game: the server stand-in, the settings that point at it, and each
// scene's root objects (see README).
using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;

public static class Scenes
{
	// The program's own classes that each scene holds, read from the code that changes to it.
	public static readonly Dictionary<string, string[]> Classes = new Dictionary<string, string[]>
	{
		{ "MpLogo", new[] { "Logo" } },
		{ "MpTitle", new[] { "Title" } },
		{ "MpLogin", new[] { "LoginBonusRoot" } },
		{ "MpMenu", new[] { "Menu", "MenuSubRoot" } },
		{ "MpEvent", new[] { "EventManager" } },
		{ "MpStage", new[] { "GameSystem", "GameFieldObject" } },
		{ "MpResult", new[] { "ResultRoot" } },
		{ "MpDebugOption", new[] { "DebugOption" } },
	};

	// The singletons the code finds through SingletonMonoBehaviour<T>.Instance and keeps with
	// DontDestroyOnLoad, made with the first scene. ServerClient comes before RootController,
	// whose Awake reads it; MessageData and the other data holders are RootController's own
	// fields. MenuDiverInventory sits under RootController, which adds it as a child.
	public static readonly string[] Persistent =
	{
		"ServerClient", "ServerClientDB", "SoundManager", "PopupManager", "TimeScaleController",
		"GlobalParamObject", "GameSystem", "EventManager", "MenuSystem", "WebFileManager",
		"AndroidUtilManager", "UrlSchemeManager", "AssetFileManager", "RootController", "RootViewController",
	};

	// Scene objects that the code looks up by name: blank placeholders made on the first ask.
	public static readonly string[] Named = { "RootViewCamera", "free_buy", "Panel_Center_Center" };

	// The game's classes by name: a class not yet in the build is named once and skipped.
	static Type Find(string name)
	{
		Type t = Type.GetType(name + ", Game");
		if (t == null)
			Console.WriteLine("player: " + name + " is not in the build");
		return t;
	}

	// Starts the server stand-in, points the game's and the platform's server settings at it,
	// sets the data folder (null: the engine stand-in's default under the home folder) and asks
	// for MpLogo, which loads in the first frame.
	public static StubServer Start(string dataPath)
	{
		EngineHost.Reset();
		if (dataPath != null)
			EngineHost.PersistentDataPath = dataPath;
		if (string.IsNullOrEmpty(EngineHost.ResourcesPath))
			EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		var server = new StubServer(0);
		server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		Gallerex.GALLANO.Settings.ServerURL = server.Url;
		EngineHost.FindMissing = name => Array.IndexOf(Named, name) >= 0 ? EngineHost.Placeholder(name) : null;
		EngineHost.AnimatorParameterSet += Fade;
		EngineHost.SceneLoadRequested += Load;
		Application.LoadLevel("MpLogo");
		return server;
	}

	static void Load(string scene)
	{
		Console.WriteLine("scene: " + scene);
		if (scene == "MpLogo" && GameObject.Find("RootViewController") == null)
			foreach (string name in Persistent)
				Add(name, name == "RootController" ? "MenuDiverInventory" : null);
		var ui = EngineHost.Placeholder("NGUIRoot");
		var cam = new GameObject("NGUICamera");
		cam.transform.SetParent(ui.transform, false);
		cam.AddComponent<Camera>();
		cam.AddComponent<UICamera>();
		string[] names;
		if (Classes.TryGetValue(scene, out names))
			foreach (string name in names)
				Add(name, null);
	}

	// A root object named after the class, holding it as the scene would (its empty serialized
	// fields blank placeholders), with a child holding the second class when one is given.
	static void Add(string name, string child)
	{
		Type t = Find(name);
		if (t == null)
			return;
		var go = EngineHost.Placeholder(name);
		Type c = child == null ? null : Find(child);
		if (c != null)
			EngineHost.AddSceneComponent(EngineHost.Placeholder(child, go.transform), c);
		EngineHost.AddSceneComponent(go, t);
	}

	// The fade's animation controller: "show" off plays the hidden state that RootViewController
	// waits for before it loads the next scene.
	static void Fade(Animator animator, string parameter)
	{
		if (animator.gameObject.name == "Fade" && parameter == "show")
			animator.Play(animator.GetBool("show") ? "fadeShow" : "fadeHide");
	}

	// A tap on the named object, as the engine's input hands it to NGUI: press, release, click.
	public static bool Tap(string name)
	{
		var go = GameObject.Find(name);
		if (go == null)
			return false;
		UICamera.Notify(go, "OnPress", true);
		UICamera.Notify(go, "OnPress", false);
		UICamera.Notify(go, "OnClick", null);
		return true;
	}
}
