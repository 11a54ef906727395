/*
 * Defines the two scenario gallery server calls and the shapes their JSON replies map into. Each
 * API's Open builds a GET path from the server client's session ID and access token. Done parses
 * the reply with LitJson into a static Data field, replacing the previous one, then updates server
 * time and token and checks the result code. The list reply feeds the gallery view. The detail
 * reply, whose path also carries the server client's current string parameter, feeds the detail
 * view.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// シナリオギャラリー リストAPI
/// </summary>
public class SCAPI_ScenarioGalleryMaster : SCAPI_Base
{
	/// <summary>
	/// データ
	/// </summary>
	static public ScenarioGalleryMaster Data = new ScenarioGalleryMaster();
	
	/// <summary>
	/// シナリオギャラリー リストAPI
	/// </summary>
	[System.Serializable]
	public class ScenarioGalleryMaster
	{
		/// <summary>
		/// Defaults to success, so a reply without RESULT is treated as successful.
		/// </summary>
		public int RESULT = (int)RESULT_TYPE.SUCCESS;
		public List<_SCENARIO_MASTER_LIST> SCENARIO_MASTER_LIST = new List<_SCENARIO_MASTER_LIST>();
		public long CURRENT_TIME;
		public string ACCESS_TOKEN_REGEN;
	}
	
	/// <summary>
	/// _SCENARIO_MASTER_LIST
	/// </summary>
	[System.Serializable]
	public class _SCENARIO_MASTER_LIST
	{
		public long stage_master_id;
		public int user_clear_scenario_count;
		public int total_scenario_count;
		public string stage_name;
		public string chapter_title;
		public int ip_flag;
		public int scenario_view_priority;
	}
	
	/// <summary>
	/// CTOR
	/// </summary>
	public SCAPI_ScenarioGalleryMaster() {}
	
	/// <summary>
	/// API Open
	/// </summary>
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet("/game/specialstage/scenario/list/master/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
	}
	
	/// <summary>
	/// APIの戻りをえる
	/// </summary>
	public override bool Done(string res)
	{
		// データ取得
		Data = LitJson.JsonMapper.ToObject<ScenarioGalleryMaster>(res);
		// サーバー時間更新
		UpdateTime(Data.CURRENT_TIME);
		// トークン更新
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		// Result値チェック
		ResultCode(Data.RESULT);
		// Only SUCCESS fires the one-shot success callback and returns true. WARNING_EXIST and any
		// other code fall through to false, and by then Data has already been replaced.
		switch ( Data.RESULT )
		{
		default:
		// 試合中
		case (int)RESULT_TYPE.WARNING_EXIST:
			break;
		// 成功
		case (int)RESULT_TYPE.SUCCESS:
			// 出来た場合のみ成功扱い
			OnSuccessOneShot();
			return true;
		}
		return false;
	}
}


/// <summary>
/// シナリオギャラリー 詳細API
/// </summary>
public class SCAPI_ScenarioGalleryDetail : SCAPI_Base
{
	/// <summary>
	/// データ
	/// </summary>
	static public ScenarioGalleryDetail Data = new ScenarioGalleryDetail();
	
	/// <summary>
	/// シナリオギャラリー 詳細API
	/// </summary>
	[System.Serializable]
	public class ScenarioGalleryDetail
	{
		public int RESULT = (int)RESULT_TYPE.SUCCESS;
		/// <summary>
		/// Unlike the lists, this has no initializer, so it stays null until a reply containing it
		/// is parsed.
		/// </summary>
		public _SCENARIO_MASTER SCENARIO_MASTER;
		public List<_SCENARIO_GRADE_LIST> SCENARIO_GRADE_LIST = new List<_SCENARIO_GRADE_LIST>();
		public long CURRENT_TIME;
		public string ACCESS_TOKEN_REGEN;
	}
	
	/// <summary>
	/// _SCENARIO_MASTER
	/// </summary>
	[System.Serializable]
	public class _SCENARIO_MASTER
	{
		public List<int> story_standing_diver_ids = new List<int>();
		public string stage_name;
		public string chapter_title;
	}
	
	/// <summary>
	/// _SCENARIO_GRADE_LIST
	/// </summary>
	[System.Serializable]
	public class _SCENARIO_GRADE_LIST
	{
		public int stage_id;
		public int grade_type;
		public string stage_name;
		public string chapter_title;
		public string scenario_title;
		public string scenario_desc;
		public int stage_clear_count;
	}

	
	/// <summary>
	/// CTOR
	/// </summary>
	public SCAPI_ScenarioGalleryDetail() {}
	
	/// <summary>
	/// API Open
	/// </summary>
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// The session ID and token are joined by @, and currentStringParam is appended as the last
		// path segment.
		sc.createConnectGet("/game/specialstage/scenario/list/grade/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
	
	/// <summary>
	/// APIの戻りをえる
	/// </summary>
	public override bool Done(string res)
	{
		// データ取得
		Data = LitJson.JsonMapper.ToObject<ScenarioGalleryDetail>(res);
		// サーバー時間更新
		UpdateTime(Data.CURRENT_TIME);
		// トークン更新
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		// Result値チェック
		ResultCode(Data.RESULT);
		// Same handling as the list API: the result is true only on SUCCESS.
		switch ( Data.RESULT )
		{
		default:
		// 試合中
		case (int)RESULT_TYPE.WARNING_EXIST:
			break;
		// 成功
		case (int)RESULT_TYPE.SUCCESS:
			// 出来た場合のみ成功扱い
			OnSuccessOneShot();
			return true;
		}
		return false;
	}
}
