// The battle (MpStage) as the host makes it: the player's persistent singletons, then the stage's own
// objects, with every object the code looks up by name a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class BattleHost
{
	// The stage's managers, each on its own object, before the field that reads them in Awake.
	static readonly Type[] Stage =
	{
		typeof(GameFieldParam), typeof(GameFieldGemManager), typeof(GameFieldInputManager),
		typeof(GameFieldEffectManager), typeof(GameFieldTreasureManager), typeof(GameFieldGoddessManager),
		typeof(GameFieldBackgroundManager), typeof(GameFieldCutInManager), typeof(GameFieldDiverManager),
		typeof(GameFieldStageGimmickManager), typeof(GameFieldUIManager), typeof(GameFieldDebugManager),
		typeof(GameFieldOverDiveSkillManager), typeof(GameFieldBattleTextManager),
		typeof(GameFieldDataAggregationManager), typeof(GameFieldFieldBuffManager), typeof(GameFieldDamageManager),
		typeof(GameFieldPuzzleScoreManager),
	};

	public static string ResourcesPath
	{
		get {
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "Game.sln"))) {
				dir = Path.GetDirectoryName(dir);
			}
			return Path.Combine(dir, "003_ServerClientAPI", "Resources");
		}
	}

	public static GameFieldObject Field { get { return SingletonMonoBehaviour<GameFieldObject>.Instance; } }
	public static GameFieldGemManager Gems { get { return SingletonMonoBehaviour<GameFieldGemManager>.Instance; } }

	// The master data the server's game data replies give, through the holders' own loaders, as
	// the title's start sequence asks for it.
	static void Masters()
	{
		RootController root = SingletonMonoBehaviour<RootController>.Instance;
		// The data files the title loads once the download is done.
		root.Load(false);
		ServerClient sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// The master requests stand together in ServerClient's table, the item master last.
		for (ServerClient.SEQ seq = ServerClient.SEQ.GAME_DATA_DIVER; seq <= ServerClient.SEQ.ITEM_LIST; seq++) {
			sc.Request(seq);
		}
		EngineHost.RunUntil(() => !sc.IsBusy(), 600);
	}

	public static void Start()
	{
		TestGame.Reset();
		EngineHost.ResourcesPath = ResourcesPath;
		var named = new Dictionary<string, GameObject>();
		EngineHost.FindMissing = path => {
			string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
			GameObject root;
			if (!named.TryGetValue(parts[0], out root) || root == null) {
				named[parts[0]] = root = EngineHost.Placeholder(parts[0]);
			}
			return parts.Length == 1 ? root : root.transform.Find(parts[1])?.gameObject;
		};
		Scenes.AddPersistent();
		Masters();
		// The title reads the game's config and the briefing starts the stage on the server.
		ServerClient sc = SingletonMonoBehaviour<ServerClient>.Instance;
		SaveData.Data.bTutorialEnd = true;
		SaveData.Data.bEnable18 = true;
		SaveData.SelectStageNo = 1;
		SaveData.SelectStageId = 1;
		foreach (ServerClient.SEQ seq in new[] { ServerClient.SEQ.CONFIG, ServerClient.SEQ.GAME_DATA_STAGE, ServerClient.SEQ.GAME_DATA_STAGE_REWARD }) {
			sc.Request(seq);
			EngineHost.RunUntil(() => !sc.IsBusy(), 600);
		}
		sc.Request(ServerClient.SEQ.GAME_START, 1);
		EngineHost.RunUntil(() => !sc.IsBusy(), 600);
		// One diver the player has, in the first party, which the briefing hands to the stage.
		SaveData.Data.diverList.Add(new SaveData.DiverInfo { DiverID = 1, InventoryDID = 1, Level = 1, SkillLevel = 1, hp = 1000, atk = 100, heal = 10 });
		int index = SaveData.Data.diverList.Count - 1;
		SaveData.SetPartySetsIndex(0, 0, index);
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		gp.divers = SaveData.GetPartySetsList(0);
		gp.friendIndex = -1;
		// The fade's animation controller: "show" off plays the hidden state that RootViewController
		// waits for before it loads the next scene.
		EngineHost.AnimatorParameterSet += (animator, parameter) => {
			if (animator.gameObject.name == "Fade" && parameter == "show") {
				animator.Play(animator.GetBool("show") ? "fadeShow" : "fadeHide");
			}
		};
		// The stage's objects, made each time the game loads MpStage.
		EngineHost.SceneLoadRequested += scene => {
			if (scene == "MpStage") {
				LoadStage();
			}
		};
		Application.LoadLevel("MpStage");
		EngineHost.Frame();
	}

	static void LoadStage()
	{
		// The divers' attack effects: a prefab's particle system plays from the start, as in the
		// engine, so each attack flies its frames before it lands on the enemy.
		foreach (string colour in new[] { "w", "r", "b", "g", "p", "h" }) {
			((GameObject)Resources.Load("INGame/PtclMoveAttack_" + colour)).GetComponent<ParticleSystem>().Play();
		}
		foreach (Type t in Stage) {
			EngineHost.AddSceneComponent(EngineHost.Placeholder(t.Name), t);
		}
		// The goddess's banner prefab shows her turns in three digit sprites.
		var banner = (GameObject)typeof(GameFieldGoddessManager).GetField("goddessAppearPrefab", BindingFlags.Instance | BindingFlags.NonPublic)
			.GetValue(SingletonMonoBehaviour<GameFieldGoddessManager>.Instance);
		goddes_advent advent = banner.GetComponent<goddes_advent>();
		var digits = (List<UISprite>)typeof(goddes_advent).GetField("digitList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(advent);
		for (int i = 0; i < 3; i++) {
			digits.Add(banner.transform.Find("digit" + i).gameObject.GetComponent<UISprite>());
		}
		// The chain gauge: cells 01 to 18, two widgets each.
		GameObject gauge = EngineHost.Placeholder("BG_Flame_Gauge");
		for (int i = 1; i <= 18; i++) {
			Transform cell = EngineHost.Placeholder(i.ToString("D2"), gauge.transform).transform;
			for (int j = 0; j < 2; j++) {
				EngineHost.AddSceneComponent<UISprite>(EngineHost.Placeholder("gauge" + j, cell));
			}
		}
		// The field buff pane holds its panes as children, which it gathers when it wakes.
		GameObject buffPane = EngineHost.Placeholder("FieldBuffPane");
		foreach (Type t in new[] { typeof(DropRatePane), typeof(BreakAroundPane), typeof(GemColorPane) }) {
			EngineHost.AddSceneComponent(EngineHost.Placeholder(t.Name, buffPane.transform), t);
		}
		EngineHost.AddSceneComponent<FieldBuffPane>(buffPane);
		EngineHost.AddSceneComponent<GameFieldObject>(EngineHost.Placeholder("GameFieldObject"));
	}
}
