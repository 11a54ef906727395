/*
 * Asks the server to evolve several divers in one call and applies the coin balance it returns.
 * Open builds a POST URL from the session id, the access token and sc.currentStringParam, so the
 * caller must set that parameter first. Done parses the reply with LitJson, refreshes the clock
 * and token, and reports the result code. On RESULT 1 it fires the success callback and then
 * writes GAME_COIN into the saved money.
 */
using System.Security.Cryptography;

using System;
using System.Collections.Generic;

using UnityEngine;

#pragma warning disable 1591
#pragma warning disable 0108

public class SCAPI_DiverEvolveMulti : SCAPI_Base
{
	public static DiverEvolveMulti Data;	

	[System.Serializable()]
	public class DiverEvolveMulti
	{
		public int RESULT;
		public int GAME_COIN;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;

	}
	
	/// <summary>
	/// One diver record with its stats, evolve fields and skill lists; both skill lists start empty
	/// rather than null.
	/// </summary>
	[System.Serializable()]
	public class _NEW_DIVER
	{
		public int id;
		public int user_id;
		public int diver_id;
		public string diver_name;
		public int diver_rarity;
		public int diver_cost;
		public int diver_base_life;
		public int diver_base_attack;
		public int diver_base_heal;
		public int diver_level;
		public int diver_exp;
		public int diver_life;
		public int diver_attack;
		public int diver_heal;
		public int diver_life_promote;
		public int diver_attack_promote;
		public int diver_heal_promote;
		public int diver_param_promote_count;
		public int diver_param_promote_reset_count;
		public int param_promote_limit_count;
		public int diver_skill_auto;
		public int diver_skill_auto_level;
		public int diver_skill;
		public int diver_skill_level;
		public int diver_overlap_reinforce_count;
		public int diver_category_id;
		public int diver_attribution;
		public int diver_attribution_sub;
		public int diver_grow_type;
		public int diver_max_level;
		public int diver_max_level_over;
		public int diver_max_level_over_limit;
		public int diver_evolve;
		public int diver_evolve_id;
		public int diver_evolve_cost;
		public int diver_evolve_card1;
		public int diver_evolve_card2;
		public int diver_evolve_card3;
		public int diver_evolve_card4;
		public int diver_evolve_card5;
		public long created_at;

		public int custom_od_skill_release_count;
		public List <DiversData.JSON_OverDiveSkill> overdiveSkill = new List <DiversData.JSON_OverDiveSkill>();
		public List <DiversData.JSON_CustomOverDiveSkill> customOverdiveSkill = new List <DiversData.JSON_CustomOverDiveSkill>();
	}
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// The last path segment is whatever currentStringParam holds when Open runs; nothing here
		// builds or checks it.
		sc.createConnectPost_SID("/diver/evolve/multi/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}

	public override bool Done (string res)
	{
		Data = LitJson.JsonMapper.ToObject <DiverEvolveMulti>(res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		// Any RESULT other than 1 returns false and leaves the saved coin count unchanged;
		// ResultCode has already received the code.
		if (Data.RESULT == 1) {
			OnSuccessOneShot ();
			// OnSuccessOneShot runs before this check, so the success callback still fires when
			// the connection is no longer active and the money update is skipped.
			if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive){
				SaveData.GameData gameData = SaveData.Data;
				gameData.Money = (CheckedInt)Data.GAME_COIN;
			}
			return true;
		} else {
			return false;
		}
	}
}
