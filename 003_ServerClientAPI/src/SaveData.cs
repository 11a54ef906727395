using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The player's save data. Data is kept in SaveData.dat, one line of JSON, under the persistent
/// data path; the debug session window reads USER_ID and UserName from that line and backups are
/// copies of the file.
/// </summary>
public static partial class SaveData
{
	/// <summary>
	/// Diver frames bought at once in the shop.
	/// </summary>
	public const int DIVER_FRAME_BUY_NUM = 5;

	/// <summary>
	/// Largest diver frame count that can be bought up to.
	/// </summary>
	private const int DIVER_FRAME_MAX = 400;

	/// <summary>
	/// Backups kept by RemoveDisuseBackupFile.
	/// </summary>
	private const int BACKUP_KEEP_NUM = 3;

	private const string SAVE_FILE_NAME = "/SaveData.dat";
	private const string BACKUP_FILE_NAME = "SaveDataBackup";

	private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true };

	private static bool bLoaded = false;

	public static GameData Data;

	// 選択中のステージ
	public static int SelectStageNo;
	public static int SelectStageId;

	// 表示用(保存しない)
	public static List<DiverInfo> friendPartySets = new List<DiverInfo>();
	public static string friendPartySetsUserName = string.Empty;
	public static List<FriendInfo> friendSearchList = new List<FriendInfo>();
	public static bool bGetCooperatorBonus;
	public static bool bDisplaySeasonChange;
	public static bool bDisplayGradeLevelUp;

	static SaveData()
	{
		Load();
	}

	private static string SaveDataPath
	{
		get {
			return ApplicationPath.persistentDataPath + SAVE_FILE_NAME;
		}
	}

	//---------------------------------------------
	// 保存・読み込み
	//---------------------------------------------

	/// <summary>
	/// True once a save file has been read; false while the data is a fresh one.
	/// </summary>
	public static bool IsLoaded()
	{
		return bLoaded;
	}

	public static void Save()
	{
		File.WriteAllText(SaveDataPath, JsonSerializer.Serialize(Data, jsonOptions) + "\n");
	}

	/// <summary>
	/// Reads the save file; without one the data starts fresh.
	/// </summary>
	public static void Load()
	{
		string path = SaveDataPath;
		bLoaded = File.Exists(path);
		Data = bLoaded ? JsonSerializer.Deserialize<GameData>(File.ReadAllText(path), jsonOptions) : new GameData();
	}

	/// <summary>
	/// Copies the save file to SaveDataBackup{yyyyMMdd}.dat.{environment}, one per day.
	/// </summary>
	public static void SaveBackupFile()
	{
		if (!File.Exists(SaveDataPath)) {
			return;
		}
		string name = BACKUP_FILE_NAME + DateTime.Now.ToString("yyyyMMdd") + ".dat." + ServerClient.serverEnvironment.ToString();
		File.Copy(SaveDataPath, ApplicationPath.persistentDataPath + "/" + name, true);
	}

	/// <summary>
	/// Deletes this environment's backups but the newest BACKUP_KEEP_NUM.
	/// </summary>
	public static void RemoveDisuseBackupFile()
	{
		string[] files = Directory.GetFiles(ApplicationPath.persistentDataPath, BACKUP_FILE_NAME + "*.dat." + ServerClient.serverEnvironment.ToString());
		foreach (string file in files.OrderByDescending(x => x).Skip(BACKUP_KEEP_NUM)) {
			File.Delete(file);
		}
	}

	//---------------------------------------------
	// フラグ・設定
	//---------------------------------------------

	public static bool TestFlag(SYSTEM_FLAG flag)
	{
		return (Data.systemFlag & (1 << (int)flag)) != 0;
	}

	public static void SetFlag(SYSTEM_FLAG flag)
	{
		Data.systemFlag |= 1 << (int)flag;
	}

	public static void ClearFlag(SYSTEM_FLAG flag)
	{
		Data.systemFlag &= ~(1 << (int)flag);
	}

	public static bool TestDebugFlag(DEBUG_FLAG flag)
	{
		return (Data.debugFlag & (1 << (int)flag)) != 0;
	}

	/// <summary>
	/// True while some volume has no saved value yet.
	/// </summary>
	public static bool IsInitVolume()
	{
		return Data.volume.Count < Enum.GetValues(typeof(VOLUME_ID)).Length;
	}

	/// <summary>
	/// Gives each volume without a saved value the sound manager's default, in percent.
	/// </summary>
	public static void AddVolume()
	{
		while (IsInitVolume()) {
			Data.volume.Add((int)(SingletonMonoBehaviour<SoundManager>.Instance.GetVolumeDefault((VOLUME_ID)Data.volume.Count) * 100f));
		}
	}

	/// <summary>
	/// Volume in percent.
	/// </summary>
	public static int GetVolume(VOLUME_ID id)
	{
		if (IsInitVolume()) {
			AddVolume();
		}
		return Data.volume[(int)id];
	}

	public static void SetVolume(VOLUME_ID id, int volume)
	{
		if (IsInitVolume()) {
			AddVolume();
		}
		Data.volume[(int)id] = volume;
	}

	public static bool IsActivateTOS(string tosName)
	{
		return Data.activationTOS == tosName;
	}

	public static void ActivationTOS(string tosName)
	{
		Data.activationTOS = tosName;
		Save();
	}

	public static void UpdateLastAccessDate()
	{
		Data.lastAccessDate = DateTime.UtcNow.Ticks;
		Save();
	}

	/// <summary>
	/// The last access as UTC; DateTime.MinValue before the first.
	/// </summary>
	public static DateTime GetLastAccessDate()
	{
		return new DateTime(Data.lastAccessDate, DateTimeKind.Utc);
	}

	/// <summary>
	/// Marks the scenario as played and sends the opening log.
	/// </summary>
	public static void AddPlayedOpeningList(int stageMasterId, OPENING_LOG_TIMING timing)
	{
		if (!Data.playedOpeningList.Contains(stageMasterId)) {
			Data.playedOpeningList.Add(stageMasterId);
		}
		HomeOpening.RequestOpeningLog(stageMasterId, timing);
		Save();
	}

	//---------------------------------------------
	// 通貨・アイテム
	//---------------------------------------------

	/// <summary>
	/// Gems held: free and bought.
	/// </summary>
	public static int GetDCNum()
	{
		return Data.GiftPoint + Data.BuyPoint;
	}

	/// <summary>
	/// Spends gems, free ones first.
	/// </summary>
	public static void SubDC(int num = 1)
	{
		int gift = Math.Min(Data.GiftPoint, num);
		Data.GiftPoint -= gift;
		Data.BuyPoint -= num - gift;
	}

	/// <summary>
	/// The held item of this master id, or null.
	/// </summary>
	public static ItemInfo FindItem(int itemId)
	{
		return Data.itemList.Find(x => x.ItemID == itemId);
	}

	public static void SubItem(int itemId, int num = 1)
	{
		ItemInfo item = FindItem(itemId);
		if (item != null) {
			item.ItemNum = Math.Max(item.ItemNum - num, 0);
		}
	}

	public static int GetCurrentTypeExchangePoint(MenuExchangeItems.ExchangeType type)
	{
		switch (type) {
		case MenuExchangeItems.ExchangeType.ExchangePoint:
			return Data.ExChangePoint;
		case MenuExchangeItems.ExchangeType.DCPoint:
			return Data.DCPoint;
		}
		return 0;
	}

	public static int GetTotallMaxAP()
	{
		return (Data.ap == Data.apMax) ? Data.apMax : Data.ap + Data.apMax;
	}

	public static string GetItemCategoryName(int category)
	{
		return SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "item_category_" + category);
	}

	public static string GetIconSpriteName(int icon)
	{
		return string.Format("icon_item_{0:D4}", icon);
	}

	public static string GetIconFrameSpriteName(int icon)
	{
		return "icon_frame_silver";
	}

	public static string GetIconBGSpriteName(int icon)
	{
		return "icon_bg_00";
	}

	public static Color GetIconSpriteColor(int icon)
	{
		return Color.white;
	}

	public static bool IsCustomSkillItemMax()
	{
		return SCAPI_CustomSkillList.Data != null && Data.CustomSkillMax <= SCAPI_CustomSkillList.Data.CUSTOM_SKILL_INVENTORY.Count;
	}

	//---------------------------------------------
	// ダイバー (index: diverList の位置、0 は空き)
	//---------------------------------------------

	/// <summary>
	/// Empties the diver list, leaving only the blank entry at index 0.
	/// </summary>
	public static void InitDiverList()
	{
		Data.diverList = new List<DiverInfo>() { new DiverInfo() };
	}

	public static void AddDiver(DiverInfo diver)
	{
		Data.diverList.Add(diver);
	}

	/// <summary>
	/// Adds a diver just obtained; the next diver list reply replaces it with the server's.
	/// </summary>
	public static void AddDiver(int diverId)
	{
		AddDiver(new DiverInfo { DiverID = diverId, Level = 1, SkillLevel = 1, bNew = true });
	}

	/// <summary>
	/// The diver at this index (index 0 is the blank entry), or null outside the list.
	/// </summary>
	public static DiverInfo GetDiverInfoIndex(int index)
	{
		return (0 <= index && index < Data.diverList.Count) ? Data.diverList[index] : null;
	}

	/// <summary>
	/// The owned diver of this inventory id, or null.
	/// </summary>
	public static DiverInfo GetDiverInfoDiverInventoryId(long inventoryId)
	{
		return (inventoryId > 0) ? Data.diverList.Find(x => x.InventoryDID == inventoryId) : null;
	}

	/// <summary>
	/// Index of the diver with this inventory id; 0 when none.
	/// </summary>
	public static int DiverInventoryIDToIndex(int inventoryId)
	{
		if (inventoryId <= 0) {
			return 0;
		}
		int index = Data.diverList.FindIndex(x => x.InventoryDID == inventoryId);
		return (index > 0) ? index : 0;
	}

	public static int DiverIndexToInventoryID(int index)
	{
		DiverInfo diver = GetDiverInfoIndex(index);
		return (diver != null) ? diver.InventoryDID : 0;
	}

	public static int DiverIndexToDiverID(int index)
	{
		DiverInfo diver = GetDiverInfoIndex(index);
		return (diver != null) ? diver.DiverID : 0;
	}

	public static int DiverInventoryIdToDiverId(int inventoryId)
	{
		DiverInfo diver = GetDiverInfoDiverInventoryId(inventoryId);
		return (diver != null) ? diver.DiverID : 0;
	}

	/// <summary>
	/// A friend's lent diver as a DiverInfo: the stats of its level from the diver data, plus its
	/// promote values.
	/// </summary>
	public static DiverInfo GetFriendInfoToDiverInfo(FriendInfo friend)
	{
		DiverInfo diver = new DiverInfo();
		diver.DiverID = friend.DiverID;
		diver.Level = friend.Level;
		SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(diver);
		diver.InventoryDID = friend.InventoryDID;
		diver.SkillLevel = friend.SkillLevel;
		diver.overlap_count = friend.OverlapCount;
		diver.diver_life_promote = friend.LifePromote;
		diver.diver_attack_promote = friend.AttackPromote;
		diver.diver_heal_promote = friend.HealPromote;
		diver.hp += friend.LifePromote;
		diver.atk += friend.AttackPromote;
		diver.heal += friend.HealPromote;
		diver.custom_od_skill_release_count = friend.custom_od_skill_release_count;
		diver.overDiveSkill = friend.overDiveSkill;
		diver.customOverDiveSkill = friend.customOverDiveSkill;
		return diver;
	}

	/// <summary>
	/// True while any owned diver has its new mark.
	/// </summary>
	public static bool CheckNewDiver()
	{
		return Data.diverList.Any(x => x.bNew);
	}

	/// <summary>
	/// True when this diver has never been obtained.
	/// </summary>
	public static bool CheckNewDiverID(int diverId)
	{
		return !Data.get_diver_list.Contains(diverId);
	}

	/// <summary>
	/// Clears every diver's new mark; true when one was set.
	/// </summary>
	public static bool UpdateDisableNewFlag()
	{
		bool changed = false;
		foreach (DiverInfo diver in Data.diverList.Where(x => x.bNew)) {
			diver.bNew = false;
			changed = true;
		}
		return changed;
	}

	/// <summary>
	/// Records every owned diver as obtained.
	/// </summary>
	public static void UpdateGetDiverList()
	{
		foreach (DiverInfo diver in Data.diverList.Where(x => x.DiverID > 0)) {
			UpdateGetDiverList(diver.DiverID);
		}
	}

	public static void UpdateGetDiverList(int diverId)
	{
		if (!Data.get_diver_list.Contains(diverId)) {
			Data.get_diver_list.Add(diverId);
		}
	}

	/// <summary>
	/// Level cap with the bonus of one level for every two overlaps.
	/// </summary>
	public static bool IsDiverLevelMax(int index)
	{
		DiverInfo diver = GetDiverInfoIndex(index);
		DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
		return diver.Level >= data.max_level + Mathf.Min(diver.overlap_count / 2, data.max_level_over_limit);
	}

	/// <summary>
	/// Level needed to evolve: the base level cap.
	/// </summary>
	public static bool IsDiverLevelMaxEvolve(int index)
	{
		DiverInfo diver = GetDiverInfoIndex(index);
		return diver.Level >= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID].max_level;
	}

	public static bool IsSkillLevelMax(int index)
	{
		DiverInfo diver = GetDiverInfoIndex(index);
		DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
		return diver.SkillLevel >= SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[data.skill_id].max_lv;
	}

	public static bool IsDiverOverlapMax(int index)
	{
		DiverInfo diver = GetDiverInfoIndex(index);
		return diver.overlap_count >= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID].overlap_reinforce_limit_count;
	}

	/// <summary>
	/// True when no custom skill slot is left to open.
	/// </summary>
	public static bool IsDiverCSlotMax(int index)
	{
		DiverInfo diver = GetDiverInfoIndex(index);
		return diver.customOverDiveSkill == null || diver.customOverDiveSkill.All(x => x.skill_released);
	}

	/// <summary>
	/// True when no status promote is left.
	/// </summary>
	public static bool IsPromoteLimitZero(int index)
	{
		DiverInfo diver = GetDiverInfoIndex(index);
		return diver.param_promote_limit_count - diver.diver_param_promote_count <= 0;
	}

	/// <summary>
	/// True for a material card (any category but "diver"), which is not powered up.
	/// </summary>
	public static bool IsPig(int index)
	{
		return !MenuUtil.IsCategoryDiverIndex(index);
	}

	/// <summary>
	/// Cards held: the list without its blank entry.
	/// </summary>
	private static int CardNum()
	{
		return Data.diverList.Count - 1;
	}

	/// <summary>
	/// Whether the diver box is full; with isPresent, also whether taking num more cards would
	/// pass the box size.
	/// </summary>
	public static bool IsCardMax(bool isPresent = false, int num = 0)
	{
		return Data.CardMax <= CardNum() || (isPresent && Data.CardMax < CardNum() + num);
	}

	/// <summary>
	/// Cards held beyond the box size.
	/// </summary>
	public static int GetCardOverNum()
	{
		return CardNum() - Data.CardMax;
	}

	/// <summary>
	/// Whether buying num more frames would pass the frame limit.
	/// </summary>
	public static bool IsCardFrameMax(int num)
	{
		return Data.CardMax + num > DIVER_FRAME_MAX;
	}

	//---------------------------------------------
	// パーティ
	//---------------------------------------------

	/// <summary>
	/// Diver index in a party slot; 0 for an empty slot or a party not yet set.
	/// </summary>
	public static int GetPartySetsIndex(int party, int slot = 0)
	{
		if (party < 0 || Data.partySets.Count <= party) {
			return 0;
		}
		return Data.partySets[party].partys[slot];
	}

	public static void SetPartySetsIndex(int party, int slot, int index)
	{
		while (Data.partySets.Count <= party) {
			Data.partySets.Add(new PartyInfo());
		}
		Data.partySets[party].partys[slot] = index;
	}

	/// <summary>
	/// The diver indices of a party's filled slots.
	/// </summary>
	public static List<int> GetPartySetsList(int party)
	{
		List<int> list = new List<int>();
		for (int i = 0; i < 4; i++) {
			int index = GetPartySetsIndex(party, i);
			if (index > 0) {
				list.Add(index);
			}
		}
		return list;
	}

	public static bool CheckPartyInDiverIndex(int index)
	{
		int party = 0, slot = 0;
		return CheckPartyInDiverIndex(index, ref party, ref slot);
	}

	/// <summary>
	/// Whether the diver is in any party; party and slot are set to where it was found.
	/// </summary>
	public static bool CheckPartyInDiverIndex(int index, ref int party, ref int slot)
	{
		if (index <= 0) {
			return false;
		}
		for (int p = 0; p < Data.partySets.Count; p++) {
			for (int s = 0; s < 4; s++) {
				if (Data.partySets[p].partys[s] == index) {
					party = p;
					slot = s;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Inventory ids of the five element leaders (-1 for none).
	/// </summary>
	public static List<int> GetElementLeader()
	{
		return Data.elementLeader;
	}

	public static int GetElementLeader(int element)
	{
		return (element < Data.elementLeader.Count) ? Data.elementLeader[element] : -1;
	}

	public static void UpdateElementLeader(int element, int inventoryId)
	{
		while (Data.elementLeader.Count <= element) {
			Data.elementLeader.Add(-1);
		}
		Data.elementLeader[element] = inventoryId;
	}

	//---------------------------------------------
	// 女神
	//---------------------------------------------

	public static GoddessInfo GetGoddessInfo(int goddessId)
	{
		return Data.goddessList.Find(x => x.GoddessID == goddessId);
	}

	public static GoddessInfo GetGoddessInfoInventoryID(int inventoryId)
	{
		return Data.goddessList.Find(x => x.InventoryGID == inventoryId);
	}

	public static bool CheckGoddessID(int goddessId)
	{
		return GetGoddessInfo(goddessId) != null;
	}

	/// <summary>
	/// Episode of an owned goddess; 1 for one not owned.
	/// </summary>
	public static int GetGoddessEpisodeIDFromID(int goddessId)
	{
		GoddessInfo goddess = GetGoddessInfo(goddessId);
		return (goddess != null) ? goddess.EpisodeID : 1;
	}

	/// <summary>
	/// Pieces held of the area goddess's piece 1-6.
	/// </summary>
	public static int GoddessPiece(int areaId, int piece)
	{
		AreaInfo area = Data.areaList.Find(x => x.AreaId == areaId);
		return (area != null) ? area.GoddessPiece[piece] : 0;
	}

	//---------------------------------------------
	// フレンド
	//---------------------------------------------

	public static FriendInfo GetFriendIndex(int index)
	{
		return Data.friendList[index];
	}

	public static FriendInfo GetFriendNoticeIndex(int index)
	{
		return Data.noticeList[index];
	}

	public static FriendInfo GetCooperatorIndex(int index)
	{
		return Data.cooperatorList[index];
	}

	/// <summary>
	/// The friend with this user id, or null when the user is no friend.
	/// </summary>
	public static FriendInfo GetFriendUserID(int userId)
	{
		return Data.friendList.Find(x => x.UserID == userId);
	}

	//---------------------------------------------
	// 団対抗戦の履歴
	//---------------------------------------------

	public static GroupCompetitionHistory GetCompetitionHistory(int masterId)
	{
		return Data.competitionHistory.Find(x => x.masterID == masterId);
	}

	/// <summary>
	/// Records the group ranking just fetched (list order is rank order). When it differs from
	/// the recorded one, that one becomes the previous ranking; the first record has none.
	/// </summary>
	public static void UpdateCompetitionHistory(int masterId, List<SCAPI_SpecialRankingStageDetail.GroupRanking> groupRankingList)
	{
		GroupCompetitionHistory history = GetCompetitionHistory(masterId);
		if (history == null) {
			history = new GroupCompetitionHistory { masterID = masterId };
			Data.competitionHistory.Add(history);
		}
		List<GroupRankingData> current = groupRankingList.Select((x, i) => new GroupRankingData { groupCategory = x.group_category, rank = i + 1 }).ToList();
		bool changed = current.Count != history.currentRankingData.Count
			|| current.Where((x, i) => x.groupCategory != history.currentRankingData[i].groupCategory).Any();
		if (changed) {
			history.previousRankingData = history.currentRankingData;
			history.currentRankingData = current;
		}
	}

	public static void RemoveUnusedCompetitionHistory(List<int> masterIds)
	{
		Data.competitionHistory.RemoveAll(x => !masterIds.Contains(x.masterID));
	}
}
