// The battle (MpStage) as the player makes it: the player's engine part and singletons, the state
// that the title and the briefing leave (master data, the stage started on the server, one diver
// in the party), then the scene loaded through the player's tables.
using UnityEngine;

public static class BattleHost
{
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
		Scenes.Host();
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
		Application.LoadLevel("MpStage");
		EngineHost.Frame();
	}
}
