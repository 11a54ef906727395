// The tests' shared host. The engine stand-in is static, so the tests run one at a time; one
// stand-in server serves the whole run. Each test calls Reset first, for a fresh engine, a fresh
// data folder, the saved data, the shop's products and the mission lists as a fresh program has
// them, and the server settings pointed at the stand-in server, then runs frames with
// EngineHost.RunUntil.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
	static readonly Lazy<GameServer.StubServer> server = new Lazy<GameServer.StubServer>(() => {
		GameServer.StubServer s = new GameServer.StubServer(0);
		s.Start();
		return s;
	});
	static string dataPath;

	public static GameServer.StubServer Server { get { return server.Value; } }

	public static void Reset()
	{
		EngineHost.Reset();
		if (dataPath != null && Directory.Exists(dataPath)) {
			Directory.Delete(dataPath, true);
		}
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		EngineHost.PersistentDataPath = Path.Combine(dataPath, "data");
		EngineHost.TemporaryCachePath = Path.Combine(dataPath, "cache");
		SaveData.Load();
		SaveData.SelectStageNo = SaveData.SelectStageId = 0;
		GallerexBridge.ProductList = new List<Gallerex.GALLANO.Product>();
		GallerexBridge.ProductGroupList = new List<Gallerex.GALLANO.ProductGroup>();
		SCAPI_MissionList_Normal.Data = new SCAPI_MissionList_Normal.Response();
		SCAPI_MissionList_Term.Data = new SCAPI_MissionList_Term.Response();
		MenuMission.viewMode = MenuMission.ViewMode.Unrecieved;
		Gallerex.GALLANO.Settings.ServerURL = Server.Url;
		ServerClient.ServerURL = Server.Url;
		Server.ClearOverrides();
	}

	/// <summary>
	/// Answers the path (e.g. "version/check") with json until the next Reset. Only a path answered
	/// by a reply file can be given.
	/// </summary>
	public static void SetReply(string path, string json)
	{
		if (ReplyFile(path) == null) {
			throw new ArgumentException("no reply file for " + path);
		}
		Server.SetReply(path, json);
	}

	/// <summary>
	/// From now on, whether the title shows its start button ("tap_switch" on title_root).
	/// </summary>
	public static Func<bool> TitleReady()
	{
		bool ready = false;
		EngineHost.AnimatorParameterSet += (animator, name) => ready |= animator.gameObject.name == "title_root" && animator.GetBool("tap_switch");
		return () => ready;
	}

	static string ReplyFile(string path)
	{
		foreach (string dir in new[] { "", "gallerex" }) {
			string file = Path.Combine(GameServer.GallerexPlatform.RepliesPath, dir, path.Trim('/') + ".json");
			if (File.Exists(file)) {
				return file;
			}
		}
		return null;
	}
}
