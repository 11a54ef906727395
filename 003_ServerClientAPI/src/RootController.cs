/*
 * Keeps one scene-surviving root that sets up game data at startup. Init adds the inventory prefab
 * and resolves each data component from the XmlLoader child unless one is already assigned, then
 * loads the message tables. When no server connection is active, it also loads config and map data
 * locally and creates a save file if none has areas. StartServer initialises ServerClient only on
 * its first call. Load fully loads once; later calls reload config only when asked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RootController : SingletonMonoBehaviour<RootController>
{
	/// <summary>
	/// Resources path of the time-scale prefab created at the end of Init.
	/// </summary>
	static readonly string prefab_timescale = "util/TimeScaleController";

	[SerializeField]
	GameObject	prefab_diverinventory;

	[HideInInspector]
	[SerializeField]
	public GameObject xmlData;

	[HideInInspector]
	[SerializeField]
	public MapData mapData;
	[HideInInspector]
	[SerializeField]
	public DiversData diverData;
	[HideInInspector]
	[SerializeField]
	public SkillsData skillData;
	[HideInInspector]
	[SerializeField]
	public GoddessesData goddessData;
	[HideInInspector]
	[SerializeField]
	public EnemiesData enemyData;
	[HideInInspector]
	[SerializeField]
	public AttacksData attackData;
	[HideInInspector]
	[SerializeField]
	public GameSystemData gameSystemData;
	[HideInInspector]
	[SerializeField]
	public MessageData messageData;
	[HideInInspector]
	[SerializeField]
	public GemStatusData gemStatusData;

	public Dictionary<int,OverDiveSkillData>						overDiveSkillDictionary;
	public Dictionary< int, ServerClientAPI.ResponseData.CustomSkillGrade >	overDiveSkillGradeDictionary;
	public Dictionary< int, ServerClientAPI.ResponseData.CustomSkillReinforce >	overDiveSkillReinforceDictionary;

	// ★コンフィグ読み込み完了になったかどうか
	private bool bConfigLoaded = false;

	/// <summary>
	/// Guards StartServer so ServerClient.Init runs once.
	/// </summary>
	private bool bServerStarted = false;

	/// <summary>
	/// A duplicate destroys itself without running Init, so the data setup runs only once.
	/// </summary>
	void Awake(){
		if(this != Instance) // 二つ目以降は生成しない
		{
			Destroy(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject); // シーンが変わっても削除しない
		Init();
	}

	void Start()
	{
		Input.multiTouchEnabled = false;
	}

	void OnApplicationQuit()
	{
		// Saves on quit.
		SaveData.Save();
	}

	void Init()
	{
		NGUITools.AddChild( gameObject, prefab_diverinventory );
		GallerexBridge gallerex = GallerexBridge.Instance;

		// Inspector-assigned references are kept; only missing ones are fetched from the XmlLoader
		// child.
		if(xmlData==null)
			xmlData=this.transform.Find("XmlLoader").gameObject;
		if(mapData==null)
			mapData=xmlData.GetComponent<MapData>();
		if(diverData==null)
			diverData=xmlData.GetComponent<DiversData>();
		if(skillData==null)
			skillData=xmlData.GetComponent<SkillsData>();
		if(goddessData==null)
			goddessData=xmlData.GetComponent<GoddessesData>();
		if(enemyData==null)
			enemyData=xmlData.GetComponent<EnemiesData>();
		if(attackData==null)
			attackData=xmlData.GetComponent<AttacksData>();
		if(gameSystemData==null)
			gameSystemData=xmlData.GetComponent<GameSystemData>();
		if(messageData==null)
			messageData=xmlData.GetComponent<MessageData>();
		if( gemStatusData == null ) {
			gemStatusData = xmlData.GetComponent< GemStatusData >();
		}
		// The error table is loaded only here; Load reloads menu and game with the extra true
		// argument.
		messageData.Load("menu", "message_menu");
		messageData.Load("game", "message_game");
		messageData.Load("error", "message_error");

		// serverclient連動しない時の処理
		if ( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive == false ) {

			Load(false);

			mapData.LoadStageInfoReward();
			mapData.LoadStageDataXML();
			mapData.LoadAreaDataXML();
			mapData.LoadAreaDataXML_Episode2();
			SingletonMonoBehaviour<GlobalParamObject>.Instance.SetupStageInfo();

			if ( SaveData.Data.areaList.Count <= 0 ) {
				SaveData.CreateSaveFile();
			}
		}

		// The time-scale controller is created whether or not the server is connected.
		UnityEngine.Object.Instantiate(Resources.Load(prefab_timescale) as GameObject);
	}

	// サーバの初期化
	public void StartServer()
	{
		if( !bServerStarted )
		{
			bServerStarted = true;
			SingletonMonoBehaviour<ServerClient>.Instance.Init();
		}
	}

	/// <summary>
	/// The first call loads local DB data and all config. Later calls return early, reloading
	/// config, sounds, tips, messages and events only when bReload is true.
	/// </summary>
	public void Load( bool bReload = false )
	{
		if( bConfigLoaded )
		{
			// ★リロード時は、コンフィグリソースのみ読み込む
			if( bReload )
			{
				diverData.Load();
				skillData.Load();
				enemyData.Load();
				attackData.Load();
				gameSystemData.Load();
				goddessData.Load();
				SingletonMonoBehaviour<SoundManager>.Instance.Load();
				SingletonMonoBehaviour<MenuSystem>.Instance.Load();
                messageData.Load("menu", "message_menu", true);
				messageData.Load("game", "message_game", true);
                // イベントロード ★ここでよい?
				SingletonMonoBehaviour<EventManager>.Instance.Load();
			}

			return;
		}

		SingletonMonoBehaviour<ServerClientDB>.Instance.LoadLocalData();

		diverData.Load();
		skillData.Load();
		enemyData.Load();
		attackData.Load();
		gameSystemData.Load();
		goddessData.Load();
		SingletonMonoBehaviour<SoundManager>.Instance.Load();
		SingletonMonoBehaviour<MenuSystem>.Instance.Load();
        messageData.Load("menu", "message_menu", true);
		messageData.Load("game", "message_game", true);
        // イベントロード ★ここでよい?
		SingletonMonoBehaviour<EventManager>.Instance.Load();

		bConfigLoaded = true;
	}
}
