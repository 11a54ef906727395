// The engine's part for the game: the server stand-in, the settings that point at it, and each
// scene's root objects (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
		{ "MpMenu", new[] { typeof(Menu), typeof(MenuSubRoot), typeof(ForceUpdateCheck) } },
		{ "MpEvent", new[] { typeof(EventManager), typeof(EventRoot) } },
		// The battle: its managers, each on its own object named after its class (the enemies' two
		// are found by that name), before the field that reads them in Awake.
		{ "MpStage", new[] { typeof(GameSystem), typeof(GameFieldParam), typeof(GameFieldGemManager), typeof(GameFieldInputManager),
			typeof(GameFieldEffectManager), typeof(GameFieldTreasureManager), typeof(GameFieldGoddessManager),
			typeof(GameFieldBackgroundManager), typeof(GameFieldCutInManager), typeof(GameFieldDiverManager),
			typeof(GameFieldStageGimmickManager), typeof(GameFieldUIManager), typeof(GameFieldDebugManager),
			typeof(GameFieldOverDiveSkillManager), typeof(GameFieldBattleTextManager), typeof(GameFieldDataAggregationManager),
			typeof(GameFieldFieldBuffManager), typeof(GameFieldDamageManager), typeof(GameFieldPuzzleScoreManager),
			typeof(EnemyManager), typeof(EnemyAttackManager), typeof(FieldBuffPane), typeof(GameFieldObject) } },
		{ "MpResult", new[] { typeof(ResultRoot) } },
		{ "MpDebugOption", new[] { typeof(DebugOption) } },
	};

	// The program's own classes that a screen's prefab holds at its root, by the path the code
	// loads it from (MenuSubRoot's screens and the parts they add).
	static readonly Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>
	{
		{ "menu/menu_home/home_root", new[] { typeof(MenuHomeRoot) } },
		{ "menu/menu_map/StageSelectRoot", new[] { typeof(MenuStageSelect) } },
		{ "menu/menu_map/map_area01", new[] { typeof(RailMap.MapRoot) } },
		{ "menu_diver_root", new[] { typeof(MenuDiverRoot) } },
		{ "menu_gacha_root", new[] { typeof(GachaRoot) } },
		{ "gacha_header", new[] { typeof(GachaHeader) } },
		{ "gacha_window", new[] { typeof(GachaWindow) } },
		{ "menu_shop_root", new[] { typeof(MenuDCShopRoot) } },
		{ "menu/menu_option/menu_option_select", new[] { typeof(MenuMenuSelect) } },
	};

	// Lists of parts that a prefab holds and the code indexes: the area map's stage buttons (the
	// ninth is the tutorial's speech balloon).
	static readonly Dictionary<string, (Type type, string field, int count)> Parts = new Dictionary<string, (Type, string, int)>
	{
		{ "menu/menu_map/map_area01", (typeof(RailMap.MapRoot), "m_buttons", 9) },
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

	// The buttons that the prefabs wire to a method in the inspector (UIButton.onClick), by the
	// name a tap gives: the footer's tabs, the header's menu button, a web page's close button.
	static readonly Dictionary<string, (Type type, string method)> Buttons = new Dictionary<string, (Type, string)>
	{
		{ "tab_home", (typeof(FooterRoot), "OnClickTabHome") }, { "tab_quest", (typeof(FooterRoot), "OnClickTabQuest") },
		{ "tab_diver", (typeof(FooterRoot), "OnClickTabDiver") }, { "tab_gacha", (typeof(FooterRoot), "OnClickTabGacha") },
		{ "tab_friend", (typeof(FooterRoot), "OnClickTabFriend") }, { "tab_shop", (typeof(FooterRoot), "OnClickTabShop") },
		{ "btn_menu", (typeof(HeaderRoot), "OnClickButtonMenu") }, { "webview_close", (typeof(WebViewController), "Close") },
	};

	// Objects that hold children of their own class, as the code adds them (NGUITools.AddChild) or
	// gathers them (the field buff pane's panes).
	static readonly Dictionary<Type, Type[]> Children = new Dictionary<Type, Type[]>
	{
		{ typeof(RootController), new[] { typeof(MenuDiverInventory) } },
		{ typeof(FieldBuffPane), new[] { typeof(DropRatePane), typeof(BreakAroundPane), typeof(GemColorPane) } },
	};

	// Scene objects named as the code finds them (GameObject.Find), not after their class.
	static readonly Dictionary<Type, string> Names = new Dictionary<Type, string> { { typeof(MenuSubRoot), "menu_sub_root" } };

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
		"PanelGemTop", "PanelGemBottom", "GemLine", "count_connect", "Stage_Mask", "Effect_shuffle", "Enemy_Connecters",
		"Boss_Connecters", "Enemy_Connect_02", "score_root", "score_value", "01_Flame_left", "01_Flame_right",
		"Panel_TopBottom_Left", "Panel_TopBottom_Right", "faceicon_connect_1", "faceicon_connect_2", "faceicon_connect_3",
		"faceicon_connect_4", "faceicon_connect_5", "faceicon_connect_6",
	};

	// Prefabs whose particle system plays from the start, as the engine plays it on awake: the
	// divers' attack effects, which fly their frames before they land on the enemy.
	static readonly string[] Playing =
	{
		"INGame/PtclMoveAttack_w", "INGame/PtclMoveAttack_r", "INGame/PtclMoveAttack_b", "INGame/PtclMoveAttack_g",
		"INGame/PtclMoveAttack_p", "INGame/PtclMoveAttack_h",
	};

	// The player's start: a fresh engine, the data folder (null: the engine stand-in's default under
	// the home folder), the server stand-in with the settings pointed at it and its replies
	// overlaid (null: none), then the scenes.
	public static StubServer Start(string dataPath, string replies = null)
	{
		EngineHost.Reset();
		if (dataPath != null)
			EngineHost.PersistentDataPath = dataPath;
		var server = new StubServer(0);
		server.Start();
		if (replies != null)
			Overlay(server, replies);
		PointAt(server.Url);
		Begin();
		return server;
	}

	// The reply files in the folder (a path, or a folder beside the player such as "returning")
	// answer their paths, and the paths beneath them, in place of the server's own files.
	public static void Overlay(StubServer server, string dir)
	{
		if (!Directory.Exists(dir))
			dir = Path.Combine(AppContext.BaseDirectory, dir);
		foreach (string file in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories))
			server.SetReply(Path.ChangeExtension(Path.GetRelativePath(dir, file), null).Replace('\\', '/'), File.ReadAllText(file));
	}

	// The game's server setting and the platform's.
	public static void PointAt(string url)
	{
		ServerClient.ServerURL = url;
		Gallerex.GALLANO.Settings.ServerURL = url;
	}

	// The engine's part on a fresh engine, and MpLogo asked for, which loads in the first frame.
	public static void Begin()
	{
		Host();
		Application.LoadLevel("MpLogo");
	}

	// The engine's part on a fresh engine: the scenes' objects as each loads, the objects found by
	// name, the fade and the prefabs.
	public static void Host()
	{
		if (string.IsNullOrEmpty(EngineHost.ResourcesPath))
			EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		EngineHost.FindMissing = FindNamed;
		EngineHost.AnimatorParameterSet += Fade;
		EngineHost.SceneLoadRequested += Load;
		foreach (var p in Prefabs)
		{
			var prefab = (GameObject)Resources.Load(p.Key);
			foreach (Type t in p.Value)
				Relink(EngineHost.AddSceneComponent(prefab, t), new List<MonoBehaviour>());
			EngineHost.ResourceAssets[p.Key] = prefab;
			(Type type, string field, int count) parts;
			if (Parts.TryGetValue(p.Key, out parts))
				parts.type.GetField(parts.field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(prefab.GetComponent(parts.type),
					Enumerable.Range(0, parts.count).Select(i => EngineHost.Placeholder(parts.field + i, prefab.transform)).ToArray());
		}
		foreach (string path in Playing)
			((GameObject)Resources.Load(path)).GetComponent<ParticleSystem>().Play();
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

	// The singletons kept across scenes, as MpLogo makes them the first time.
	public static void AddPersistent()
	{
		foreach (Type[] types in Persistent)
			Add(null, types);
	}

	static void Load(string scene)
	{
		Console.WriteLine("scene: " + scene);
		if (scene == "MpLogo" && SingletonMonoBehaviour<RootViewController>.Instance == null)
			AddPersistent();
		var ui = EngineHost.Placeholder("NGUIRoot");
		var cam = new GameObject("NGUICamera");
		cam.transform.SetParent(ui.transform, false);
		cam.AddComponent<Camera>();
		cam.AddComponent<UICamera>();
		Type[] classes;
		if (Classes.TryGetValue(scene, out classes))
		{
			var holder = new GameObject(scene);
			holder.SetActive(false);
			var objects = classes.Select(t => Add(holder.transform, t)).ToList();
			if (scene == "MpStage")
				objects.Add(StageParts(holder.transform));
			Link(holder, objects);
		}
	}

	// The battle's parts that the code indexes: the goddess banner's three digit sprites, and the
	// chain gauge (found by name) with its cells 01 to 18, two widgets each.
	static GameObject StageParts(Transform holder)
	{
		const BindingFlags field = BindingFlags.Instance | BindingFlags.NonPublic;
		var banner = (GameObject)typeof(GameFieldGoddessManager).GetField("goddessAppearPrefab", field)
			.GetValue(holder.GetComponentInChildren<GameFieldGoddessManager>(true));
		var digits = (List<UISprite>)typeof(goddes_advent).GetField("digitList", field).GetValue(banner.GetComponent<goddes_advent>());
		for (int i = 0; i < 3; i++)
			digits.Add(EngineHost.AddSceneComponent<UISprite>(EngineHost.Placeholder("digit" + i, banner.transform)));
		GameObject gauge = EngineHost.Placeholder("BG_Flame_Gauge", holder);
		for (int i = 1; i <= 18; i++)
		{
			Transform cell = EngineHost.Placeholder(i.ToString("D2"), gauge.transform).transform;
			for (int j = 0; j < 2; j++)
				EngineHost.AddSceneComponent<UISprite>(EngineHost.Placeholder("gauge" + j, cell));
		}
		return gauge;
	}

	// A root object named after the first class (or as the code finds it), holding the classes as
	// the scene would (their empty serialized fields blank placeholders, unless the object is
	// plain), the child's class first; under a parent, it wakes with it.
	static GameObject Add(Transform parent, params Type[] types)
	{
		bool plain = Array.IndexOf(Plain, types[0]) >= 0;
		string name;
		if (!Names.TryGetValue(types[0], out name))
			name = types[0].Name;
		var go = plain ? new GameObject(name) : EngineHost.Placeholder(name);
		go.transform.SetParent(parent, false);
		Type[] children;
		if (Children.TryGetValue(types[0], out children))
			foreach (Type child in children)
				EngineHost.AddSceneComponent(EngineHost.Placeholder(child.Name, go.transform), child);
		foreach (Type t in types)
		{
			if (plain)
				go.AddComponent(t);
			else
				EngineHost.AddSceneComponent(go, t);
		}
		return go;
	}

	// The scene's objects, their references relinked, wake together, as the engine wakes a scene's
	// objects once all are there, and stand at the root.
	static void Link(GameObject holder, List<GameObject> objects)
	{
		var held = objects.SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
		foreach (var c in held)
			Relink(c, held);
		holder.SetActive(true);
		foreach (var o in objects)
			o.transform.SetParent(null, false);
		UnityEngine.Object.Destroy(holder);
	}

	// A reference to a class that a scene or a prefab holds at its root is not a blank of its own:
	// it is the scene's object (MenuSubRoot.MenuObj is the scene's Menu), or empty where the code
	// sets it (GachaHeader.gRoot, from its parent).
	static void Relink(Component c, List<MonoBehaviour> scene)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			var blank = f.GetValue(c) as Component;
			if (blank == null || scene.Contains(blank) || !Classes.Values.Concat(Prefabs.Values).Any(types => types.Contains(f.FieldType)))
				continue;
			UnityEngine.Object.DestroyImmediate(blank.gameObject);
			f.SetValue(c, scene.FirstOrDefault(h => h.GetType() == f.FieldType));
		}
	}

	// A button of the table, under the live object of its class that it calls, as its prefab holds
	// it; null if none is live.
	static GameObject Button(string name)
	{
		(Type type, string method) b;
		if (!Buttons.TryGetValue(name, out b))
			return null;
		var target = (MonoBehaviour)UnityEngine.Object.FindObjectOfType(b.type);
		if (target == null)
			return null;
		foreach (Transform child in target.transform)
			if (child.name == name)
				return child.gameObject;
		var button = new GameObject(name).AddComponent<UIButton>();
		button.transform.SetParent(target.transform, false);
		button.onClick.Add(new EventDelegate(target, b.method));
		return button.gameObject;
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
		var go = Button(name) ?? GameObject.Find(name);
		if (go == null)
			return false;
		UICamera.Notify(go, "OnPress", true);
		UICamera.Notify(go, "OnPress", false);
		UICamera.Notify(go, "OnClick", null);
		return true;
	}
}
