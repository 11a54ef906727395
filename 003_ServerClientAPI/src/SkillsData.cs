/*
 * Holds the leader-skill and diver-skill definitions, each keyed by id, plus three profile assets
 * that Load fetches through GameResourceManager. The two LoadXxxJson methods parse a JSON payload
 * with JsonUtility, empty the matching dictionary and rebuild it entry by entry, parsing
 * generic_param into a list of dictionaries along the way. Display text such as names and
 * descriptions is not stored on the entries; it is read lazily from the profile masters held by
 * the SkillsData instance that RootController exposes as skillData. The WriteXxxJson methods run
 * the other way: they copy each entry, profile text included, into the JSON shapes, serialize with
 * LitJson, pass the string through MenuUtil.ReplaceBRToTag and write it to a file.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using LitJson;
using System.IO;
/// <summary>
/// スキル
///     マジックポイント(のうりょく)によって使用可能な特殊行動
/// </summary>
public class SkillsData : MonoBehaviour {

	//--------------[ main param

	/// <summary> ダイバーズスキル </summary>
	[System.NonSerialized]
	public ProfileMaster_Skill profileMaster_Skill;
	
	/// <summary> リーダースキル </summary>
	[System.NonSerialized]
	public ProfileMaster_LeaderSkill profileMaster_LeaderSkill;

	/// <summary> オーバーダイブスキル </summary>
	[System.NonSerialized]
	public ProfileMaster_OverDiveSkill profileMaster_ODSkill;

	
	//--------------[ param

	
	public class LeaderSkillData {
		public int id; //ID
		public string prog_id; //プログラムID
		public float rate; //倍率
		public int num; //倍数
		public float greater_rate; //明示間より大きな数値に与える倍率
		public float less_rate; //明示間より小さな数値に与える倍率
		public int ch_num; //攻撃力増減表記倍率
		/// <summary>
		/// Filled with exactly seven entries, color0 through color6 in order, by
		/// LoadLeaderSkillDataJson; WriteLeaderSkillJson reads indexes 0 to 6, so an entry built
		/// elsewhere needs at least seven colors.
		/// </summary>
		public List<string> colors = new List<string>();
		ProfileData_LeaderSkill _profile;
		/// <summary>
		/// Parsed form of generic_param; the raw string is kept too, so the writer can emit it
		/// unchanged.
		/// </summary>
		public List< Dictionary<string,string> > genericParamDic = new List< Dictionary<string,string> >(); //汎用オプション
		public string generic_param; //汎用オプション(元の文字列)

		/// <summary>
		/// These text properties go through profile, so they depend on profile data rather than on
		/// anything set by the JSON loader.
		/// </summary>
		public string name		{ get { return profile.name; } }			// 名称
		public string name_cutin{ get { return profile.name_cutin; } }		// カットインスキル名
		public string info_cutin{ get { return profile.info_cutin; } }		// カットイン説明文
		public string info_text	{ get { return profile.info_text; } }		// 説明文

		//　プロファイル
		ProfileData_LeaderSkill profile{
			// The master is reached through the RootController singleton, not through the
			// enclosing instance, so profile text only appears once Load has run on that
			// particular SkillsData.
			get{
				if( _profile == null )
				{
					ProfileMaster_LeaderSkill profileMaster = SingletonMonoBehaviour<RootController>.Instance.skillData.profileMaster_LeaderSkill;
					// Unity's bool conversion treats an unassigned or destroyed asset as false, so
					// lookups are skipped until Load has filled profileMaster_LeaderSkill.
					if( profileMaster ){
						_profile = profileMaster.GetOrDefault( id );
					}
				}
				// The dummy is returned but never cached in _profile, so a later access retries
				// the lookup; a profile that is found is cached for the entry's lifetime.
				return _profile ?? ProfileMaster<ProfileData_LeaderSkill>.dummy;
			}
		}

		/// <summary>
		/// Matches the seven color0..color6 slots of the JSON form.
		/// </summary>
		public static int COLOR_NUM = 7;
	}

	/// <summary>
	/// Field names must match the JSON keys exactly, because JsonUtility and JsonMapper map by
	/// name.
	/// </summary>
	[Serializable]
	public class JSON_gameDataLeaderSkill {
		public int			id;
		public string		name;
		public string		name_cutin;
		public string		info_cutin;
		public string		info_text;
		public string		prog_id;
		public double		rate;
		public int			num;
		public double		greater_rate;
		public double		less_rate;
		public int			ch_num;
		public string		color0;
		public string		color1;
		public string		color2;
		public string		color3;
		public string		color4;
		public string		color5;
		public string		color6;
		public string		generic_param;
	}

	[Serializable]
	public class JSON_GAME_DATA_LEADER_SKILL{
		/// <summary>
		/// The JSON key for the leader-skill list is gameDataAutoSkill, so incoming data must use
		/// that name.
		/// </summary>
		public List<JSON_gameDataLeaderSkill>	gameDataAutoSkill;
	}
	[Serializable]
	public class JSON_LeaderSkillData {
		public int		RESULT;
		public JSON_GAME_DATA_LEADER_SKILL GAME_DATA;
	}
	//　リーダースキル定義
	public Dictionary<int, LeaderSkillData>  LeaderSkillSets = new Dictionary<int, LeaderSkillData>();

	public  class SkillData {
		public int id; //ID
		public int cost; //消費マジックポイント(MP)
		public int max_lv; //スキルレベル
		public string prog_id; //プログラムID
		public int dmg_rate; //ダメージ倍率
		public int p_heal; //回復倍率
		public string src_color; //移動元色
		public string dst_color; //移動先色
		public string rm_color; //消す色
		public string type; //　発動ターンの所定ダメージを与える処理にする時はこの値が変わります
		public int num; //倍数
		//入れ替えエリア
		public int rc_left;
		public int rc_top;
		public int rc_right;
		public int rc_bottom;
		ProfileData_Skill _profile;
		public List< Dictionary<string,string> > genericParamDic = new List< Dictionary<string,string> >(); //汎用オプション
		public string generic_param; //汎用オプション(元の文字列)

		public string diver_name	{ get { return profile.diver_name; } }		// ユニット名
		public string name			{ get { return profile.name; } }			// スキル名
		public string name_cutin	{ get { return profile.name_cutin; } }		// カットインスキル名
		public string info_text		{ get { return profile.info_text; } }		// 説明文
		public string info_guide_text	{ get { return profile.info_guide_text; } }	//ガイドテキスト

		//　プロファイル
		ProfileData_Skill profile{
			// Same lazy lookup as the leader-skill profile, but against profileMaster_Skill; a
			// miss yields the shared dummy and is retried on the next access.
			get{
				if( _profile == null )
				{
					ProfileMaster_Skill profileMaster = SingletonMonoBehaviour<RootController>.Instance.skillData.profileMaster_Skill;
					if( profileMaster ){
						_profile = profileMaster.GetOrDefault( id );
					}
				}
				return _profile ?? ProfileMaster<ProfileData_Skill>.dummy;
			}
		}
	}

	[Serializable]
	public class JSON_gameDataDiverSkill {
		public int			id;
		public string		diver_name;
		public string		name;
		public string		name_cutin;
		public string		info_text;
		public string		info_guide_text;
		public int			cost;
		public int			max_lv;
		public string		prog_id;
		public int			dmg_rate;
		public int			p_heal;
		public string		src_color;
		public string		dst_color;
		public string		rm_color;
		public string		type;
		public int			num;
		public int			rc_left;
		public int			rc_top;
		public int			rc_right;
		public int			rc_bottom;
		public string		generic_param;
	}

	[Serializable]
	public class JSON_GAME_DATA_DIVER_SKILL{
		public List<JSON_gameDataDiverSkill>	gameDataSkill;
	}
	[Serializable]
	public class JSON_DiverSkillData {
		public int		RESULT;
		public JSON_GAME_DATA_DIVER_SKILL GAME_DATA;
	}
	
	//　ダイバースキル定義
	public Dictionary<int, SkillData> SkillSets = new Dictionary<int, SkillData>();

	/// <summary>
	/// Returns the inner text of the first element with the tag, or "0" when none exists, so getInt
	/// gives 0 for a missing tag; int.Parse throws on non-numeric text.
	/// </summary>
	string getString(XmlDocument doc, string tag) {
		XmlNodeList notes = doc.GetElementsByTagName(tag);
		foreach(XmlNode note in notes) {
			return note.InnerText;
		}
		return "0";
	}
	int getInt(XmlDocument doc, string tag) {
		return int.Parse(getString(doc, tag));
	}
	
	/// <summary> ロード </summary>
	public void Load() {
		// Each profile asset is loaded under its own type name, e.g. the asset named
		// "ProfileMaster_Skill".
		profileMaster_Skill = GameResourceManager.Instance.LoadAsset<ProfileMaster_Skill>(typeof(ProfileMaster_Skill).Name);
		profileMaster_LeaderSkill = GameResourceManager.Instance.LoadAsset<ProfileMaster_LeaderSkill>(typeof(ProfileMaster_LeaderSkill).Name);
		profileMaster_ODSkill = GameResourceManager.Instance.LoadAsset<ProfileMaster_OverDiveSkill>(typeof(ProfileMaster_OverDiveSkill).Name);
	}

	public void LoadLeaderSkillDataJson(string text){
		LoadLeaderSkillDataJson(JsonUtility.FromJson<JSON_LeaderSkillData>(text));
	}
	public void LoadLeaderSkillDataJson( JSON_LeaderSkillData data ){
		// Clearing first makes each load a full replacement; entries absent from the new data do
		// not survive.
		LeaderSkillSets.Clear();
		
		foreach( var skillData in data.GAME_DATA.gameDataAutoSkill ) {
			LeaderSkillData add = new LeaderSkillData();
			add.id					= skillData.id;
			add.prog_id				= skillData.prog_id;
			// rate, greater_rate and less_rate arrive as double and are narrowed to float here, so
			// values keep only float precision.
			add.rate				= (float)skillData.rate;
			add.num					= skillData.num;
			add.greater_rate		= (float)skillData.greater_rate;
			add.less_rate			= (float)skillData.less_rate;
			add.ch_num				= skillData.ch_num;
			add.colors.Add( skillData.color0 );
			add.colors.Add( skillData.color1 );
			add.colors.Add( skillData.color2 );
			add.colors.Add( skillData.color3 );
			add.colors.Add( skillData.color4 );
			add.colors.Add( skillData.color5 );
			add.colors.Add( skillData.color6 );
			// The parsed list replaces the empty list created by the field initializer.
			add.genericParamDic		= StringParser.ParseOfListValue(skillData.generic_param);
			add.generic_param		= skillData.generic_param;
			
			// Dictionary.Add throws ArgumentException if the payload repeats an id, leaving the
			// entries added before it in place.
			LeaderSkillSets.Add( skillData.id, add );
		}
	}
		
	public void WriteLeaderSkillJson(string path){
		JSON_LeaderSkillData skillData = new JSON_LeaderSkillData();
		skillData.GAME_DATA = new JSON_GAME_DATA_LEADER_SKILL();
		skillData.GAME_DATA.gameDataAutoSkill = new List<JSON_gameDataLeaderSkill>();

		foreach( var dic in LeaderSkillSets ) {
			var data = dic.Value;
			var add = new JSON_gameDataLeaderSkill();
			add.id						= data.id;
			// name, name_cutin, info_cutin and info_text come from the profile lookup, so the file
			// gets the dummy profile's text for any id the master cannot supply.
			add.name					= data.name;
			add.name_cutin				= data.name_cutin;
			add.info_cutin				= data.info_cutin;
			add.info_text				= data.info_text;
			add.prog_id					= data.prog_id;
			add.rate					= data.rate;
			add.num						= data.num;
			add.greater_rate			= data.greater_rate;
			add.less_rate				= data.less_rate;
			add.ch_num					= data.ch_num;
			add.color0					= data.colors[0];
			add.color1					= data.colors[1];
			add.color2					= data.colors[2];
			add.color3					= data.colors[3];
			add.color4					= data.colors[4];
			add.color5					= data.colors[5];
			add.color6					= data.colors[6];
			add.generic_param			= data.generic_param;
			skillData.GAME_DATA.gameDataAutoSkill.Add(add);
		}
		
		// Writing uses LitJson's JsonMapper while reading uses Unity's JsonUtility; both rely on
		// the same public field names.
		string json = JsonMapper.ToJson(skillData);
		MenuUtil.ReplaceBRToTag (ref json);
		// StreamWriter(path) creates the file or overwrites an existing one.
		StreamWriter writer = new StreamWriter(path);
		writer.WriteLine(json);
		writer.Close();
		writer.Dispose();
	}
		
	public void LoadDiverSkillDataJson(string text){
		LoadDiverSkillDataJson( JsonUtility.FromJson<JSON_DiverSkillData>(text) );
	}
	public void LoadDiverSkillDataJson( JSON_DiverSkillData data ){
		// As with leader skills, the set is rebuilt from scratch and a repeated id makes the Add
		// below throw.
		SkillSets.Clear();
		
		foreach( var skillData in data.GAME_DATA.gameDataSkill ) {
			SkillData add = new SkillData();
			add.id					= skillData.id;
			add.cost				= skillData.cost;
			add.max_lv				= skillData.max_lv;
			add.prog_id				= skillData.prog_id;
			add.dmg_rate			= skillData.dmg_rate;
			add.p_heal				= skillData.p_heal;
			add.src_color			= skillData.src_color;
			add.dst_color			= skillData.dst_color;
			add.rm_color			= skillData.rm_color;
			add.type				= skillData.type;
			add.num					= skillData.num;
			add.rc_left				= skillData.rc_left;
			add.rc_top				= skillData.rc_top;
			add.rc_right			= skillData.rc_right;
			add.rc_bottom			= skillData.rc_bottom;
			// Stored alongside the raw generic_param so WriteDiverSkillJson can write back the
			// original string.
			add.genericParamDic		= StringParser.ParseOfListValue(skillData.generic_param);
			add.generic_param		= skillData.generic_param;
			
			SkillSets.Add( skillData.id, add );
		}
	}
		
	public void WriteDiverSkillJson(string path){
		JSON_DiverSkillData skillData = new JSON_DiverSkillData();
		skillData.GAME_DATA = new JSON_GAME_DATA_DIVER_SKILL();
		skillData.GAME_DATA.gameDataSkill = new List<JSON_gameDataDiverSkill>();

		foreach( var dic in SkillSets ) {
			var data = dic.Value;
			var add = new JSON_gameDataDiverSkill();
			add.id						= data.id;
			// diver_name, name, name_cutin, info_text and info_guide_text are taken from
			// profileMaster_Skill through the profile getter, not from the loaded JSON.
			add.diver_name				= data.diver_name;
			add.name					= data.name;
			add.name_cutin				= data.name_cutin;
			add.info_text				= data.info_text;
			add.info_guide_text			= data.info_guide_text;
			add.cost					= data.cost;
			add.max_lv					= data.max_lv;
			add.prog_id					= data.prog_id;
			add.dmg_rate				= data.dmg_rate;
			add.p_heal					= data.p_heal;
			add.src_color				= data.src_color;
			add.dst_color				= data.dst_color;
			add.rm_color				= data.rm_color;
			add.type					= data.type;
			add.num						= data.num;
			add.rc_left					= data.rc_left;
			add.rc_top					= data.rc_top;
			add.rc_right				= data.rc_right;
			add.rc_bottom				= data.rc_bottom;
			add.generic_param			= data.generic_param;
			skillData.GAME_DATA.gameDataSkill.Add(add);
		}
		
		// The entries are written in dictionary enumeration order, which need not follow id order.
		string json = JsonMapper.ToJson(skillData);
		MenuUtil.ReplaceBRToTag (ref json);
		StreamWriter writer = new StreamWriter(path);
		writer.WriteLine(json);
		writer.Close();
		writer.Dispose();
	}
}
