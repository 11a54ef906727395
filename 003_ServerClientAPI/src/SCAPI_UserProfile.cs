/*
 * Fetches the user's profile from the server, keeps the parsed reply in the static Data field and
 * copies its values into the local save data. Open sends a GET request built from the session ID
 * and access token. Done parses the reply and refreshes time, token and result code. On success
 * with an active connection, it writes rank, experience, AP, grade and star values into SaveData,
 * sets stage open and check flags for episodes 1 and 2, and saves. The grade helpers read Data, so
 * they need a completed Done first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ServerClientAPI.ResponseData;
using LitJson;
using UnityEngine;

public class SCAPI_UserProfile : SCAPI_Base
{
	public static UserProfile Data;

	[Serializable]
	public class _gradePointList
	{
		public int season_id;
		public int grade_point;
		public int grade_level;
		public int grade_rank;
		public long updated_at;
	};

	[Serializable]
	public class _rankup_data
	{
		public double current_rank_exp_min;
		public int remain_exp;
		public int rankup_target_exp;
	};

	[Serializable]
	public class _master_title_count
	{
		public int Eighteen;				//18才未満
		public int AttributionRed;			//ダークネス・アンデット（赤）
		public int AttributionBlue;			//エレメント（青）
		public int AttributionGreen;		//エルフ・リザード（緑）
		public int AttributionLight;		//ビースト・ライトネス（光）
		public int AttributionPurple;		//コープス・ウィズ（紫）

		public int getMaxCnt()
		{
			return Eighteen + AttributionRed + AttributionBlue + AttributionGreen +
					AttributionLight + AttributionPurple;
		}
	};

	[Serializable]
	public class _USER_PROFILE
	{
		public int user_id;
		public string language_code = "JA";
		public string user_name = string.Empty;
		public string user_message = string.Empty;
		public string invite_code = string.Empty;
		public int rank = 1;
		public int exp;
		public int ap_max = 10;
		public int cost = 28;
		public int diver_inventory_max = 50;
		public int friend_num_max = 10;
		[Obsolete("clear_stage_listを使用しましょう.")]
		public int stage_clear;
		public List<ClearStage> clear_stage_list;
		public int stage_unlocked;
		public int gacha_point;
		public int game_coin;
		public int ap;
		public int ap_recovery_interval = 480;
		public long ap_recovery_at;
		public int friend_request_flag;
		public int tutorial_flag;
		public long last_login_at;
		public int login_count_day_cons;
		public int login_count_day_accu;
		public long created_at;
		public _rankup_data rankup_data;
		public int total_stars;
		public int total_stars2;
		public int season_id;
		public string season_name;
		public int grade_level;
		public int grade_remain_exp;
		public int grade_point;
		public int grade_rank;
		public List<_gradePointList> gradePointList = new List<_gradePointList>();
		public _master_title_count master_title_count;
	}

	/// <summary>
	/// Keeps every grade entry whose season_id is not 1; if Data has not been filled by Done yet,
	/// this throws a NullReferenceException.
	/// </summary>
	public static List<_gradePointList> GetValidPointList()
	{
		return Data.USER_PROFILE.gradePointList.Where(_point => _point.season_id != 1).ToList();
	}

	public static int GetHighestGradeLevelAllOfSeason()
	{
		var _list = GetValidPointList();

		// LINQ Max throws on an empty sequence, so having no valid seasons yields 0 instead;
		// entries with levels 3 and 5 give 5.
		return (0 < _list.Count) ? _list.Max(_point => _point.grade_level) : 0;
	}

	[Serializable]
	public class UserProfile
	{
		public int RESULT;
		public _USER_PROFILE USER_PROFILE;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	};

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/user/profile/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	public override bool Done(string res)
	{
		// Data is replaced before RESULT is checked, so a failing response also becomes what the
		// static helpers read.
		Data = JsonMapper.ToObject<UserProfile>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		if (Data.RESULT == (int)SCAPIError.SUCCESS) {
			// Without an active connection the save data stays untouched, yet a successful RESULT
			// still returns true.
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
				SaveData.GameData saveData = SaveData.Data;
				saveData.UserName = Data.USER_PROFILE.user_name;
				saveData.INVITE_CODE = Data.USER_PROFILE.invite_code;
				saveData.playerRank = Data.USER_PROFILE.rank;
				// Masters unlock once the rank reaches the threshold already held in save data,
				// e.g. rank 20 against a threshold of 20.
				saveData.isUnlockMasters = saveData.playerRank >= saveData.rankingStageUnlockUesrRank;
				// The cast truncates the double toward zero, so 120.9 is stored as 120.
				saveData.rankupNowExp = (int)Data.USER_PROFILE.rankup_data.current_rank_exp_min;
				saveData.rankupRemainExp = Data.USER_PROFILE.rankup_data.remain_exp;
				saveData.rankupNextExp = Data.USER_PROFILE.rankup_data.rankup_target_exp;
				saveData.Exp = Data.USER_PROFILE.exp;
				saveData.friendMax = Data.USER_PROFILE.friend_num_max;
				saveData.partyCost = Data.USER_PROFILE.cost;
				saveData.ap = Data.USER_PROFILE.ap;
				saveData.apMax = Data.USER_PROFILE.ap_max;
				saveData.ap_recovery_at = Data.USER_PROFILE.ap_recovery_at;
				// With the default interval of 480 the stored value becomes 480000.
				saveData.ap_recovery_interval = Data.USER_PROFILE.ap_recovery_interval * 1000; //1000 ; Convert sec to msec
				saveData.TotalStars = Data.USER_PROFILE.total_stars;
				saveData.TotalStars2 = Data.USER_PROFILE.total_stars2;
				// グレードレベル
				saveData.GradeLevel = Data.USER_PROFILE.grade_level;
				saveData.gradeupRemainExp = Data.USER_PROFILE.grade_remain_exp;

				// Sums the six per-category title counts into one total.
				saveData.MasterCnt = Data.USER_PROFILE.master_title_count.getMaxCnt();

				SaveData.UpdateStageInfo();

				SetStageFlag(1);
				SetStageFlag(2);

				// Both flags are rewritten on every refresh, so they follow the server's clear
				// state for stage 3 in either direction.
				if (SaveData.IsClearStage(3)) {
					SaveData.Data.bTutorialEnd = true;
					SaveData.Data.bEnable18 = true;
				} else {
					SaveData.Data.bTutorialEnd = false;
					SaveData.Data.bEnable18 = false;
				}

				// Until stage 1 is cleared, the user name copied above is blanked again.
				if (SaveData.IsClearStage(1)) {
					SaveData.Data.bFirstTutorialEnd = true;
				} else {
					SaveData.Data.UserName = string.Empty;
				}

				// Any positive tutorial_flag sets the flag; zero or negative clears it.
				SaveData.Data.bTutorialGacha = (Data.USER_PROFILE.tutorial_flag > 0) ? true : false;

				SaveData.Save();
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Rebuilds the open and check flags for every stage of one episode from the server's clear
	/// records. Normal stages compare StageId with the normal clear value nms. With nms 5, stages
	/// up to 5 are open and checked, stage 6 is open but unchecked, and later ones are closed. Hard
	/// stages compare StageNo with the hard clear value, which is first shifted down by
	/// SaveData.GetStageMax for hard mode.
	/// </summary>
	private static void SetStageFlag(int episodeId)
	{
		var nm  = Data.USER_PROFILE.clear_stage_list.FirstOrDefault(x => x.episode_id == episodeId && x.grade_mode == (int)GradeMode.NORMAL);
		var hd  = Data.USER_PROFILE.clear_stage_list.FirstOrDefault(x => x.episode_id == episodeId && x.grade_mode == (int)GradeMode.HARD);
		// With no normal record, episode 1 falls back to 1 and any other episode to 2000.
		var nms = nm != null ? nm.stage_clear : (episodeId == 1) ? 1 : 2000;
		// With no hard record hds is 0, so no hard stage is checked, and hard stage 1 opens only
		// if nms is at least 1.
		var hds = hd != null ? hd.stage_clear - SaveData.GetStageMax(episodeId, GradeMode.HARD) : 0;


		// エピソードIDに該当するステージを通常・ハードの全てのエリア分抽出する。
		var stages = SaveData.Data.areaList.Where(x => x.EpisodeId == episodeId).SelectMany(x => x.Stage);
		foreach(var stage in stages) {
			// 解放判定
			if (stage.GradeMode == GradeMode.NORMAL) {
				if (stage.StageId <= nms) {
					SaveData.SetStageFlag(stage, SaveData.FLAG.OPEN | SaveData.FLAG.CHECK);
				} else if (stage.StageId == nms + 1) {
					// CHECK is removed before OPEN is set, leaving the next stage playable but not
					// marked as cleared.
					SaveData.ClearStageFlag(stage, SaveData.FLAG.CHECK);
					SaveData.SetStageFlag(stage, SaveData.FLAG.OPEN);
				} else {
					SaveData.ClearStageFlag(stage, SaveData.FLAG.OPEN | SaveData.FLAG.CHECK);
				}
			} else {
				// Hard progress is capped by normal progress: with nms 5 and hds 2, hard stages 1
				// and 2 are open and checked, and stage 3 is open only. With nms 2 and hds 2,
				// stage 3 stays closed.
				if (stage.StageNo <= Mathf.Min(nms, hds)) {
					SaveData.SetStageFlag(stage, SaveData.FLAG.OPEN | SaveData.FLAG.CHECK);
				} else if( stage.StageNo == Mathf.Min(nms, hds + 1)) {
					SaveData.ClearStageFlag(stage, SaveData.FLAG.CHECK);
					SaveData.SetStageFlag(stage, SaveData.FLAG.OPEN);
				} else {
					SaveData.ClearStageFlag(stage, SaveData.FLAG.OPEN | SaveData.FLAG.CHECK);
				}
			}
		}
	}
}
