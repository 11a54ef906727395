/*
 * Holds goddess and goddess-skill master data keyed by id. The data comes either from server
 * responses passed to the two LoadXxxJson methods or, through Load, from bundled text resources of
 * the same shape. Each loader clears its dictionary and rebuilds it from the response's GAME_DATA
 * list, turning the JSON row classes at the bottom into the runtime GoddessData and
 * GoddessSkillData. A later load therefore replaces everything an earlier one put there. Goddess
 * resources are parsed with Unity's JsonUtility and skill resources with LitJson's JsonMapper.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 女神と女神スキルのマスターデータ。サーバーの /config/gamedata/goddess と goddess_skill の返答、
/// 接続しない時は Resources の goddess と goddess_skill(同じ形の JSON)を読む。
/// </summary>
public class GoddessesData : MonoBehaviour
{
	public class GoddessData
	{
		/// <summary>
		/// These two sizes fix the length of the dialogue arrays below; loading copies at most this
		/// many lines per list and drops the rest.
		/// </summary>
		public const int DIALOGUE_DEF_NUM = 5;	// 待機の台詞(登場、延長、以降は通常)
		public const int DIALOGUE_ATK_NUM = 3;	// 攻撃の台詞

		public int id;
		public int image_id;
		public int diver_id;
		public int episode_id;
		public int attribution;		// 1 白 2 赤 3 青 4 緑 5 紫 99 全属性
		public int skill_id;
		public string god_en_name;
		public string god_info;
		public string voice_select;
		public string voice_home;
		public Color bg_color;
		public float menu_offsetX;
		public float menu_offsetY;
		/// <summary>
		/// Slots the JSON does not fill stay null, e.g. a two-line dialogue_def leaves indexes 2 to
		/// 4 null.
		/// </summary>
		public string[] dialogue_def = new string[DIALOGUE_DEF_NUM];
		public string[] dialogue_atk = new string[DIALOGUE_ATK_NUM];
	}

	public class GoddessSkillData
	{
		public int id;
		public string prog_id;
		public string skill_name;
		public string skill_info_text;
		public float rate;
		public int num;
		public ELEMENT element;
		public string option;
	}

	public Dictionary<int, GoddessData> GoddessDataSets = new Dictionary<int, GoddessData>();
	public Dictionary<int, GoddessSkillData> GoddessSkillSets = new Dictionary<int, GoddessSkillData>();

	/// <summary>
	/// A missing resource skips that table and leaves its dictionary as it was; only a found
	/// resource clears and refills it.
	/// </summary>
	public void Load()
	{
		TextAsset goddess = Resources.Load("goddess") as TextAsset;
		if (goddess != null) {
			LoadGoddessDataJson(JsonUtility.FromJson<JSON_GoddessData>(goddess.text));
		}
		TextAsset skill = Resources.Load("goddess_skill") as TextAsset;
		if (skill != null) {
			LoadGoddessSkillDataJson(LitJson.JsonMapper.ToObject<JSON_GoddessSkillData>(skill.text));
		}
	}

	public void LoadGoddessDataJson(JSON_GoddessData data)
	{
		GoddessDataSets.Clear();
		foreach (JSON_gameDataGoddess json in data.GAME_DATA.gameDataGoddess) {
			GoddessData add = new GoddessData();
			add.id = json.id;
			add.image_id = json.image_id;
			add.diver_id = json.diver_id;
			add.episode_id = json.episode_id;
			add.attribution = json.attribution;
			add.skill_id = json.skill_id;
			add.god_en_name = json.god_en_name;
			add.god_info = json.god_info;
			add.voice_select = json.voice_select;
			add.voice_home = json.voice_home;
			add.bg_color = HexColor(json.bg_color);
			add.menu_offsetX = json.menu_offsetX;
			add.menu_offsetY = json.menu_offsetY;
			// The null check sits in the loop condition so an absent list copies nothing, and the
			// loop stops at whichever is shorter, the JSON list or the fixed array.
			for (int i = 0; json.dialogue_def != null && i < json.dialogue_def.Count && i < GoddessData.DIALOGUE_DEF_NUM; i++) {
				add.dialogue_def[i] = json.dialogue_def[i];
			}
			for (int i = 0; json.dialogue_atk != null && i < json.dialogue_atk.Count && i < GoddessData.DIALOGUE_ATK_NUM; i++) {
				add.dialogue_atk[i] = json.dialogue_atk[i];
			}
			// Indexing rather than Add lets a repeated id overwrite the earlier row instead of
			// throwing.
			GoddessDataSets[add.id] = add;
		}
	}

	public void LoadGoddessSkillDataJson(JSON_GoddessSkillData data)
	{
		GoddessSkillSets.Clear();
		foreach (JSON_gameDataGoddessSkill json in data.GAME_DATA.gameDataGoddessSkill) {
			GoddessSkillData add = new GoddessSkillData();
			add.id = json.id;
			add.prog_id = json.prog_id;
			add.skill_name = json.skill_name;
			add.skill_info_text = json.skill_info_text;
			// The JSON rate is a double and is narrowed to float here; element is cast to ELEMENT
			// without a range check, so an unlisted number passes through unchanged.
			add.rate = (float)json.rate;
			add.num = json.num;
			add.element = (ELEMENT)json.element;
			add.option = json.option;
			GoddessSkillSets[add.id] = add;
		}
	}

	// "#RRGGBB"
	static Color HexColor(string hex)
	{
		// Null or empty colour text falls back to white instead of being parsed.
		if (string.IsNullOrEmpty(hex)) {
			return Color.white;
		}
		// The leading '#' is optional. For example, "#FF8000" gives 0xFF8000, split into red
		// 255/255 = 1, green 128/255 ≈ 0.502 and blue 0, with alpha left at 1. Text that is not
		// hexadecimal makes Convert.ToInt32 throw FormatException.
		int rgb = Convert.ToInt32(hex.TrimStart('#'), 16);
		return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f);
	}

	#region Module
	/// <summary>
	/// Row shapes for the server and resource JSON; field names must match the JSON keys for the
	/// parsers to fill them.
	/// </summary>
	[Serializable]
	public class JSON_gameDataGoddess
	{
		public int id;
		public int image_id;
		public int diver_id;
		public int episode_id;
		public int attribution;
		public int skill_id;
		public string god_en_name;
		public string god_info;
		public string voice_select;
		public string voice_home;
		public string bg_color;
		public float menu_offsetX;
		public float menu_offsetY;
		public List<string> dialogue_def;
		public List<string> dialogue_atk;
	}

	[Serializable]
	public class JSON_GODDESS_GAME_DATA
	{
		public List<JSON_gameDataGoddess> gameDataGoddess;
	}

	[Serializable]
	public class JSON_GoddessData : ServerClientAPI.ResponseData.ResponseBase
	{
		public JSON_GODDESS_GAME_DATA GAME_DATA;
	}

	[Serializable]
	public class JSON_gameDataGoddessSkill
	{
		public int id;
		public string prog_id;
		public string skill_name;
		public string skill_info_text;
		public double rate;
		public int num;
		public int element;
		public string option;
	}

	[Serializable]
	public class JSON_GODDESS_SKILL_GAME_DATA
	{
		public List<JSON_gameDataGoddessSkill> gameDataGoddessSkill;
	}

	[Serializable]
	public class JSON_GoddessSkillData : ServerClientAPI.ResponseData.ResponseBase
	{
		public JSON_GODDESS_SKILL_GAME_DATA GAME_DATA;
	}
	#endregion
}
