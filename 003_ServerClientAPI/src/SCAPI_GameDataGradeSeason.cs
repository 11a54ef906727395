/*
 * Requests the grade-season configuration, which holds season ids, names, start and end times and
 * the grade level where each rank begins. Done keeps the parsed Response in the static Data field
 * for other code to read. This loader pushes nothing into a shared store.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ServerClientAPI.ResponseData;

/// <summary>
/// グレードシーズン
/// </summary>
public class SCAPI_GameDataGradeSeason : SCAPI_Base
{
    /// <summary>
    /// ゲーム内に保存される用
    /// </summary>
    [Serializable]
    public class GameDataGradeSeason
    {
        /// <summary>シーズンID</summary>
        public int season_id;
        /// <summary>シーズン名</summary>
        public string season_name;
        /// <summary>シーズン開始時間</summary>
        public long season_start_at;
        /// <summary>シーズン終了時間</summary>
        public long season_end_at;
        /// <summary>昇段時報酬グループID</summary>
        public int grade_levelup_reward_group_id;
        /// <summary>フラグ有効</summary>
        public byte enable_flag;
        /// <summary>切替先シーズンID</summary>
        public int change_base_season_id;
        /// <summary>シルバー開始時グレードレベル</summary>
        public int grade_rank_1_start_level;
        /// <summary>ゴールド開始時グレードレベル</summary>
        public int grade_rank_2_start_level;
        /// <summary>プラチナ開始時グレードレベル</summary>
        public int grade_rank_3_start_level;
        /// <summary>ダイヤモンド開始時グレードレベル</summary>
        public int grade_rank_4_start_level;
        /// <summary>ルビー開始時グレードレベル</summary>
        public int grade_rank_5_start_level;
        /// <summary>エメラルド開始時グレードレベル</summary>
        public int grade_rank_6_start_level;
        /// <summary>サファイヤ開始時グレードレベル</summary>
        public int grade_rank_7_start_level;
    }

    /// <summary>
    /// Field names must match the JSON keys exactly, because JsonUtility maps values by field name.
    /// </summary>
    [Serializable]
    public class _GAME_DATA
    {
        public int version;
        public bool updateLock;
        public List<GameDataGradeSeason> gameDataGradeSeason = new List<GameDataGradeSeason>();
    }

    /// <summary>
    /// Declares its own RESULT and CURRENT_TIME instead of deriving from ResponseBase, so it is
    /// parsed as a standalone shape.
    /// </summary>
    [Serializable]
    public class Response
    {
        public int RESULT;

        public _GAME_DATA GAME_DATA;

        public long CURRENT_TIME;
    }

    public static Response Data = null;

    public SCAPI_GameDataGradeSeason() : base()
    {
    }

    public override void Open()
    {
        ServerClient.Instance.createConnectGet("/config/gamedata/grade_season", null);
    }

    /// <summary>
    /// Returns true as soon as parsing completes, without comparing RESULT. A failure reply still
    /// replaces Data.
    /// </summary>
    public override bool Done(string res)
    {
        Data = JsonUtility.FromJson<Response>(res);
        return true;
    }
}
