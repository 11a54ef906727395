/*
 * Each test gets a fresh game from the constructor, because xUnit builds a new instance per test.
 * Server replies are handed straight to the ServerClient's API objects as JSON strings, without
 * any request being sent. LogIn feeds the four replies that most tests start from. The tests then
 * check the save file round trip, index-based lookups, how a refreshed diver list is merged, the
 * party upload path, backup pruning and gem spending.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The player's saved data: filled by the server's replies as the ServerClient reads them, written
// to SaveData.dat and read back, and looked up by the diver and party screens.
public class SaveDataTests
{
	readonly ServerClient client;

	public SaveDataTests()
	{
		TestGame.Reset();
		client = new GameObject("ServerClient").AddComponent<ServerClient>();
		// The lookup test reads GlobalParamObject's divers, so an instance is registered as a
		// scene component before any test runs.
		EngineHost.AddSceneComponent<GlobalParamObject>(EngineHost.Placeholder("GlobalParamObject"));
	}

	/// <summary>
	/// Feeds json to the API for seq as if it were the server's reply, and asserts that the API
	/// accepted it.
	/// </summary>
	void Reply(ServerClient.SEQ seq, string json)
	{
		Assert.True(client.APIs[seq].Done(json));
	}

	/// <summary>
	/// Builds a one-party JSON array; inventory ids are keyed diver_inven_id_0, _1, … in order. For
	/// example, Party(10, 1, 502, 999, 503, 0) yields slots 0..3 = 502, 999, 503, 0.
	/// </summary>
	static string Party(int id, int active, params int[] inventoryIds)
	{
		return "[{\"party_id\":" + id + ",\"party_active_flag\":" + active + ",\"goddess_id\":0"
			+ string.Concat(inventoryIds.Select((x, i) => ",\"diver_inven_id_" + i + "\":" + x)) + "}]";
	}

	// The player's data as the replies after login fill it: the player, the divers 501/502/503 and
	// party 0 of 502, 503 and an inventory id the player does not hold.
	void LogIn()
	{
		Reply(ServerClient.SEQ.PLAYER_INFO, "{\"RESULT\":1,\"USER_ID\":42,\"RANK\":7,\"COIN\":1200,\"DIVER_INVENTORY_MAX\":3}");
		Reply(ServerClient.SEQ.DIVER_LIST, "{\"RESULT\":1,\"USER_DIVER_LIST\":["
			+ "{\"id\":501,\"diver_id\":11,\"diver_level\":5},"
			+ "{\"id\":502,\"diver_id\":12,\"diver_level\":9,\"diver_life\":300},"
			+ "{\"id\":503,\"diver_id\":13,\"diver_level\":1}]}");
		Reply(ServerClient.SEQ.PARTY_LIST, "{\"RESULT\":1,\"USER_PARTY_LIST\":{\"party0\":" + Party(10, 1, 502, 999, 503, 0)
			+ ",\"party1\":" + Party(11, 0) + ",\"party2\":" + Party(12, 0) + ",\"party3\":" + Party(13, 0)
			+ ",\"party4\":" + Party(14, 0) + ",\"party5\":" + Party(15, 0) + ",\"party6\":" + Party(16, 0) + "}}");
		// The second row has item_type 7, and the round-trip test expects its amount of 15 to show
		// up as DCPoint.
		Reply(ServerClient.SEQ.USER_ITEM_LIST, "{\"RESULT\":1,\"ITEM_INVENTORY_LIST\":["
			+ "{\"id\":70,\"item_id\":1004,\"item_amount\":2},{\"id\":71,\"item_id\":9,\"item_type\":7,\"item_amount\":15}]}");
	}

	[Fact]
	public void SaveThenLoadKeepsThePlayersData()
	{
		Assert.False(SaveData.IsLoaded());
		LogIn();
		SaveData.SetFlag(SaveData.SYSTEM_FLAG.LOW_SPEC);
		SaveData.Save();

		string[] lines = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "SaveData.dat"));
		Assert.Single(lines);
		// Data is replaced with an empty GameData first, so every value checked below can only
		// have come from the file.
		SaveData.Data = new SaveData.GameData();
		SaveData.Load();

		Assert.True(SaveData.IsLoaded());
		SaveData.GameData data = SaveData.Data;
		Assert.Equal(42, data.USER_ID);
		Assert.Equal(1200, (int)data.Money);
		Assert.Equal(15, data.DCPoint);
		Assert.True(SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC));
		// Index 0 of the diver list is an empty entry with inventory id 0, so the three divers sit
		// at indexes 1..3.
		Assert.Equal(new[] { 0, 501, 502, 503 }, data.diverList.Select(x => x.InventoryDID));
		Assert.Equal(300, data.diverList[2].hp);
		// The party holds list indexes, not inventory ids: 502 → 2 and 503 → 3, while 999 matches
		// no diver and becomes 0.
		Assert.Equal(new[] { 2, 0, 3, 0 }, data.partySets[0].partys);
		Assert.Equal(2, SaveData.FindItem(1004).ItemNum);
	}

	[Fact]
	public void DiverAndPartyLookupsFollowTheDiverList()
	{
		LogIn();

		Assert.Equal(2, SaveData.DiverInventoryIDToIndex(502));
		// An unknown inventory id maps to index 0, the empty entry. Index 4 is past the four
		// entries, so it returns null.
		Assert.Equal(0, SaveData.DiverInventoryIDToIndex(999));
		Assert.Null(SaveData.GetDiverInfoDiverInventoryId(999));
		Assert.Equal(13, SaveData.GetDiverInfoDiverInventoryId(503).DiverID);
		Assert.Equal(0, SaveData.GetDiverInfoIndex(0).DiverID);
		Assert.Null(SaveData.GetDiverInfoIndex(4));

		// The formation screen: each slot's index, then the diver at that index.
		Assert.Equal(new[] { 12, 0, 13, 0 }, Enumerable.Range(0, 4).Select(j => SaveData.DiverIndexToDiverID(SaveData.GetPartySetsIndex(0, j))));
		Assert.Equal(502, SaveData.GetDiverInfoIndex(SaveData.GetPartySetsIndex(0, 0)).InventoryDID);
		// Only the filled slots are listed, and GlobalParamObject's divers are expected to hold
		// the same indexes.
		Assert.Equal(new[] { 2, 3 }, SaveData.GetPartySetsList(0));
		Assert.Equal(new[] { 2, 3 }, SingletonMonoBehaviour<GlobalParamObject>.Instance.divers);
		// Only parties 0..6 exist, so party 7 yields 0.
		Assert.Equal(0, SaveData.GetPartySetsIndex(7, 0));
		int party = -1, slot = -1;
		// Index 3 (503) is found in party 0 at slot 2. Index 1 (501) is in no party.
		Assert.True(SaveData.CheckPartyInDiverIndex(3, ref party, ref slot));
		Assert.Equal((0, 2), (party, slot));
		Assert.False(SaveData.CheckPartyInDiverIndex(1));
	}

	[Fact]
	public void ADiverListRefreshKeepsTheLocksOnlyTheSaveHolds()
	{
		LogIn();
		// The lock and the new flags are set locally before the refresh. UpdateDisableNewFlag runs
		// before 501 is marked new.
		SaveData.GetDiverInfoDiverInventoryId(503).bLock = true;
		SaveData.UpdateDisableNewFlag();
		SaveData.GetDiverInfoDiverInventoryId(501).bNew = true;

		Reply(ServerClient.SEQ.DIVER_LIST, "{\"RESULT\":1,\"USER_DIVER_LIST\":[{\"id\":503,\"diver_id\":13},{\"id\":504,\"diver_id\":11}]}");

		// After the refresh, 501 is gone. 503 keeps the lock the save held, and 504, which was not
		// in the earlier list, comes in flagged new.
		Assert.Equal(new[] { (0, false, false), (503, true, false), (504, false, true) },
			SaveData.Data.diverList.Select(x => (x.InventoryDID, x.bLock, x.bNew)));
	}

	[Fact]
	public void PartiesAreSentWithTheirDiversInventoryIds()
	{
		LogIn();
		// Puts list index 1 (501) into party 1, slot 3.
		SaveData.SetPartySetsIndex(1, 3, 1);

		int before = TestGame.Server.Requests.Count;
		SaveData.RequestPartyAllUpdate();
		Assert.True(EngineHost.RunUntil(() => !client.IsBusy(), 600));

		string path = TestGame.Server.Requests.Skip(before).Single().Path;
		// Each party is sent as its id followed by five inventory ids. Party 0's 999 is sent as 0
		// because the party only held index 0 for it.
		Assert.EndsWith("/10:502:0:503:0:0,11:0:0:0:501:0,12:0:0:0:0:0,13:0:0:0:0:0,14:0:0:0:0:0,15:0:0:0:0:0,16:0:0:0:0:0", path);
		Assert.False(client.IsError());
	}

	[Fact]
	public void TheNewestThreeBackupsAreKept()
	{
		string dir = Application.persistentDataPath;
		string env = "." + ServerClient.serverEnvironment;
		// Four dated backups for this environment. Pruning keeps the newest three, counting
		// today's, so 20240101 and 20231231 are expected to go.
		foreach (string day in new[] { "20240101", "20240315", "20231231", "20240201" }) {
			File.WriteAllText(Path.Combine(dir, "SaveDataBackup" + day + ".dat" + env), "");
		}
		// A backup with another environment suffix is expected to survive pruning despite its old
		// date.
		File.WriteAllText(Path.Combine(dir, "SaveDataBackup20200101.dat.Production"), "");

		// As the title does after login.
		SaveData.Save();
		SaveData.SaveBackupFile();
		SaveData.RemoveDisuseBackupFile();

		string today = "SaveDataBackup" + DateTime.Now.ToString("yyyyMMdd") + ".dat" + env;
		// Ordinal ordering makes the expected sequence independent of culture and file system
		// order.
		Assert.Equal(new[] { "SaveDataBackup20200101.dat.Production", "SaveDataBackup20240201.dat" + env, "SaveDataBackup20240315.dat" + env, today },
			Directory.GetFiles(dir, "SaveDataBackup*").Select(Path.GetFileName).OrderBy(x => x, StringComparer.Ordinal));
	}

	[Fact]
	public void GemsAreSpentFreeOnesFirst()
	{
		SaveData.Data.GiftPoint = 1;
		SaveData.Data.BuyPoint = 5;
		// Free gems are spent before bought ones: 1 gift gem pays 1 of the 3, and the other 2 come
		// from the 5 bought, leaving (0, 3) and a total of 3.
		SaveData.SubDC(3);
		Assert.Equal((0, 3), (SaveData.Data.GiftPoint, SaveData.Data.BuyPoint));
		Assert.Equal(3, SaveData.GetDCNum());
	}
}
