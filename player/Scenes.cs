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
	static readonly Dictionary<string, Type[]> Classes = new Dictionary<string, Type[]>
	{
		{ "MpLogo", new[] { typeof(Logo) } },
		{ "MpTitle", new[] { typeof(Title) } },
		{ "MpLogin", new[] { typeof(LoginBonusRoot) } },
		{ "MpMenu", new[] { typeof(Menu), typeof(MenuSubRoot) } },
		{ "MpEvent", new[] { typeof(EventManager) } },
		{ "MpStage", new[] { typeof(GameSystem), typeof(GameFieldObject) } },
		{ "MpResult", new[] { typeof(ResultRoot) } },
		{ "MpDebugOption", new[] { typeof(DebugOption) } },
	};

	// The singletons the code finds through SingletonMonoBehaviour<T>.Instance, made with the first
	// scene, one object each, named after its first class; the object's first class keeps it
	// with DontDestroyOnLoad, the others ride along. ServerClient comes before RootController,
	// whose Awake reads it; MessageData and the other data holders are RootController's own
	// fields.
	static readonly Type[][] Persistent =
	{
		new[] { typeof(ServerClient), typeof(ServerClientDB) },
		new[] { typeof(SoundManager) },
		new[] { typeof(TimeScaleController) },
		new[] { typeof(GlobalParamObject) },
		new[] { typeof(GameSystem) },
		new[] { typeof(EventManager) },
		new[] { typeof(MenuSystem), typeof(PopupManager) },
		new[] { typeof(WebFileManager), typeof(AssetFileManager) },
		new[] { typeof(AndroidUtilManager), typeof(UrlSchemeManager) },
		new[] { typeof(RootController) },
		new[] { typeof(RootViewController) },
	};

	// Objects that hold a child of their own class, as the code adds it (NGUITools.AddChild).
	static readonly Dictionary<Type, Type> Children = new Dictionary<Type, Type> { { typeof(RootController), typeof(MenuDiverInventory) } };

	// Classes whose references the code sets itself (GameFieldObject.Initialize and Start fill
	// GameSystem's): their objects are plain, with no placeholders.
	static readonly Type[] Plain = { typeof(GameSystem) };

	// Scene objects that the code looks up by name (GameObject.Find): blank placeholders made on
	// the first ask, their children too ("menu_sub_root/scroll_side").
	static readonly string[] Named =
	{
		"RootViewCamera", "free_buy", "Panel_Center_Center", "menu_sub_root", "TopInfo",
		"Label_AppVersion", "Label_TutorialSkip", "Label_MessageSkip", "Label_Ab", "Label_IsCompleteFirstDL",
		"CameraCalc", "RootGameObject", "FirstMask", "Panel_Top", "Panel_TopBottom", "Panel_Bottom",
		"Panel_BottomLeft", "Panel_Over_Mask", "Anchor_Top", "Anchor_Center", "Anchor_Bottom",
	};

	// The player's start: a fresh engine, the data folder (null: the engine stand-in's default under
	// the home folder), the server stand-in with the settings pointed at it, then the scenes.
	public static StubServer Start(string dataPath)
	{
		EngineHost.Reset();
		if (dataPath != null)
			EngineHost.PersistentDataPath = dataPath;
		var server = new StubServer(0);
		server.Start();
		PointAt(server.Url);
		Begin();
		return server;
	}

	// The game's server setting and the platform's.
	public static void PointAt(string url)
	{
		ServerClient.ServerURL = url;
		Gallerex.GALLANO.Settings.ServerURL = url;
	}

	// The engine's part on a fresh engine: the scenes' objects as each loads, the objects found by
	// name, the fade, and MpLogo asked for, which loads in the first frame.
	public static void Begin()
	{
		if (string.IsNullOrEmpty(EngineHost.ResourcesPath))
			EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		EngineHost.FindMissing = FindNamed;
		EngineHost.AnimatorParameterSet += Fade;
		EngineHost.SceneLoadRequested += Load;
		Application.LoadLevel("MpLogo");
	}

	static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

	static GameObject FindNamed(string path)
	{
		string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
		if (Array.IndexOf(Named, parts[0]) < 0)
			return null;
		GameObject root;
		if (!named.TryGetValue(parts[0], out root) || root == null)
			named[parts[0]] = root = EngineHost.Placeholder(parts[0]);
		return parts.Length == 1 ? root : root.transform.Find(parts[1])?.gameObject;
	}

	static void Load(string scene)
	{
		Console.WriteLine("scene: " + scene);
		if (scene == "MpLogo" && SingletonMonoBehaviour<RootViewController>.Instance == null)
			foreach (Type[] types in Persistent)
				Add(types);
		var ui = EngineHost.Placeholder("NGUIRoot");
		var cam = new GameObject("NGUICamera");
		cam.transform.SetParent(ui.transform, false);
		cam.AddComponent<Camera>();
		cam.AddComponent<UICamera>();
		Type[] classes;
		if (Classes.TryGetValue(scene, out classes))
			foreach (Type t in classes)
				Add(t);
	}

	// A root object named after the first class, holding the classes as the scene would (their
	// empty serialized fields blank placeholders, unless the object is plain), the child's class
	// first.
	static void Add(params Type[] types)
	{
		bool plain = Array.IndexOf(Plain, types[0]) >= 0;
		var go = plain ? new GameObject(types[0].Name) : EngineHost.Placeholder(types[0].Name);
		Type child;
		if (Children.TryGetValue(types[0], out child))
			EngineHost.AddSceneComponent(EngineHost.Placeholder(child.Name, go.transform), child);
		foreach (Type t in types)
		{
			if (plain)
				go.AddComponent(t);
			else
				EngineHost.AddSceneComponent(go, t);
		}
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
