using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.Linq;


public partial class EventManager : SingletonMonoBehaviour<EventManager>
{
	/// <summary>
	/// Pixels added to the background and effect image width and height, so the shake keeps the
	/// edges covered.
	/// </summary>
	const int kShakeSize = 15;

	public const string TRIGGER_DIVE_NORMAL = "dive";            // 通常ダイブ完了
	public const string TRIGGER_DIVE_SPECIAL = "dive_special";   // 特殊ダイブ完了
	public const string TRIGGER_DIVE_RANKING = "dive_ranking";   // ランキングダイブ完了
	public const string TRIGGER_CLEAR_NORMAL = "clear_stg";      // 通常クリア画面終了
	public const string TRIGGER_CLEAR_SPECIAL = "clear_special_stg"; // 特殊クリア画面終了	
	public const string TRIGGER_CLEAR_RANKING = "clear_ranking_stg";     // ランキングクリア画面終了
	public const string TRIGGER_WITCH_UNLOCK = "witch_unlock";   // Witchアンロック	
	public const string TRIGGER_RANKING = "ranking";   // ランキング報酬受け取り
	public const int    TRIGGER_RANKING_ID = 1;   // ランキング世界一
	public const string TRIGGER_RANKING_GRADE_UP = "ranking_grade_up"; //シーズン終了グレードアップ
	public const string TRIGGER_RANKING_GRADE_UP_EP2 = "ranking_grade_up_ep2"; //シーズン終了グレードアップ episode 2


	public const string LEFT_CHARACTER_IMAGE_PANEL = "Cal_01/ev_cal_face";
	public const string LEFT_CHARACTER_IMAGE_PATH = "Cal_01/ev_cal_face/ev_cal_01";
	public const string LEFT_CHARACTER_FACE_IMAGE_PATH = "Cal_01/ev_cal_face/ev_cal_01/face";
	public const string LEFT_CHARACTER_BLOOM_IMAGE_PATH = "Cal_01/ev_cal_face/ev_cal_bloom_01";
	public const string LEFT_CHARACTER_BLOOM_FACE_IMAGE_PATH = "Cal_01/ev_cal_face/ev_cal_bloom_01/face";

	public const string RIGHT_CHARACTER_IMAGE_PANEL = "Cal_02/ev_cal_face";
	public const string RIGHT_CHARACTER_IMAGE_PATH = "Cal_02/ev_cal_face/ev_cal_02";
	public const string RIGHT_CHARACTER_FACE_IMAGE_PATH = "Cal_02/ev_cal_face/ev_cal_02/face";
	public const string RIGHT_CHARACTER_BLOOM_IMAGE_PATH = "Cal_02/ev_cal_face/ev_cal_bloom_02";
	public const string RIGHT_CHARACTER_BLOOM_FACE_IMAGE_PATH = "Cal_02/ev_cal_face/ev_cal_bloom_02/face";
	
	public const string EFFECT_IMAGE_PATH = "Effect/image";

	/// <summary>
	/// Depths of the portrait panels; the speaking side gets FRONT.
	/// </summary>
	const int CHARACTER_PRIORITY_DEFAULT = 50;
	const int CHARACTER_PRIORITY_FRONT = 51;
	const int CHARACTER_RPIORITY_BACK = 49;

	/// <summary>
	/// Face texture crop: it starts at 0.15 and spans 0.75 of the texture on each axis.
	/// </summary>
	public const float CHARACTER_FACE_UV_RECT_XY = 0.15f;
	public const float CHARACTER_FACE_UV_RECT_WH = 0.75f;

	/// <summary>
	/// ジャンプ命令で指定する要素予約語.
	/// </summary>
	private class JumpElementType {
		/// <summary>
		/// Indices into a jump string split on ':'.
		/// </summary>
		public const int EVENT = 0;				// (1)イベントID.
		public const int ATTRIBUTE_TAG = 1;		// (2)属性タグ.
		public const int TAG_1 = 2;				// (3)タグ１.
		public const int TAG_2 = 3;				// (4)タグ２（使われてない）.
		public const int TAG_3 = 4;				// (5)タグ３（使われてない）.

		public const string EVENT_END = "end";	// イベント終了コード.
	};

	/// <summary>
    /// イベントエンドコールバックデリゲート型
	/// </summary>
	[HideInInspector]
	public delegate void eventEndCallBack(int param);

	/// <summary>
    /// イベントエンドコールバック実態
	/// </summary>
	[HideInInspector]
	public eventEndCallBack EventEnd = null;

	/// <summary>
	/// アンロックされた魔女・女神ID
	/// </summary>
	[HideInInspector]
	public int UnlockedID = 0;

	/// <summary>
	/// イベント起動でONになるフラグ.
	/// </summary>
	[HideInInspector]
	public int SelectIndex = -1;

	/// <summary>
	/// イベントスキップフラグ
	/// </summary>
	bool	skipTouch = false;

	/// <summary>
	/// メニュー用防止
	/// </summary>
	bool	menuTouch = false;
	int		menuTouchParam = 0;

	/// <summary>
	/// イベント一時禁止
	/// </summary>
	public bool	EventActive = true;

	/// <summary>
	/// デバッグフラグ
	/// </summary>
	public bool		debugSw		= false;
	
	/// <summary>
	/// ロードフラグ
	/// </summary>
	public bool		debugReload = false;

	/// <summary>
	/// Debugイベント名
	/// </summary>
	public string	debugEvent = string.Empty;

	/// <summary>
	/// イベントPrefabオブジェクト
	/// </summary>
	public GameObject	eventObject = null;

	/// <summary>
	/// イベントデータ情報
	/// </summary>
	public EventData	eventData = null;

	/// <summary>
	/// イベントデータリスト
	/// </summary>
	public Dictionary<string, EventData>	eventList = new Dictionary<string, EventData>();

	/// <summary>
	/// 起動データリスト
	/// </summary>
	public List<EventData>	startList = new List<EventData>();

	/// <summary>
	/// 起動リクエスト
	/// </summary>
	public List<EventTrigger>	eventReq = new List<EventTrigger>();

	/// <summary>
	/// EventManager内部専用XmlLIstデータ
	/// XMLを読み込むメソッドでのみ使用する
	/// </summary>
	[HideInInspector]
	List<string>	eventXmlList = new List<string>();

	/// <summary>
	/// EventManager内部専用XmlListデータ
	/// XMLを読み込むメソッドでのみ使用する
	/// </summary>
	Dictionary<string, EventImageData> eventImageList = new Dictionary<string, EventImageData>();

	/// <summary>
	/// コンバートフレーム仕様
	/// </summary>
	readonly string	base_ev_frame_L01 = "tx_ev_frame_01";
	/// <summary>
	/// Default frames: the left side goes 01 then 02, the right side 02 then 01.
	/// </summary>
	readonly string	base_ev_frame_L02 = "tx_ev_frame_02";
	readonly string	base_ev_frame_R01 = "tx_ev_frame_02";
	readonly string	base_ev_frame_R02 = "tx_ev_frame_01";

	/// <summary>
	/// コンバート用フレーム変更データ
	/// </summary>
	string base_ev_frame_L = null;
	string base_ev_frame_R = null;

	/// <summary>
	/// スクロールデータ
	/// </summary>
	public class scrollInfo
	{
		// 検索するタグ.
		public string  tag;
		// タイプライターObject.
		public GameObject typeObj = null;
		// タグ触角.
		public GameObject markObj = null;
		// 状態.
		public int stat;
	};
	List<scrollInfo> scrollInfoList = new List<scrollInfo>();

	/// <summary>
	/// アニメーションの再生が終了しない場合の強制リフレッシュ機能
	/// </summary>
	public class refreshData
	{
		// 残りカウント
		public int count;
		// 最上位オブジェクト
		public GameObject obj = null;
		// タグ触角.
		public string tag= null;
	};
	List<refreshData> refreshDataList = new List<refreshData>();

	/// <summary>
	/// イベント起動で使用される待ち時間.
	/// </summary>
	float	waitTime = 0;
	
	/// <summary>
	/// ローカルタイム.
	/// </summary>
	float localTime = 0;
	
	/// <summary>
	/// テキストウィンドウのオブジェクト用インデックス.
	/// </summary>
	int textWriteIndexL = 0;
	int textWriteIndexR = 0;

	/// <summary>
	/// イベントスタートトリガー（情報表示用）.
	/// </summary>
	string	startTrigger = null;

	/// <summary>
	/// 命令で移動するシーン名.
	/// </summary>
	string	jumpScene = null;

	/// <summary>
	/// イベント割り込みトリガー
	/// </summary>
	string eventStartedTrigger;
	int eventStartedParam0;
	int eventStartedParam1;
	int eventStartedParam2;
	
	/// <summary>
	/// つぶやき.
	/// </summary>
	/// @{
	/// <summary>
	/// つぶやきフレーム ロード.
	/// </summary>
	GameObject eventPrefab = null;
	/// <summary>
	/// つぶやきフレーム ロード.
	/// </summary>
	EventObject eventPrefab_Event = null;
	/// <summary>
	/// ぶやき
	/// </summary>
	int eventPrefab_AnimatorState;
	string eventPrefab_AnimatorTrigger;
	/// @}

	/// ゲーム進行用イベント処理
	bool gameEvent = false;
	
	//====================================================================================================
	// 入力通知関係.
	//====================================================================================================
	const int buttonOnActiveCountMax = 30;	// アクティブになるまでのカウント.
	int buttonOnActiveCount = 0;	// ボタン間隔用カウンタ.
	bool buttonOn = false;		// ボタンプッシュ.
	bool buttonOnLong = false;	// 長押し判定.
	bool buttonTouch = false;	// 入力票状態.
	
	// 待ち時間の予約語.
	const int waitTime_MenuTouch = -2;		// メニュー管理タッチ
	const int waitTime_AnimationWaitTouch = -10;	// アニメーションセット＆終了タッチ
	const int WAIT_TIME_TITLE = -12;			// タイトル表示変更用
	
	/// <summary>
	/// リザーブ用
	/// </summary>
	public string reserveClearTrigger;
	public int reserveClearTriggerParam0;
	public int reserveClearTriggerParam1;
	public int reserveClearTriggerParam2;
	public string reserveEventTrigger;

	private Action endCallback = null;

	public bool m_ScenarioGallery = false;                      // ギャラリーからシナリオを見て居るかフラグ
    public bool m_HomeOpening = false;                          // オープニングかフラグ
    public bool isGameStartEvent = false;                       // ゲーム開始をまたいでいるかフラグ

	public bool canTapTutorialButtons { get; set; }

	/// <summary>
	/// Awake
	/// </summary>
	public void Awake ()
	{
		// Later copies destroy themselves, so only one manager survives scene changes and reads
		// input.
		if (this != SingletonMonoBehaviour<EventManager>.Instance) {
			UnityEngine.Object.Destroy (gameObject);
			return;
		}
		
		//-----------------------------------------------
		// シーンが切り替わってもオブジェクトを破棄しない.
		//-----------------------------------------------
		UnityEngine.Object.DontDestroyOnLoad (gameObject);


		// 処理登録

		// イメージ
		ImageTag_Setup ();

		// 表示名称
		NameTag_Setup ();

		// トリガー
		TriggerTag_Setup ();

		// テキスト
		TextTag_Setup ();
		
		// 座標
		PosTag_Setup ();
	}

	/// <summary>
	/// 初期化
	/// うちにゲームとしての初期化を行っていない、スタートで初期化したい部分を記述すること
	/// </summary>
	public void Load ()
	{
		// Clearing eventXmlList lets stage files loaded through LoadXML be read again after a
		// reload.
		eventList.Clear();
		startList.Clear();
		eventXmlList.Clear();
		eventImageList.Clear();

		LoadEventMaster ("event");
		LoadEventMaster ("event_episode2");	// エピソード2
		LoadEventMaster ("event_special");
		LoadEventMaster ("event_special_ip");
		LoadEventMaster ("event_substory");	// サブストーリー
		LoadEventMaster ("event_masters");	// 世界一への道
		LoadEventMaster ("event_challenge");	// ポータル場に新しいイベントを書くときは必ず event_challenge よりも前に書くこと
		LoadEventMasterImage ("event_image");
		LoadEventMasterMessage ("default", "event_message");
	}

	private void AddEventList(Dictionary<string, EventData> dic){
		foreach (KeyValuePair<string, EventData> pair in dic) {
			EventData data = pair.Value;
			// Later data replaces an earlier event with the same id, while startList keeps every
			// entry that was added.
			eventList[data.id] = data;
			if (data.eventTrigger != null) {
				startList.Add (data);
			}
		}
	}

	private void AddEventImageList(Dictionary<string, EventImageData> dic){
		foreach (KeyValuePair<string, EventImageData> pair in dic) {
			EventImageData data = pair.Value;
			if (data.id != null) {
				eventImageList [data.id] = data;
			}
		}
	}

	private void AddEventMessageList(string category, Dictionary<string, EventMessageData> dic){
		var mm = SingletonMonoBehaviour<MessageData>.Instance.GetCategoryData(category);
		foreach (KeyValuePair<string, EventMessageData> pair in dic) {
			EventMessageData data = pair.Value;
			if (data.id != null) {
				mm.MessageSets [data.id] = data.Text;
			}
		}
	}

	/// <summary>
	/// イベントXMLの読み込みメソッド プロジェクト内部から読み込む
	/// </summary>
	/// <param name='path'>
	/// 読み込むファイルのパス (ファイル名は含まない).
	/// </param>
	/// <param name='xml_name'>
	/// 読み込むファイル名の指定.
	/// </param>
	public void LoadXML (string path, string xml_name) {
		// Each file name is read at most once until Load clears the list. The name is recorded
		// only after text was found, so a missing file is tried again on the next call.
		if ( eventXmlList.Contains( xml_name ) ) {
			return ;
		}

		
		string xmlText = GameResourceManager.Instance.LoadXML( xml_name, path );

		if (string.IsNullOrEmpty(xmlText)) {
			Debug.LogErrorFormat("LoadXML error : {1}/{0}.xml not found", xml_name, path);
			return;
		}

		eventXmlList.Add( xml_name );

		SetXMLData( xmlText );
	}

	/// <summary>
	/// イベントXMLの読み込み Resourceフォルダーから読み込む
	/// </summary>
	/// <param name='path'>
	/// 読み込むファイルのパス (ファイル名は含まない).
	/// </param>
	/// <param name='xml_name'>
	/// 読み込むファイル名の指定.
	/// </param>
	public void LoadXMLFromResources( string path, string xml_name ) {
		if ( eventXmlList.Contains( xml_name ) ) {
			return ;
		}

		// Here the name is recorded before loading, so a failed load is not retried.
		eventXmlList.Add( xml_name );

		TextAsset textAsset = Resources.Load( path + "/" + xml_name ) as TextAsset;

		SetXMLData( textAsset.text );
	}

	private void SetXMLData (string xmlData) {
		XmlDocument doc = new XmlDocument();
		// With a null XmlResolver, DTDs and external entities are not fetched.
		doc.XmlResolver = null;
		doc.LoadXml( xmlData );
		
		XmlNodeList eventList= doc.GetElementsByTagName("event");

		// Empty <event> elements are skipped.
		foreach (XmlNode node in eventList) {
			//----------------
			// (X)余白タグのみ.
			//----------------
			if ( node.ChildNodes.Count <= 0 ) {
				continue;
			}
			
			EventData buffer = new EventData();
			
			//------------------------
			// (1)IDタグ.
			//------------------------
			string key = node.Attributes["id"].InnerText;
			
			//------------------------
			// (2)
			//------------------------
			XmlNodeList itemLs= node.ChildNodes;
			
			foreach ( XmlNode childNode in  itemLs) {
				if ( childNode.Name == "title" ) {
					//----------------
					// (2-1)タイトル文
					//----------------
					buffer.title = childNode.InnerText;
				} else if ( childNode.Name == "info" ) {
					//----------------
					// (2-2)INFO文
					//----------------
					buffer.info = childNode.InnerText;
				} else if ( childNode.Name == "eventTrigger" ) {
					//----------------
					// (2-1)イベントトリガー.
					//----------------
					buffer.eventTrigger = childNode.InnerText;
				} else if ( childNode.Name == "eventParam" ) {
					//----------------
					// (2-2)イベントパラメータ.
					//----------------
					string[] d = childNode.InnerText.Split( new char[] {','} );
					// eventParam is a comma list of integers, so "3,1" gives [3, 1]. A non-integer
					// throws and stops the rest of the document.
					for( int i = 0; i < d.Length; ++i ) {
						buffer.eventParamList.Add( int.Parse( d[i] ) );
					}
				} else if ( childNode.Name == "prefab" ) {
					//----------------
					// (2-4)Prefab名.
					//----------------
					buffer.prefab = childNode.InnerText;
				} else if ( childNode.Name == "image" ) {
					//----------------
					// (2-5)メインパネルで処理する命令
					//----------------
					buffer.image = childNode.InnerText;
				} else if ( childNode.Name == "trigger" ) {
					//----------------
					// (2-6)メインパネルのトリガーで処理する命令
					//----------------
					buffer.trigger = childNode.InnerText;
				} else if ( childNode.Name == "text" ) {
					//----------------
					// (2-7)テキスト
					//----------------
					buffer.text = childNode.InnerText;
				} else if ( childNode.Name == "name" ) {
					//----------------
					// (2-8)名前表示
					//----------------
					buffer.name = childNode.InnerText;
				} else if ( childNode.Name == "wait" ) {
					//----------------
					// (2-9)待ち時間
					//----------------
					buffer.wait = float.Parse( childNode.InnerText );
				} else if ( childNode.Name == "jump" ) {
					//----------------
					// (2-10)ジャンプ命令
					//----------------
					buffer.jump = childNode.InnerText;
				} else if ( childNode.Name == "pos" ) {
					//----------------
					// (2-4)キャラクター座標
					//----------------
					buffer.pos = childNode.InnerText;
				} else if ( childNode.Name == "prefabEx" ) {
					//----------------
					// (2-11)Prefab追加定義
					//----------------
					buffer.prefabEx = childNode.InnerText;
				} else if ( childNode.Name == "triggerEx" ) {
					//----------------
					// (2-12)プレハブのトリガー
					//----------------
					buffer.triggerEx = childNode.InnerText;
				}
			}
			
			//------------------------
			// (3)
			//------------------------
			this.eventList[key] = buffer;
			// A later element with the same id replaces the eventList entry. Start entries are
			// only appended, so both versions stay in startList.
			if( buffer.eventTrigger != null ) {
				startList.Add( buffer );
			}
        }
        
        //-----------------------
        // メッセージリストのxml.
        //-----------------------
        XmlNodeList messageList = doc.GetElementsByTagName("message");
		// Message elements go into the "default" category, and both the id and txt attributes are
		// required.
		foreach (XmlNode node in messageList) {
			string key = node.Attributes["id"].InnerText;
			string message = node.Attributes["txt"].InnerText;
			SingletonMonoBehaviour<MessageData>.Instance.Add("default", key, message);
        }
	}

	/// <summary>
	/// Imageデータのみ
	/// </summary>
	private void LoadImageDataXML( string path, string xml_name ) {
		if ( eventXmlList.Contains( xml_name ) ) {
			return ;
		}

		// The name is recorded before loading, so each image file is read once until Load clears
		// the list.
		eventXmlList.Add( xml_name );
		
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml( GameResourceManager.Instance.LoadXML( xml_name, path ) );
		
		XmlNodeList eventList= doc.GetElementsByTagName("image");

		foreach (XmlNode node in eventList) {
			//----------------
			// (X)余白タグのみ.
			//----------------
			if ( node.ChildNodes.Count <= 0 ) {
				continue;
			}
			
			EventImageData buffer = new EventImageData();
			
			//------------------------
			// (2-1)IDタグ.
			//------------------------
			string key = node.Attributes["id"].InnerText;
			buffer.id = key;

			//------------------------
			// (2-2)
			//------------------------
			XmlNodeList childNodes = node.ChildNodes;
			
			foreach ( XmlNode childNode in childNodes) {
				if ( childNode.Name == "base" ) {
					//----------------
					// (2-1)ベース
					//----------------
					buffer.Base = childNode.InnerText;
				} else if ( childNode.Name == "face" ) {
					//----------------
					// (2-2)顔パーツタグ.
					//----------------
					XmlNodeList nodes = childNode.ChildNodes;
					foreach ( XmlNode _node in nodes) {
						if ( _node.Name == "name") {
							buffer.Face.Name = _node.InnerText;
						}else if ( _node.Name == "x") {
							buffer.Face.X = int.Parse(_node.InnerText);
						}else if ( _node.Name == "y") {
							buffer.Face.Y = int.Parse(_node.InnerText);
						}else if ( _node.Name == "w") {
							buffer.Face.W = int.Parse(_node.InnerText);
						}else if ( _node.Name == "h") {
							buffer.Face.H = int.Parse(_node.InnerText);
						}
					}
				}
			}
			
			//------------------------
			// (3)
			//------------------------
			if(eventImageList.ContainsKey(key)){
				eventImageList[key] = buffer;
			}else{
				eventImageList[key] = buffer;
			}
			
		}
	}

	/// <summary>
	/// ステージタイプから読み込むイベントを切り替える
	/// </summary>
	/// <param name="type"></param>
	/// <param name="termType"></param>
	/// <param name="masterId"></param>
	public void LoadEventXML(StageType type, TermStageType termType, int masterId) {
		// For example, Week with masterId 7 loads "event_week_7". Challenge term stages use
		// event_challenge_, and unlisted types fall back to event_.
		string format = "event_{0}";
		if (type == StageType.Normal) {
			format = "event_{0}";
		} else if (type == StageType.Week) {
			format = "event_week_{0}";
		} else if (type == StageType.Term) {
			format = "event_special_{0}";
			if (termType == TermStageType.Challenge) {
				format = "event_challenge_{0}";
			}
		} else if (type == StageType.Ranking) {
			format = "event_masters_{0}";
		} else if (type == StageType.Substory) {
			format = "event_substory_{0}";
		}

		string eventName = string.Format(format, masterId);

        LoadXML( "xml", eventName);

	}
	
	/// <summary>
    /// Start
	/// </summary>
	void Start () {

	}

	/// <summary>
    /// リセット.
	/// </summary>
	public void Reset () {
		reset ();
		if (eventObject != null) {
			UnityEngine.Object.Destroy(eventObject);
		}
		eventObject = null;
		eventData = null;
		if (eventPrefab != null) {
			UnityEngine.Object.Destroy(eventPrefab);
		}
		eventPrefab = null;
		eventPrefab_Event = null;
		ResetGameEvent();
	}

	/// <summary>
	/// イベント起動中かを取得.
	/// </summary>
	/// <returns></returns>
	public bool IsActive (){
		return eventData  != null ? true : false;
	}

	/// <summary>
	/// ゲームイベント
	/// </summary>
	public void ResetGameEvent () {
		gameEvent = false;
	}
	public bool IsGameEvent () {
		return gameEvent;
	}
	
	/// <summary>
    /// プレハブ終了コールバック.
	/// </summary>
	/// <param name="param">Parameter.</param>
	void eventCallback(int param) {
		// Clearing eventPrefab_Event lets eventUpdate resume.
		if (eventPrefab != null) {
			UnityEngine.Object.Destroy (eventPrefab);
			eventPrefab = null;
			eventPrefab_Event = null;
		}
	}

	/// <summary>
    /// リセット.
	/// </summary>
	private void reset () {
		textWriteIndexL = 0;
		textWriteIndexR = 0;
		scrollInfoList.Clear();
		refreshDataList.Clear();
		base_ev_frame_L = null;
		base_ev_frame_R = null;
	}
	
	/// <summary>
	/// リフレッシュデータ追加
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="tag"></param>
	private void NguiAddRefresh(GameObject obj, string tag) {
		refreshData buf = new refreshData();
		
		// Each entry waits 10 Update calls. Then the object is switched off and on with its scale
		// reset so NGUI redraws it.
		buf.count = 10;
		buf.obj = obj;
		buf.tag = tag;
		// 登録.
		this.refreshDataList.Add(buf);
	}

	/// <summary>
	/// リフレッシュ強制更新
	/// </summary>
	private void NguiUpdate() {
		int cnt;
		// The loop walks backwards so removing an entry does not skip the next one.
		for (cnt = this.refreshDataList.Count - 1; cnt >= 0; cnt--) {
			refreshData info = refreshDataList[ cnt ];
			if (--info.count <= 0) {
				if (info.obj != null) {
					Transform transform = info.obj.transform.Find(info.tag) ;
					if (transform != null) {
						transform.gameObject.SetActive(false);transform.localScale = new Vector3(1,1,1);transform.gameObject.SetActive(true);
					}
				}
				this.refreshDataList.Remove(info);
			}
		}
	}

	/// <summary>
	/// スクロールメソッド
	/// </summary>
	private void scrollUpdate() {
		int cnt;
		for (cnt = this.scrollInfoList.Count - 1; cnt >= 0; cnt--) {
			scrollInfo info = this.scrollInfoList[ cnt ];
			// Each text command moves the older messages on. A new message sets its animator
			// integer to 1, the next text command sets it to 2, and the one after that sets it to
			// 0 and drops it.
			switch( info.stat ) {
			case 1:
				info.stat = 2;
				if (eventObject != null) {
					MenuUtil.SetInteger(eventObject, null, info.tag, 2);
				}
				break;
			case 2:
				if (eventObject != null) {
					MenuUtil.SetInteger(eventObject, null, info.tag, 0);
				}
				this.scrollInfoList.Remove(info);
				break;
			}
        }
	}
	
	/// <summary>
	/// 更新チェック.
	/// </summary>
	/// <param name="bSkip"></param>
	/// <returns></returns>
	private bool typeCheck ( bool bSkip ) {
		bool ret = true;
		// The loop returns false while any message still has a typewriter. A finished or
		// force-ended one shows its end mark and drops the reference, but still reports false for
		// that pass.
		for (int cnt = this.scrollInfoList.Count - 1; cnt >= 0; cnt--) {
			scrollInfo info = this.scrollInfoList[ cnt ];
			switch( info.stat ) {
			case 1:
				if (info.typeObj != null) {
					var obj = info.typeObj.GetComponent<TypewriterEffectEx>();
					if ( obj.IsEnd() || bSkip ) {
						// 強制終了.
						obj.SetEnd();
						info.markObj.SetActive(true);
						info.typeObj = null;
					}
					ret = false;
				}
				break;
			default:
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// 処理登録.
	/// </summary>
	/// <param name="tag"></param>
	/// <param name="typeObj"></param>
	/// <param name="markObj"></param>
	private void add_scroll(string tag,GameObject typeObj,GameObject markObj) {
		scrollInfo buf = new scrollInfo();
		
		buf.tag	= tag;
		buf.stat = 1;
		buf.typeObj = typeObj;
		buf.markObj = markObj;
		// The end mark stays hidden until typeCheck sees the typing finish.
		markObj.SetActive(false);
		// 登録.
		this.scrollInfoList.Add(buf);
	}

	/// <summary>
	/// 終了描画.
	/// </summary>
	private void closeShow () {
		// Resets all four message animators and the in and fade flags. Runs when an event ends on
		// "end" or when a skip begins.
		if ( eventObject != null ) {
			this.refreshDataList.Clear();
			MenuUtil.SetInteger(eventObject, null, "cal_01_msg_a", 0);
			MenuUtil.SetInteger(eventObject, null, "cal_01_msg_b", 0);
			MenuUtil.SetInteger(eventObject, null, "cal_02_msg_a", 0);
			MenuUtil.SetInteger(eventObject, null, "cal_02_msg_b", 0);
			MenuUtil.SetBool   (eventObject, null, "cal_01_in"   , false);
			MenuUtil.SetBool   (eventObject, null, "cal_02_in"   , false);
			MenuUtil.SetBool   (eventObject, null, "bk_fade"     , false);
		}
	}

	/// <summary>
	/// スキップできるかのテストメソッド.
	/// </summary>
	/// <returns><c>true</c>, if test was skipped, <c>false</c> otherwise.</returns>
	private bool skipTest () {
		// With no eventObject, a step that builds a prefab cannot be skipped, and neither can a
		// manager with no event.
		if ( eventObject == null ) {
			if ( eventData == null || eventData.prefab != null) {
				return false;
			}
		}
		string[] jump = eventData.jump.Split( new char[] {':'} );
		// "end" can be skipped only while no eventObject exists. Scene jumps, prefabEx steps and
		// triggerEx steps can never be skipped.
		if ( jump[0] == "end" ) {
			// スキップ不可.
			if ( eventObject != null ) {
				return false;
			}
		} else if ( 4 <= jump.Length &&
			        jump[1] == "scene" ) {
			// スキップ不可.
			return false;
		}
		if ( eventData.prefabEx != null ) {
			// スキップ不可.
			return false;
		}
		if ( eventData.triggerEx != null ) {
			// スキップ不可.
			return false;
		}

		return true;
	}

	/// <summary>
	/// 情報トップ用オブジェクトの取得.
	/// </summary>
	/// <returns>The top window trigger game object.</returns>
	private GameObject infoTopWindowTrigger () {
		GameObject infoTop = null;
		GameObject topCenter = GameObject.Find("Panel_Center_Center");
		if ( topCenter != null ) {
			// Reuses the copy made by an earlier call, found by its clone name, so only one exists
			// under the panel. Returns null when the panel is missing.
			Transform infoTransform = topCenter.transform.Find("tr_top_text_root(Clone)");
			if ( infoTransform != null ) {
				infoTop = infoTransform.gameObject;
			} else {
				GameObject prefab = Resources.Load("event/tr_top_text_root") as GameObject;
				infoTop = NGUITools.AddChild(topCenter, prefab);
				MenuUtil.SetLayer(infoTop, prefab.layer);
			}
		}
		return infoTop;
	}

	/// <summary>
	/// 開始画像作成
	/// </summary>
	private void MakeBeginningEventImage(GameObject obj, string parameter, string path, FullSizeEventParts parts, UIWidget widget) {
		string	[] tmp	= parameter.Split('\'');
		// The parameter is texture'sprite'width'height, separated by apostrophes, and other field
		// counts are ignored. An empty or "none" texture hides the widget. An empty sprite uses
		// "special_logo". A width or height of 0 or less keeps the texture's own size through
		// MakePixelPerfect.
		if (tmp.Length == 4) {
			if (tmp[0] == string.Empty || tmp[0] == "none") {
				MenuUtil.Active(obj, path, false);
			} else {
				string __sprName	= (tmp[1] == string.Empty) ? "special_logo"	: tmp[1]	;
				MenuUtil.TextureASync(obj, path, tmp[0], __sprName);
				int __w	, __h	;
				__w	= int.Parse(tmp[2]);
				__h	= int.Parse(tmp[3]);
				if (!(__w > 0 && __h > 0)) {	
					widget.MakePixelPerfect();
				} else {
					widget.SetDimensions(__w, __h);
				}
			}
		}
	}

	/// <summary>
	/// イベント設定.
	/// </summary>
	/// <param name="bSkip">正規処理結果 真=ノンデザイン/偽=デザイン</param>
	/// <returns>正規処理結果 真=ノンデザイン/偽=デザイン</returns>
	private bool setEvent (bool bSkip) {
		Debug.Log("Event: " + eventData.id + " " + eventData.text + " jump " + eventData.jump);
		// A prefab step builds eventObject only when none exists yet. Building one forces bSkip to
		// false, so a skip stops at this step.
		if ( eventObject == null && eventData.prefab != null ) {
			bSkip = false;
			// Prefabを生成する. canvas3を測定します.
			GameObject topCenter = GameObject.Find("Panel_Center_Center");
			GameObject obj = Resources.Load("event/" + eventData.prefab) as GameObject;
			eventObject = NGUITools.AddChild(topCenter, obj);
			if (eventObject != null) {
				MenuUtil.SetLayer(eventObject, obj);
			}

			// 5x8以外はリサイズ不要.
			if (RootViewController.aspect5x8 && eventObject != null && eventData.prefab == "FullSize_Event_prefab") {
				// 左右に一定数の間湧く分を考慮した大きさを取る
				MenuUtil.WidgetSize(eventObject, "BG/mask_BG/mask_A/event_frame/head_bar"	, RootViewController.fw  , 246);
				MenuUtil.WidgetSize(eventObject, "BG/mask_BG/mask_A/BG_Black_und/bottom_bar", RootViewController.fw  , 212);
				// Background and effect images are enlarged by kShakeSize in both directions so
				// the shake does not reveal their edges. If fw were 640, the width would be 655.
				MenuUtil.WidgetSize(eventObject, "BG/BG_image", RootViewController.fw + kShakeSize, RootViewController.fh + kShakeSize);
				MenuUtil.WidgetSize(eventObject, EFFECT_IMAGE_PATH, RootViewController.fw + kShakeSize, RootViewController.fh + kShakeSize);
			}

			if (eventObject != null) {
				ButtonObject button = eventObject.transform.Find("btn_skip").gameObject.GetComponent<ButtonObject>();
				button.callBack = ButtonCallback;
				button.callBackParam = 0;

				if ( eventData.prefab == "FullSize_Event_prefab" ) {
					var script = eventObject.GetComponent<FullSizeEvent>();
					if ( script != null ) {
						// FullSizeEvent calls these to clear the left or right portrait textures,
						// including bloom and face.
						script.cal01state03Callback = () => {
							eventObject.transform.Find(LEFT_CHARACTER_IMAGE_PATH).GetComponent<UITexture>().mainTexture = null;
							eventObject.transform.Find(LEFT_CHARACTER_BLOOM_IMAGE_PATH).GetComponent<UITexture>().mainTexture = null;
							eventObject.transform.Find(LEFT_CHARACTER_FACE_IMAGE_PATH).GetComponent<UITexture>().mainTexture = null;
						};
						script.cal02state03Callback = () => {
							eventObject.transform.Find(RIGHT_CHARACTER_IMAGE_PATH).GetComponent<UITexture>().mainTexture = null;
							eventObject.transform.Find(RIGHT_CHARACTER_BLOOM_IMAGE_PATH).GetComponent<UITexture>().mainTexture = null;
							eventObject.transform.Find(RIGHT_CHARACTER_FACE_IMAGE_PATH).GetComponent<UITexture>().mainTexture = null;
						};
					}
				}
			}
			// reset runs after building, so the new prefab starts on the first message frame of
			// each side with no leftover scroll or refresh entries.
			reset();
		}
		// Display commands run only for a normal step. A skipped step replays only the LOCK
		// commands below.
		if ( !bSkip ) {
			// イメージ
			ImageTag_Invoke ();
			
			// 表示名称
			NameTag_Invoke ();

			// トリガー
			if (eventData.trigger != null && eventObject != null) {
				TriggerTag_Invoke (eventObject, eventData.trigger);
			}
			
			// テキスト
			TextTag_Invoke ();
			
			// タイトル
			TitleTag_Invoke ();
			
			// 情報
			InfoTag_Invoke ();

			// 座標
			PosTag_Invoke ();
		} else if ( eventData.image != null ) {
			//--------------------------------
			// スキップ時のデータ読み込み対策(リロード直後の背景画像が表示されない対策).
			//--------------------------------
			string[] image = eventData.image.Split( new char[] {','} );
			// When skipping, only LOCK from the image commands is applied, so the button lock ends
			// up as the skipped steps would have left it. Each entry is read as key:value pairs,
			// and an odd number of ':' fields throws.
			for (int i = 0; i < image.Length; i++) {
				string[] param = image[i].Split( new char[] {':'} );
				for( int cnt = 0; cnt < param.Length; cnt += 2 ) {
					string key = param[cnt+0];
					string val = param[cnt+1];
					if        ( key == "LOCK" ) {
						// ボタンのロックと継続システムのアンロックフラグ。
						ButtonLocked(val);
					}
				}
			}
		}

		// ジャンプ.
		string[] jump = eventData.jump.Split(new char[] { ':' });
		// Any second jump field is kept in jumpScene, and eventEnd later changes to it.
		jumpScene = jump.Length >= 2 ? jump [1] : null;
		if (jump [0] == "end") {
			// スキップ不可.
			if (eventObject != null) {
				closeShow ();
			}
		} else if (4 <= jump.Length && jump [1] == "scene") {
			bSkip = false;
			// シーン.
			GlobalParamObject globalParam = SingletonMonoBehaviour<GlobalParamObject>.Instance;
			// Scene jumps have the form id:scene:SceneName:menuIndex, with an optional fifth field
			// "break". menuIndex must be an integer.
			int toMenuScreen	= int.Parse(jump [3]);
			// 継続プレイからのイベントリターンだった場合.
			if (globalParam.isEventRecollectionFlag	|| globalParam.isShowScenario) {
				// In recollection or scenario viewing, "break" leaves the event at once. eventEnd
				// runs and the prefabEx and triggerEx handling below is skipped.
				if (5 <= jump.Length && jump [4] == "break") {
					//-------------------------------------------------------------------------------------
					// 指定インデックスがホーム画面(18)ならシナリオ終了後に
					// メニューのホーム画面に戻る 	
					//-------------------------------------------------------------------------------------
					if (18 == toMenuScreen) {
						SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpMenu");
						globalParam.isEventRecollectionFlag = false;
						globalParam.toMenuScreen = 0; // 初期位置に戻す
						jumpScene = null;
					} else {
						SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene (jump [2]);
						globalParam.toMenuScreen	= toMenuScreen;
					}



					eventEnd ();
					return bSkip;    // イベント設定 正規終了
				}
			}

			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene (jump [2]);

			globalParam.toMenuScreen = toMenuScreen;
		}
		//---------------------------------------
		// Prefab追加定義.
		//---------------------------------------
		if ( eventData.prefabEx != null ) {
			if ( eventData.prefabEx == "none" ) {
				// 解放あるいは破棄
				if ( eventPrefab != null ) {
					UnityEngine.Object.Destroy (eventPrefab) ;
					eventPrefab = null;
					eventPrefab_Event = null;
				}
				if ( Menu.Instance != null ) {
					Menu.Instance.ActiveHeader( true );
					Menu.Instance.ActiveFooter( true );
					Menu.Instance.ActiveStageSelectRoot_Menu( true );
				}
			} else {
				bSkip = false;
				string[] prefab = eventData.prefabEx.Split( new char[] {':'} );
				string param = prefab.Length >= 2 ? prefab[1] : null;

				// チュートリアルのボタンが押せない対策
				// チュートリアルが完全に終わっているセーブデータへの追加はしない
				if (SaveData.Data.bTutorialEnd && SaveData.Data.bFirstTutorialEnd && SaveData.Data.bTutorialGacha && SaveData.IsClearStage(9)) {
					if (prefab[0].Contains("username_input") || prefab[0].Contains("TutorialButton") || prefab[0].Contains("TutorialEvent")) {
						waitTime = 0.0f;
						return bSkip;   // イベント設定 正規終了
					}
				}

				GameObject topCenter = GameObject.Find("Panel_Center_Center");
				GameObject obj = Resources.Load(prefab[0]) as GameObject;
				eventPrefab = NGUITools.AddChild(topCenter, obj);
				MenuUtil.SetLayer(eventPrefab, obj.layer);
				if (prefab[0] == "event/prd_goddes_get") {
					int index = UnlockedID;
					// An UnlockedID of 0 or less falls back to entry 1.
					if (index <= 0) {
						index = 1;
					}
					GoddessesData.GoddessData data = RootController.Instance.goddessData.GoddessDataSets[index];
					var getScript = eventPrefab.GetComponent<prd_goddes_get>();
					var witchTextureName = string.Format("chB_{0:D4}", data.diver_id);
					var goddessTextureName = string.Format("evB_{0:D4}", data.image_id);
					// The witch texture loads first and the goddess texture in its callback, so
					// SetTexture runs only once both are loaded.
					GameResourceManager.Instance.LoadTexture(witchTextureName, () =>
					{
						GameResourceManager.Instance.LoadTexture(goddessTextureName, () =>
						{
							Texture witch = GameResourceManager.Instance.Texture(witchTextureName);
							Texture goddess = GameResourceManager.Instance.Texture(goddessTextureName);
							getScript.SetTexture(witch, goddess);
						});
					});

					// 5x8以外はリサイズ不要.
					if ( RootViewController.aspect5x8 ) {
						// 左右に一定数の間湧く分を考慮した大きさを取る
						MenuUtil.WidgetSize(eventPrefab, "BG/image"			, RootViewController.fw, RootViewController.fh);
						MenuUtil.WidgetSize(eventPrefab, "BG/stage_image"	, RootViewController.fw, RootViewController.fh);
					}

					// フッターを消す
					Menu.Instance.ActiveHeader( false );
					Menu.Instance.ActiveFooter( false );
					Menu.Instance.ActiveStageSelectRoot_Menu( false );
				}
				// While eventPrefab_Event is set, eventUpdate does nothing. The prefab ends that
				// state through eventCallback.
				eventPrefab_Event = eventPrefab.GetComponent<EventObject> ();
				if ( eventPrefab_Event != null ) {
					eventPrefab_Event.callBack = eventCallback;
					eventPrefab_Event.callBackStringParam = param;
				}

				// チュートリアル
				if( prefab[0] == "event/prd_chapter_001" ||
				    prefab[0] == "event/prd_chapter_003" ||
				    prefab[0] == "event/prd_chapter_004" ) {
					// text から「C:code」以外のテキスト部分を取り除く
					if (!string.IsNullOrEmpty(eventData.text)) {
			            // Takes the first "C:" entry of text and strips the prefix, so "L:a,C:b"
			            // yields "b".
			            var name = eventData.text.Split( new char[] {','} ).FirstOrDefault(x => x.StartsWith("C:")).Replace("C:", string.Empty);
						if (!string.IsNullOrEmpty(name)) {
							foreach (var text in eventPrefab.GetComponentsInChildren<UILabel>(true)) {
								text.text = SingletonMonoBehaviour<MessageData>.Instance.GetEx (name);
							}
						}

						if (prefab[0] == "event/prd_chapter_004") {
							foreach (var button in eventPrefab.GetComponentsInChildren<UIButton>(true)) {
								// Any button in prd_chapter_004 zeroes waitTime, so a timed step
								// ends on the next update.
								EventDelegate.Set(button.onClick, () => {
									waitTime = 0.0f;
								});
							}
						}
					}
				}
			}
		}
		if ( eventData.triggerEx != null ) {
			// For animation-wait steps, triggerEx holds the state and trigger names that
			// eventUpdate reads, so it is not run as trigger commands.
			if ( eventData.wait == waitTime_AnimationWaitTouch ) {
				// 次に進まないので除外
			} else {
				TriggerTag_Invoke (eventPrefab, eventData.triggerEx);
			}
		}
		return bSkip;   // イベント設定 正規終了
	}

	/// <summary>
	/// イベント終了設定.
	/// </summary>
	private void eventEnd () {
		GlobalParamObject globalParam = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		if (jumpScene != null) {
			if ( !globalParam.isEventRecollectionFlag ) {
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene (jumpScene);
			} else {

				if (reserveClearTrigger != null){
					// A reserved clear trigger chains another event instead of returning to the
					// menu. A param0 of 0 falls back to param0 of the event that just ended, which
					// is read here before it is cleared below. A 0 in the other two stays 0.
					if (Start (reserveClearTrigger, reserveClearTriggerParam0 == 0 ? eventStartedParam0 : reserveClearTriggerParam0 , reserveClearTriggerParam1 == 0 ? 0 : reserveClearTriggerParam1, reserveClearTriggerParam2 == 0 ? 0 : reserveClearTriggerParam2, true, null)) {
						reserveClearTrigger = null;
						reserveClearTriggerParam0 = 0;
						reserveClearTriggerParam1 = 0;
						reserveClearTriggerParam2 = 0;
						// This return skips the teardown below. Start was given null as its
						// callback, so the callback of the event that just ended is not run on
						// this path.
						return;
					}
				}

				// メニュー設定処理を利用します.
				SetReturnMenu ();
			}
			jumpScene = null;
		} else {
			if ( globalParam.isEventRecollectionFlag ) {
				// メニューチュートリアル戻りがありません
				// なのでメニュー設定処理を利用します.
				SetReturnMenu ();
			} else if ( startTrigger == TRIGGER_CLEAR_NORMAL    ||
			            startTrigger == TRIGGER_CLEAR_SPECIAL   ||
			            startTrigger == TRIGGER_CLEAR_RANKING ) {
				// 明確にイベントID設定無しはありません.
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpMenu");
			}
		}
		
		// 解放あるいは破棄
		if ( eventObject != null ) {
			UnityEngine.Object.Destroy (eventObject) ;
		}
		eventObject = null;
		// From here on IsActive reports false.
		eventData = null;	// 終了でもNULLにしないとダメ?.
		eventPrefab = null;
		eventPrefab_Event = null;

		// 開始時のトリガーを削除
		eventStartedTrigger = null;
		eventStartedParam0 = 0;
		eventStartedParam1 = 0;
		eventStartedParam2 = 0;
		reserveClearTrigger = null;
		// Runs and removes any one-shot callback registered under "eventEnd".
		CallTriggerEvent("eventEnd");

		// Cleared right after the call, so it runs once per started event.
		endCallback.Call();
		endCallback = null;
	}

	/// <summary>
	/// 飛び先シーン設定.
	/// </summary>
	private void SetReturnMenu () {
		GlobalParamObject globalParam = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		switch (startTrigger) {
		case TRIGGER_DIVE_SPECIAL:
		case TRIGGER_CLEAR_SPECIAL:
			globalParam.toMenuScreen = (int)MenuState.SpecialStageMenu;
			break;
		case TRIGGER_DIVE_RANKING:
		case TRIGGER_CLEAR_RANKING :
			globalParam.toMenuScreen = (int)MenuState.RankingStageMenu;
			break;
		case TRIGGER_RANKING:
		case TRIGGER_RANKING_GRADE_UP:
		case TRIGGER_RANKING_GRADE_UP_EP2:
			globalParam.toMenuScreen = (int)MenuState.RankingAchievement;
			break;
		default:
			globalParam.toMenuScreen = (int)MenuState.Map;
			break;
		}

        //---------------------------------------------
        // シナリオギャラリーからシナリオに入った場合の判定.
        //---------------------------------------------
        if (m_ScenarioGallery == true)
        {
            m_ScenarioGallery = false;
            globalParam.toMenuScreen = (int)MenuState.ScenarioGalleryTop;
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(2, 30);
        }

		//---------------------------------------------
		// ホームのオープニングから入った場合の判定.
		//---------------------------------------------
		else if (m_HomeOpening == true) {
			m_HomeOpening = false;
			globalParam.toMenuScreen = (int)MenuState.Home;
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(12, 30);
		}

		globalParam.isEventRecollectionFlag = false;

		SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpMenu");
	}

	/// <summary>
	/// スキップ.
	/// </summary>
	private void skip () {
		//---------------------------------------------
		// メッセージスクロールのリセット.
		//---------------------------------------------
		scrollInfoList.Clear();

		//---------------------------------------------
		// 終了画面描写クリーン.
		//---------------------------------------------
		closeShow();

		// Steps are applied without display until setEvent returns false. That happens at the
		// first step that builds a prefab, changes scene or creates a prefabEx.
		while ( eventData != null ) {

			// スキップ(イベントの魔女用パーティショウトが来たらスキップを無効にする)
			if ( !setEvent ( true ) ) {
				// ノンデザイン処理部分なので、真の場合は処理を終了させる
				break;
			}
			
			//------------
			// ジャンプ先.
			//------------
			string[] jump = eventData.jump.Split( new char[] {':'} );
			// A jump that names no loaded event ends the whole event.
			if ( eventList.ContainsKey (jump [0])) {
				eventData = eventList[ jump[ JumpElementType.EVENT ] ];
			} else {
				eventEnd ();
				break;
			}

			//---------------------------------------
			// 下記を割り当てなければノンデザインです.
			//---------------------------------------
			if ( eventData != null ) {
				waitTime = eventData.wait;
			}
			// localTime restarts, so the step where skipping stopped is timed from now.
			localTime = RealTime.time;
		}
	}

	/// <summary>
	/// イベントアップデート.
	/// </summary>
	private void eventUpdate () {
		// プレハブ管理である場合は更新停止です.
		if( eventPrefab_Event != null ) {
			return ;
		}
		
		bool animIn = false;
		
		//===========================================================
		// 表示更新.
		//===========================================================
		bool bActive = buttonOnLong || buttonTouch;
		bool bTouch = false;
		// typeCheck reports true only when no message is still typing. A short tap during typing
		// is therefore ignored. A long press force-finishes the text, but that pass still reports
		// false, so the advance happens on a later frame.
		if (typeCheck ( buttonOnLong ) ) {
			//-----------------------------
			// 完全更新した場合のみ　画面タッチ無効.
			//-----------------------------
			if ( buttonOnLong || buttonTouch ) {
				// ボタン抑制リセット.
				buttonOnActiveCount = 0;
				bTouch = true;
			}
		}
		
		// The tap that pressed the skip button also arrives here as a screen touch. Dropping
		// bActive keeps it from advancing a step as well.
		if ( skipTouch ) {
			// ボタンの入力は破棄しておく.
			skipTouch = false;
			bActive = false;
		}
		
		//===========================================================
		// 終了待ち用チェック.
		//===========================================================
		while ( eventData != null ) {
			bool nextTrg = false;
			
			//------------------------------------------
			if ( waitTime == waitTime_AnimationWaitTouch ) {
				//------------------------------------------
				// アニメーション状態チェック.
				//------------------------------------------
				if (animIn == false && bTouch ) {
					// On a tap, the step advances only if the animator is already in the
					// configured state. Otherwise the tap just fires the trigger that moves it
					// there, so a step that starts in another state needs at least two taps.
					if (eventPrefab_AnimatorState == eventPrefab.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash)
					{
						// 処理移行.
						nextTrg = bActive;
						animIn = true;
					}
					else
					{
						eventPrefab.GetComponent<Animator>().SetTrigger(eventPrefab_AnimatorTrigger);
					}
				}
			} else if (waitTime == waitTime_MenuTouch) {
				//------------------------------------------
				// 触られるまでは止まります.
				//------------------------------------------
				if (!menuTouch) {
					// A menu-touch step holds until Touch clears menuTouch. menuTouch is set when
					// the step begins.
					nextTrg = true;
				}
			} else if (waitTime == WAIT_TIME_TITLE) {
				//------------------------------------------
				// タイトルの位置変更
				// メニュー管理Uiのイベントトリガーを用いた
				//------------------------------------------
				nextTrg = bActive;
				if (nextTrg) {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
			} else if (waitTime < 0) {
				//------------------------------------------
				// スマートタイプ.
				//------------------------------------------
				if (!animIn && bTouch) {
					nextTrg = bActive;
					animIn = true;
				}
			} else {
				//------------------------------------------
				// 待ち時間型.
				//------------------------------------------
				
				//通信中または遷移中の場合、開始時間を更新する
				if(ServerClient.Instance.IsBusyUI() || RootViewController.Instance.Changing)
					localTime = RealTime.time;

				// Timed steps count down the real seconds since the last pass. With a wait of 2.0
				// and 0.5 s between frames, waitTime goes 2.0, 1.5, 1.0 and so on, and the step
				// advances on the frame it reaches 0 or less. A following step with wait 0
				// advances in the same pass, so zero-wait steps chain within one frame.
				waitTime -= RealTime.time - localTime;
				if( waitTime <= 0 ) {
					nextTrg = true;
				}
			}
			
			localTime = RealTime.time;
			
			//------------------------------------------
			// 次の段階へ.
			//------------------------------------------
			if ( nextTrg ) {
				if ( eventData.jump == null ) {
					eventEnd ();
					break;
				}
				
				//------------
				// ジャンプ先.
				//------------
				string[] jump = eventData.jump.Split( new char[] {':'} );
				// Only the first ':' field names the next event. A first field that is not a
				// loaded id, such as "end", finishes the whole event.
				if (eventList.ContainsKey (jump [0])) {
					eventData = eventList[ jump[ JumpElementType.EVENT ] ];
					
					// 設定.
					setEvent ( false );
					//------------------------------------------
					// スキップ可能テストを前 or 後にするか.
					//------------------------------------------
					skipTest ();
					
					if ( eventData == null ) {
						break;
					}
					
					//------------------------------------------
					// 設定モード変更.
					//------------------------------------------
					waitTime = eventData.wait;
					// For animation-wait steps, triggerEx must hold "StateName,TriggerName". The
					// state name is hashed here for comparison with the animator's current state.
					if ( waitTime == waitTime_AnimationWaitTouch ) {
						// パラメータは2つ（S-1-S）.
						string[] temp = eventData.triggerEx.Split( new char[] {','} );
						// アニメーションレイヤーステート値を取得.
						eventPrefab_AnimatorState = Animator.StringToHash(temp[0]);
						// アニメーショントリガー値を取得.
						eventPrefab_AnimatorTrigger = temp[1];
					} else if ( waitTime == waitTime_MenuTouch ) {
						menuTouch = true;
						menuTouchParam = 0;
					}
				} else {
					eventEnd ();
					break;
				}
				
				// 強制フラグならループ処理を抜けます.
				if( animIn) {
					break;
				}
			} else {
				break;
			}
		}
	}
	
	/// <summary>
	/// スキップボタン.
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	private void ButtonCallback(int idx, int param) {
		skipTouch = true;
		if ( skipTest () ) {
			//------------------
			// スキップです.
			//------------------
			skip();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("sys_skip", true);
		}
	}

	/// <summary>
	/// スタート.
	/// </summary>
	/// <param name="ed">Ed.</param>
	private void start ( EventData ed ) {
		// startTrigger is kept so eventEnd and SetReturnMenu can choose where to go.
		startTrigger = ed.eventTrigger;
		jumpScene = null;
		eventData = ed;
		if ( eventData.prefab != null )
		{
			// A prefab step always replaces eventObject, so setEvent below finds one and does not
			// build a second.
			if ( eventObject != null )
			{
				UnityEngine.Object.Destroy (eventObject) ;
			}
			// Prefabを生成する. canvas3を測定します.
			GameObject topCenter = GameObject.Find("Panel_Center_Center");
			GameObject obj = Resources.Load("event/" + eventData.prefab) as GameObject;
			eventObject = NGUITools.AddChild(topCenter, obj);
			MenuUtil.SetLayer(eventObject, obj.layer);

			// 5x8以外はリサイズ不要.
			if (RootViewController.aspect5x8 && eventObject != null && eventData.prefab == "FullSize_Event_prefab") {
				// 左右に一定数の間湧く分を考慮した大きさを取る
				MenuUtil.WidgetSize(eventObject, "BG/mask_BG/mask_A/event_frame/head_bar"	, RootViewController.fw  , 246);
				MenuUtil.WidgetSize(eventObject, "BG/mask_BG/mask_A/BG_Black_und/bottom_bar", RootViewController.fw  , 212);
				MenuUtil.WidgetSize(eventObject, "BG/BG_image", RootViewController.fw+kShakeSize  , RootViewController.fh+kShakeSize);
				MenuUtil.WidgetSize(eventObject, EFFECT_IMAGE_PATH , RootViewController.fw+kShakeSize  , RootViewController.fh+kShakeSize  );
			}
		}
		
		//-----------------------------------------------
		// 共通初期化.
		//-----------------------------------------------
		localTime = RealTime.time;
		
		// 描写クリア.
		reset ();
		
		//-----------------------------------------------
		// イベント設定.
		//-----------------------------------------------
		setEvent ( false );

		// ウェイト.
		waitTime = eventData.wait;

		if (eventObject != null) {
			ButtonObject button = eventObject.transform.Find("btn_skip").gameObject.GetComponent<ButtonObject>();
			button.callBack = ButtonCallback;
			button.callBackParam = 0;
		}
	}

	/// <summary>
    /// アップデート
	/// </summary>
	void Update () {
		NguiUpdate ();
		//-----------------------------------------------
		// 入力.
		//-----------------------------------------------
		buttonTouch = Input.GetMouseButtonDown (0);
		buttonOn = Input.GetMouseButton (0);
		buttonOnLong = false;
		if (buttonOn) {
			// After 30 frames of holding, buttonOnLong is true every frame, which auto-advances
			// steps. The counter is capped at 30 so it cannot grow, and releasing resets it.
			if ((this.buttonOnActiveCount += 1) >= buttonOnActiveCountMax) {
				// ずっと押すのは無限.
				this.buttonOnActiveCount = buttonOnActiveCountMax;
				buttonOnLong = true;
			}
		} else {
			this.buttonOnActiveCount = 0;
		}

		if ( debugReload ) {
			// リロード用.
			debugReload = false;
			Load ();
		}

		if(debugSw){
			// デバッグ用.
			debugSw = false;
			//マスターよりイベント一覧を取得.
			if(eventList.ContainsKey(debugEvent)){
				if ( eventObject != null ) {
					UnityEngine.Object.Destroy (eventObject) ;
				}
				eventData = eventList[debugEvent];
				start(eventData);
			}
		}
		
		//-----------------------------------------------
		// イベント更新.
		//-----------------------------------------------
		eventUpdate ();

	}

	/// <summary>
	/// メニュー管理処理の呼び出し
	/// タッチをイベントマネージャーから呼ぶ場合は End を利用してください
	/// </summary>
	/// <param name="jumpEvent"></param>
	/// <param name="trigger"></param>
	public bool Start(string jumpEvent, string trigger, bool isEventExecution = true){
		if (!EventActive){
			return false;
		}

		// The last three characters are cut off to form a prefix: "abc105" gives "abc". Any start
		// entry whose jump contains that prefix allows the start. jumpEvent must be at least three
		// characters long and a loaded id, or the substring call or the lookup throws.
		var key = jumpEvent.Substring(0, jumpEvent.Length - 3);

		foreach (EventData data in startList) {
			if (data.jump.Contains(key)) {
				if (isEventExecution) {
					eventData = eventList[jumpEvent];
					// FirstOrDefault gives 0 when the event lists no eventParam values.
					SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID = eventData.eventParamList.FirstOrDefault();
					start (eventData);
					return true;
				}

				eventStartedTrigger = null;
				eventStartedParam0 = 0;
				eventStartedParam1 = 0;
				eventStartedParam2 = 0;
			}
		}

		return false;
	}
	public bool Start ( string trigger, int param0, int param1 = 0, int param2 = 0, bool isEventExecution = true, Action _endCallback = null) {
		// endCallback is replaced before any check, so a callback from an earlier call that has
		// not yet fired is dropped. The early returns below leave the new callback stored without
		// calling it.
		endCallback = _endCallback;

		if (!EventActive){
			return false;
		}
		// A repeat of the last started trigger with the same three parameters is ignored until
		// eventEnd clears them. Calls with isEventExecution false are never blocked here.
		if (eventStartedTrigger == trigger && eventStartedParam0 == param0 && eventStartedParam1 == param1 && eventStartedParam2 == param2 && isEventExecution) {
			return false;
		}
		eventStartedTrigger = trigger;
		eventStartedParam0 = param0;
		eventStartedParam1 = param1;
		eventStartedParam2 = param2;

		if (trigger == "unlock_stg") {
			// 初期状態ではなく、キャラクターが登録されていない状態には遷移させない
			if (param0 == (int)CaptureResult.NewCharacter) {
				List<int> diverIndex = new List<int>();
				SingletonMonoBehaviour<MenuDiverInventory>.Instance.bSortOrder = true;
				MenuDiverSort.SortDivers (1, diverIndex, false);
				// マスターの頭とパーティの頭が違う
				if (SaveData.Data.partySets[0].partys[3] > 0) {
					return false;
				}
				// 参戦数が 4人以上
				if (diverIndex.Count <= 3) {
					return false;
				}
				// マスターが違う
				if (SaveData.CheckPartyInDiverIndex (diverIndex[3])) {
					return false;
				}
			} else if (param0 == (int)CaptureResult.ReLevelUp) {
				List<int> diverIndex = new List<int>();
				SingletonMonoBehaviour<MenuDiverInventory>.Instance.bSortOrder = true;
				MenuDiverSort.SortDivers (1, diverIndex, false);
				// マスター違う
				if (diverIndex.Count <= 4) {
					return false;
				}
				// 5番目と下のリストが違う
				if (SaveData.CheckPartyInDiverIndex(diverIndex[4])) {
					return false;
				}
				// レベルがやばい
				if (SaveData.GetDiverInfoIndex(diverIndex[0]).Level >= 3) {
					return false;
				}
			}
		}

		
		foreach (EventData data in startList) {
			if ( data.eventTrigger == trigger ) {
				bool next = true;
				// An entry acts as a wildcard past the parameters it lists. An entry with
				// eventParam "3" matches (3, any, any), and one with no eventParam matches
				// everything. The first match in load order wins.
				if ( data.eventParamList.Count >= 1 && data.eventParamList[0] != param0 ) {
					next = false;
				}
				if ( data.eventParamList.Count >= 2 && data.eventParamList[1] != param1 ) {
					next = false;
				}
				if ( data.eventParamList.Count >= 3 && data.eventParamList[2] != param2 ) {
					next = false;
				}
				if ( next == true ) {
					if (isEventExecution) {
						start (data);
					} else {
						// With isEventExecution false the match is only reported. Clearing the
						// remembered trigger lets a real start with the same values run later.
						eventStartedTrigger = null;
						eventStartedParam0 = 0;
						eventStartedParam1 = 0;
						eventStartedParam2 = 0;
					}
					return true;
				}
			}
		}

		// 開催されていなかった場合はここに来る
		endCallback.Call();
		endCallback = null;
		return false;
	}

	/// <summary>
	/// リクエスト済みか
	/// </summary>
	/// <param name="trigger"></param>
	/// <returns></returns>
	public bool IsRequest (string trigger) {
		for (int cnt = this.eventReq.Count - 1; cnt >= 0; cnt--) {
			if (trigger == eventReq[ cnt ].trigger) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// リクエスト更新.
	/// </summary>
	public bool RequestUpdate(string trigger){
		if (!EventActive){
			return false;
		}
		for (int cnt = this.eventReq.Count - 1; cnt >= 0; cnt--) {
			if (trigger == eventReq[ cnt ].trigger) {
				// A request gets one try and is removed whether or not an event started. The loop
				// runs backwards so the removal does not skip entries. param2 is always 0.
				if(Start(eventReq[ cnt ].trigger, eventReq[ cnt ].param0, eventReq[ cnt ].param1, 0)){
					this.eventReq.Remove(eventReq[ cnt ]);
					return true;
				}else{
					//イベント実行の権利が無かった場合はこの処理を通る
					this.eventReq.Remove(eventReq[ cnt ]);
				}
			}
		}
		return false;
	}

	/// <summary>
	/// リクエスト.
	/// </summary>
	public void Request(string trigger, int param0, int param1 = 0) {
		if (!EventActive){
			return;
		}
		EventTrigger e = new EventTrigger();
		e.trigger = trigger;
		e.param0 = param0;
		e.param1 = param1;
		eventReq.Add(e);
	}
	/// <summary>
	/// リクエスト解除.
	/// </summary>
	public void RequestReject() {
		if (!EventActive){
			return;
		}
		eventReq.Clear();
	}

	/// <summary>
	/// イベント終了.
	/// メインでイベントの終了するパラメータの場合掲示板処理を端に寄せる為、Menu画面で使用するためにmenu内部で変更する
	/// </summary>
	/// <param name="param">Parameter.</param>
	public void End (int param) {
		if (EventEnd != null) {
			EventEnd (param);
		}
	}
	/// <summary>
	/// 事前にメニュー管理するタッチ用
	/// Menu個別処理用
	/// </summary>
	/// <param name="param"></param>
	public void SetTouchParam (int param) {
		menuTouchParam = param;
	}
	/// <summary>
	/// 事前にメニュー管理されたタッチ通知用
	/// Menu個別処理用
	/// menuTouchが変数初期にfalseでジャンプする想定
	/// </summary>
	public void Touch (int param) {
		// A negative preset parameter must match the touch exactly before the event ends with it.
		// Otherwise any touch ends with 1. Clearing menuTouch lets a waiting menu-touch step
		// advance.
		if (menuTouchParam < 0) {
			if (menuTouchParam == param) {
				End(param);
				menuTouch = false;
				menuTouchParam = 0;
			}
		} else {
			End(1);
			menuTouch = false;
		}
	}

	/// <summary>
	/// イベント選択中かを取得.
	/// </summary>
	/// <returns><c>true</c>, if select event was ised, <c>false</c> otherwise.</returns>
	public bool IsSelectEvent () {
		return SelectIndex >= 0 ? true : false;
	}

	/// <summary>
	/// イベント選択判定用を開放.
	/// </summary>
	public void ClearEventCallback () {
		EventEnd = null;
		SelectIndex = -1;
	}

	public GameObject EventObject () {
		return eventObject;
	}

	/// <summary>
	/// ボタンのロック解除後、ボタンを押せるよう制限します。ストーリー継続時のボタン押下制限用。
	/// </summary>
	/// <param name="name"></param>
	private void ButtonLocked(string name) {
		if (name == "true") { // ボタン無効.
			var isSkip = SingletonMonoBehaviour<GlobalParamObject>.Instance.isEventRecollectionFlag;
			var isShowScenario = SingletonMonoBehaviour<GlobalParamObject>.Instance.isShowScenario;
			// During recollection or scenario viewing the lock is never switched on. Any value
			// other than "true" unlocks. FlickButtonObject always mirrors ButtonObject.
			ButtonObject.ButtonLock = isSkip || isShowScenario ? false : true;
			FlickButtonObject.ButtonLock = ButtonObject.ButtonLock;
		} else {
			ButtonObject.ButtonLock = false;
			FlickButtonObject.ButtonLock = false;
		}
	}

	/// <summary>
	/// シーンはステージ画面遷移前の処理に使用します
	/// ステージ抜けたらステージ画面に戻って来る前提
	/// ミッションクリア完了イベント対策
	/// </summary>
	/// <returns> イベントの開始トリガー</returns>
	public string GetRequestEventTrigger () {
		string triggerKey = string.Empty;

		// A reserved trigger is returned once and then cleared. Otherwise the stage type chooses
		// the clear trigger, and unlisted types give the empty string.
		if (!string.IsNullOrEmpty(reserveEventTrigger)) {
			triggerKey = reserveEventTrigger;
			reserveEventTrigger = null; // ミッションクリア条件成立でなければここには来ないので置いておく
		} else {
			switch ((StageType)SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType) {
			case StageType.Normal:
				triggerKey = TRIGGER_CLEAR_NORMAL;
				break;
			case StageType.Week:
			case StageType.Term:
			case StageType.Substory:	// サブストーリー
				triggerKey = TRIGGER_CLEAR_SPECIAL;
				break;
			case StageType.Ranking:
				triggerKey = TRIGGER_CLEAR_RANKING;
				break;
			}
		}

		return triggerKey;
	}

	public EventData GetCurrentEventData() {
		return eventData;
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		// Saves only when the app goes to the background, not when it returns.
		if(pauseStatus)
		{
			SaveEventResumeData();
		}
	}

	//イベント途中バックグラウンド処理用データ保存＋再開処理用データ保存
	public void SaveEventResumeData()
	{
		//イベント作業途中＋タイトル画面、フィナーレ画面のイベントではない場合
		if(eventData != null && !SingletonMonoBehaviour<GlobalParamObject>.Instance.isEventRecollectionFlag
			&& RootViewController.Instance.PrevScene != "MpResult")
		{
			//イベントシーン、もしくはロード完了していない場合はスキップ
			if(RootViewController.Instance.CurrentScene != "MpEvent" || !SaveData.Data.bTutorialEnd)
				return;

			//シーンに対応する、先頭のシナリオIDを保存しておく
            var initEventIDSb = new StringBuilder(eventData.jump.Split(':')[0]);
		    // The resume point is the first step of the scene: the last three characters of the
		    // next id become "000", so "abc105" is stored as "abc000". The id must be at least
		    // three characters long.
		    initEventIDSb.Remove(initEventIDSb.Length - 3, 3);
		    initEventIDSb.Append("000");
            SaveData.Data.resumeEvent = initEventIDSb.ToString();

			//タイトル保存されていない場合はステージ数をキーにタイトル取得
			if(string.IsNullOrEmpty(SaveData.Data.eventTitle))
				SaveData.Data.eventTitle = MenuSpecialRoot.m_scenarioTitles.FirstOrDefault(_stage => 
					_stage.Key == SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID).Value;

			//トランジション保存＋サスペンド実行
			if (!SingletonMonoBehaviour<GameSystem>.Instance.playData.IsExistData()) {
				//トランジションにイベント途中セーブ追加
				SingletonMonoBehaviour<GameSystem>.Instance.playData.WriteEventResumeData();
				//サスペンドを実行
				SingletonMonoBehaviour<GameSystem>.Instance.playData.Suspend();
			}
		}
		//シナリオロードしていない場合は再開データを消去する
		else if(eventData == null)
		{
			// With no event running, resume data is cleared only on the stage or menu scene.
			string currentScene = RootViewController.Instance.CurrentScene;
			if(currentScene == "MpStage" || currentScene == "MpMenu")
			{
				SaveData.Data.eventTitle = string.Empty;
				SaveData.Data.resumeEvent = string.Empty;
			}
		}

		SaveData.Save();
		SaveData.SaveBackupFile();
	}
	
	//---------------------------------- ImageTagの登録処理

	Dictionary<string, Action<string>> imageTagDelegateList = new Dictionary<string, Action<string>>();

	/// <summary>
	/// L コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_L (string value )
	{
		if (eventObject != null) {
			// value must be a loaded image id, since the indexer throws on unknown ids.
			EventImageData eventImage = eventImageList[value];
			if ( eventImage != null ) {
				// The face loads after the base, and all three textures are assigned only once
				// both are ready, so body and face appear together.
				GameResourceManager.Instance.LoadTexture( eventImage.Base, () => {
					Transform faceTransform = eventObject.transform.Find(LEFT_CHARACTER_FACE_IMAGE_PATH);
					if ( eventImage.Face.Name != null ) {
						GameResourceManager.Instance.LoadTexture( eventImage.Face.Name, () => {
							GameResourceManager.Instance.Texture( eventObject, LEFT_CHARACTER_IMAGE_PATH, eventImage.Base );
							GameResourceManager.Instance.Texture( eventObject, LEFT_CHARACTER_BLOOM_IMAGE_PATH, eventImage.Base );
							GameResourceManager.Instance.Texture( eventObject, LEFT_CHARACTER_FACE_IMAGE_PATH, eventImage.Face.Name );	
							if(faceTransform){
								UITexture uiTexture = faceTransform.GetComponent<UITexture>();
								faceTransform.localPosition = new Vector2( eventImage.Face.X, eventImage.Face.Y );
								uiTexture.SetDimensions( eventImage.Face.W, eventImage.Face.H );
								// Samples each axis from 0.15 to 0.90 of the face texture.
								uiTexture.uvRect = new Rect(CHARACTER_FACE_UV_RECT_XY,CHARACTER_FACE_UV_RECT_XY,CHARACTER_FACE_UV_RECT_WH,CHARACTER_FACE_UV_RECT_WH);
								faceTransform.gameObject.SetActive(true);
							}
						});
					} else {
						GameResourceManager.Instance.Texture( eventObject, LEFT_CHARACTER_IMAGE_PATH, eventImage.Base );
						GameResourceManager.Instance.Texture( eventObject, LEFT_CHARACTER_BLOOM_IMAGE_PATH, eventImage.Base );	
						if(faceTransform){
							faceTransform.gameObject.SetActive(false);
						}
					}

					StartCoroutine(ImageTag_RefreshPanel());
				} );
				// The state is set at once, before the textures finish loading.
				MenuUtil.SetInteger  (eventObject, null, "cal_01_state"    , 1);
			}
		}

	}
	/// <summary>
	/// R コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_R (string value )
	{
		if (eventObject != null) {
			EventImageData eventImage = eventImageList[value];
			if ( eventImage != null ) {
				GameResourceManager.Instance.LoadTexture( eventImage.Base, () => {
					Transform faceTransform = eventObject.transform.Find(RIGHT_CHARACTER_FACE_IMAGE_PATH);
					if ( eventImage.Face.Name != null ) {
						GameResourceManager.Instance.LoadTexture( eventImage.Face.Name, () => {
							GameResourceManager.Instance.Texture( eventObject, RIGHT_CHARACTER_IMAGE_PATH, eventImage.Base );
							GameResourceManager.Instance.Texture( eventObject, RIGHT_CHARACTER_BLOOM_IMAGE_PATH, eventImage.Base );
							GameResourceManager.Instance.Texture( eventObject, RIGHT_CHARACTER_FACE_IMAGE_PATH, eventImage.Face.Name );	
							if(faceTransform){
								UITexture uiTexture = faceTransform.GetComponent<UITexture>();
								faceTransform.localPosition = new Vector2( eventImage.Face.X, eventImage.Face.Y );
								uiTexture.SetDimensions( eventImage.Face.W, eventImage.Face.H );
								uiTexture.uvRect = new Rect(CHARACTER_FACE_UV_RECT_XY,CHARACTER_FACE_UV_RECT_XY,CHARACTER_FACE_UV_RECT_WH,CHARACTER_FACE_UV_RECT_WH);
								faceTransform.gameObject.SetActive(true);
							}
						});
					} else {
						GameResourceManager.Instance.Texture( eventObject, RIGHT_CHARACTER_IMAGE_PATH, eventImage.Base );
						GameResourceManager.Instance.Texture( eventObject, RIGHT_CHARACTER_BLOOM_IMAGE_PATH, eventImage.Base );	
						if(faceTransform){
							faceTransform.gameObject.SetActive(false);
						}
					}

					StartCoroutine(ImageTag_RefreshPanel());
				} );
				MenuUtil.SetInteger  (eventObject, null, "cal_02_state"    , 1);
			}
		}
	}

	//	重すぎて1.3秒かかるケースもあったので遅延表示を試みます。顔画像が薄い描画をずっとしたままになるケース対策。
	IEnumerator ImageTag_RefreshPanel() {

		yield return new WaitForSeconds(1f);

		if(eventObject != null) {
			eventObject.transform.Find(LEFT_CHARACTER_IMAGE_PANEL).GetComponent<UIPanel>().Refresh();
			eventObject.transform.Find(RIGHT_CHARACTER_IMAGE_PANEL).GetComponent<UIPanel>().Refresh();
		}
	}

	/// <summary>
	/// BG コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_BG (string value ) {
		if (eventObject != null){
			MenuUtil.TextureASync (eventObject, "BG/BG_image", value);
		}
	}
	/// <summary>
	/// TOP コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_TOP (string value ) {
		if (eventObject != null){
			MenuUtil.TextureASync(eventObject, "BG/mask_BG/mask_A/event_frame/event_frame_top/", value);
		}
	}
	
	/// <summary>
	/// BGM コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_BGM (string value ) {
		// The current track always stops. "stop" leaves it stopped, and any other value must be a
		// BGM number.
		SingletonMonoBehaviour<SoundManager>.Instance.StopBGM();

		if (value != "stop") {
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(int.Parse(value));
		}
		
	}
	/// <summary>
	/// SE コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_SE (string value ) {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (value);
	}

	/// <summary>
	/// VOICE コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_VOICE (string value ) {
		// An empty value only resets the voice.
		if (string.IsNullOrEmpty(value))
		{
			SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
		}
		else
		{ 
			SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(value);
			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(value);
		}
	}

	/// <summary>
	/// GAME コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_GAME (string value ) {
		// ゲーム進行用のイベント処理
		gameEvent = (int.Parse(value) == 1 ) ? true : false;
	}

	/// <summary>
	/// INGAME コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_INGAME (string value ) {
		// ゲームフィールド制限用.
		SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = (int.Parse(value) == 1) ? true : false;
	}

	/// <summary>
	/// GEMTOUCH コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_GEMTOUCH (string value ) {
		SingletonMonoBehaviour<GameSystem>.Instance.GemTouch = (int.Parse(value) == 1) ? true : false;
	}
	
	/// <summary>
	/// UNLOCK18 コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_UNLOCK18 (string value ) {
		SaveData.Data.bEnable18 = true;
	}
	/// <summary>
	/// GUIDE コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_GUIDE (string value ) {
		if (eventObject != null){
			MenuUtil.SpriteName(eventObject, "btn_guide", value);
		}
	}
	/// <summary>
	/// LOCK コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_LOCK (string value) {
		// Ignored while a scenario is being viewed.
		if (!SingletonMonoBehaviour<GlobalParamObject>.Instance.isShowScenario) {
			ButtonLocked(value);
		}
	}
	/// <summary>
	/// FL コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_FL (string value ) {
		// "none" clears the override, so the default frames return.
		base_ev_frame_L = ( value == "none" ? null : value );
	}
	/// <summary>
	/// FR コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_FR (string value ) {
		base_ev_frame_R = ( value == "none" ? null : value );
	}
	/// <summary>
	/// UNLOCK コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_UNLOCK (string value ) {
		SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedEvent = true;
	}
	/// <summary>
	/// BTNLOCK コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void ImageTag_Action_BTNLOCK(string value) {
		UIButton button = GameObject.Find (this.name).GetComponent<UIButton>();
		button.enabled = false;
	}

	private void ImageTag_Action_ENEMY_GUARD(string value) {
		SingletonMonoBehaviour<GameSystem>.Instance.EnemyGuard = (int.Parse(value) == 1) ? true : false;
	}
	
	/// <summary>
	/// [Image]処理の登録
	/// </summary>
	private void ImageTag_Setup (){
		imageTagDelegateList.Add ("L"			, ImageTag_Action_L);
		imageTagDelegateList.Add ("R"			, ImageTag_Action_R);
		imageTagDelegateList.Add ("BG"			, ImageTag_Action_BG);
		imageTagDelegateList.Add ("TOP"			, ImageTag_Action_TOP);
		imageTagDelegateList.Add ("BGM"			, ImageTag_Action_BGM);
		imageTagDelegateList.Add ("SE"			, ImageTag_Action_SE);
		imageTagDelegateList.Add ("VOICE"		, ImageTag_Action_VOICE);
		imageTagDelegateList.Add ("GAME"		, ImageTag_Action_GAME);
		imageTagDelegateList.Add ("INGAME"		, ImageTag_Action_INGAME);
		imageTagDelegateList.Add ("GEMTOUCH"	, ImageTag_Action_GEMTOUCH);
		imageTagDelegateList.Add ("UNLOCK18"	, ImageTag_Action_UNLOCK18);
		imageTagDelegateList.Add ("GUIDE"		, ImageTag_Action_GUIDE);
		imageTagDelegateList.Add ("LOCK"		, ImageTag_Action_LOCK);
		imageTagDelegateList.Add ("FL"			, ImageTag_Action_FL);
		imageTagDelegateList.Add ("FR"			, ImageTag_Action_FR);
		imageTagDelegateList.Add ("UNLOCK"		, ImageTag_Action_UNLOCK);
		imageTagDelegateList.Add ("BTNLOCK"		, ImageTag_Action_BTNLOCK);
		imageTagDelegateList.Add ("ENEMY_GUARD"	, ImageTag_Action_ENEMY_GUARD);
	}
	/// <summary>
	/// [Image]タグコマンドの処理
	/// </summary>
	private void ImageTag_Invoke () {
		if(eventData.image != null && !string.IsNullOrEmpty(eventData.image)) {
			string[] image = eventData.image.Split( new char[] {','} );
			foreach (string param in image) {
				// Entries are KEY:value, and even commands that ignore the value need the second
				// field. After each entry, any one-shot callback registered under that key runs,
				// unknown keys included.
				string[] temp = param.Split(new char[]{':'});
				string key = temp[0];
				string val = temp[1];
				if(imageTagDelegateList.ContainsKey(key)) {
					imageTagDelegateList[key](val);
				} else {
					Debug.LogError("##### [Event] unknown action key : " + key);
				}
				CallTriggerEvent (key);
			}
		}
	}
	
	//----------------------------------NameTag の登録処理

	Dictionary<string, Action<string>> nameTagDelegateList = new Dictionary<string, Action<string>>();
	
	/// <summary>
	/// L コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void NameTag_Action_L (string value ) {
		MenuUtil.LabelText  	(eventObject, "messeage_root/Cal_01_ms/ev_Message_01/ev_name_frame/ev_name_Label", value, false);
		MenuUtil.LabelText  	(eventObject, "messeage_root/Cal_01_ms/ev_Message_02/ev_name_frame/ev_name_Label", value, false);
	}
	/// <summary>
	/// R コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void NameTag_Action_R (string value ) {
		MenuUtil.LabelText  	(eventObject, "messeage_root/Cal_02_ms/ev_Message_01/ev_name_frame/ev_name_Label", value, false);
		MenuUtil.LabelText  	(eventObject, "messeage_root/Cal_02_ms/ev_Message_02/ev_name_frame/ev_name_Label", value, false);
	}
	/// <summary>
	/// [Name]処理の登録
	/// </summary>
	private void NameTag_Setup (){
		nameTagDelegateList.Add ("L", NameTag_Action_L);
		nameTagDelegateList.Add ("R", NameTag_Action_R);
	}
	/// <summary>
	/// [Name]タグコマンドの処理
	/// </summary>
	private void NameTag_Invoke () {
		if(eventData.name != null && !string.IsNullOrEmpty(eventData.name) && eventObject != null) {
			string[] name = eventData.name.Split( new char[] {','} );
			foreach (string param in name) {
				string[] temp = param.Split(new char[]{':'});
				string key = temp[0];
				// The second field is looked up as a message id, with the literal text as
				// fallback.
				string val = SingletonMonoBehaviour<MessageData>.Instance.GetEx(temp[1]) ?? temp[1];
				if(nameTagDelegateList.ContainsKey(key)) {
					nameTagDelegateList[key](val);
				} else {
					Debug.LogError("##### [Event] unknown action key : " + key);
				}
			}
		}
	}


	//---------------------------------- TrrigerTagの登録処理

	Dictionary<string, Action<GameObject, string>> triggerTagDelegateList = new Dictionary<string, Action<GameObject, string>>();

	/// <summary>
	/// begining_event_start コマンドの処理
	/// </summary>
	/// <param name="gameObject"></param>
	/// <param name="value"></param>
	void TriggerTag_Action_BeginingEventStart(GameObject gameObject,string value)
	{
		string[] action = value.Split(':');
		// value is the whole entry, and action[1] is the mode. Mode 1 takes a logo image, a
		// background image, then Y offsets added to the opening and tap positions.
		switch(action[1])
		{
		case "1":
			if(2 < action.Length){
				//-----------------------------------------------------------
				// オープニングロゴ（ロゴ:ロゴ座標Y:背景:背景座標Y:入場タップ座標Y）.
				//-----------------------------------------------------------
				FullSizeEventParts fullSizeEventParts = gameObject.GetComponent<FullSizeEventParts>();
				MakeBeginningEventImage(gameObject, action[2], "Title/opening/logo", fullSizeEventParts, fullSizeEventParts.m_openingLogoWidget);
				if(3 < action.Length){
					MakeBeginningEventImage(gameObject, action[3], "Title/opening/background", fullSizeEventParts, fullSizeEventParts.m_openingBackgroundWidget);
					if(4 < action.Length){
						int iAdjustValue = int.Parse(action[4]);
						fullSizeEventParts.m_opening.localPosition = new Vector3 (fullSizeEventParts.m_opening.localPosition.x, fullSizeEventParts.m_opening.localPosition.y + iAdjustValue, 0f);
						if(5 < action.Length){
							iAdjustValue = int.Parse(action[5]);
							fullSizeEventParts.m_tapBone.localPosition = new Vector3 (fullSizeEventParts.m_tapBone.localPosition.x, fullSizeEventParts.m_tapBone.localPosition.y + iAdjustValue, 0f);
						}
					}
				}
			}
			break;
		case "2":
			//-----------------------------------------------------------
			// オープニングタイトル（入場タップ座標Y）.
			//-----------------------------------------------------------
			FullSizeEventParts titleEventParts = gameObject.GetComponent<FullSizeEventParts>();
			// シナリオギャラリー遷移の場合
			var nowEventTitle = MenuSpecialRoot.m_scenarioTitles.FirstOrDefault (_stage => _stage.Key == SingletonMonoBehaviour<GlobalParamObject> .Instance.EventStageID);
			// Falls back to the saved title when the stage has no title entry.
			var eventTitle = nowEventTitle.Value ?? SaveData.Data.eventTitle;
			titleEventParts.m_titleLabel.text = eventTitle;
			if(2 < action.Length){
				int iAdjustValue = int.Parse(action[2]);
				titleEventParts.m_tapBone.localPosition = new Vector3 (0f, titleEventParts.m_tapBone.localPosition.y + iAdjustValue, 0f);
			}
			break;
		}
		// The mode is also written to the animator integer named by the key, so it must be numeric
		// for every mode.
		int param = int.Parse(action[1]);
		MenuUtil.SetInteger (gameObject, null, action[ 0 ], param);
	}
	/// <summary>
	/// play_no コマンドの処理
	/// </summary>
	/// <param name="gameObject"></param>
	/// <param name="value"></param>
	void TriggerTag_Action_PlayNo(GameObject gameObject,string value)
	{
		if(gameObject == null){
			return;
		}
		
		string[] action = value.Split(':');
		GameObject obj = gameObject.transform.Find("pointer/tr_pointer_02").gameObject;

		if(obj != null){

			int param = int.Parse(action[1]);
			if (!SingletonMonoBehaviour<GlobalParamObject>.Instance.isShowScenario) {
				// The pointer is not changed during scenario viewing. A value of 0 hides it and
				// any other number shows it.
				obj.SetActive( param == 0 ? false : true );
			}
		}
	}
	/// <summary>
	/// label_int コマンドの処理
	/// </summary>
	/// <param name="gameObject"></param>
	/// <param name="value"></param>
	void TriggerTag_Action_LabelInt(GameObject gameObject,string value)
	{
		string[] action = value.Split(':');
		GameObject obj = infoTopWindowTrigger ();
		int param = int.Parse(action[1]);
		MenuUtil.SetInteger (obj, null, action[ 0 ], param);
	}
	/// <summary>
	/// tx_play コマンドの処理
	/// </summary>
	/// <param name="gameObject"></param>
	/// <param name="value"></param>
	void TriggerTag_Action_TxPlay(GameObject gameObject,string value)
	{
		string[] action = value.Split(':');
		GameObject obj = infoTopWindowTrigger ();
		MenuUtil.SetBool  (obj, null, action[ 0 ], action[1] == "true" ? true : false);
	}

//		"shake:star_009:0:0:true"
	
	/// <summary>
	/// shake コマンドの処理
	/// </summary>
	/// <param name="gameObject"></param>
	/// <param name="value"></param>
	void TriggerTag_Action_Shake(GameObject gameObject,string value)
	{
		string[] action = value.Split(':');
		// The two-field form "shake:true" only sets the animator bool. The longer form needs all
		// five fields, as in the example above.
		if ( action.Length <= 2 ) {
			// 再生.
			MenuUtil.SetBool  (gameObject, null, action[ 0 ], action[1] == "true" ? true : false);
		} else {
			// 切り替え.
			bool bActive  = action[4] == "true" ? true : false;
			MenuUtil.Active    (gameObject, EFFECT_IMAGE_PATH , bActive);
			
			// タグ画像名
			EventImageData eventImage = eventImageList[action[1]];
			// The second field must be a loaded image id.
			GameResourceManager.Instance.Texture  (gameObject, EFFECT_IMAGE_PATH , eventImage.Base  );
			
			// 座標リセット.
			int x = int.Parse(action[ 2 ]);
			int y = int.Parse(action[ 3 ]);
			gameObject.transform.Find(EFFECT_IMAGE_PATH).gameObject.transform.localPosition = new Vector2( x, y );
			
			// Shake開始
			MenuUtil.SetBool  (gameObject, null, "ShakeEffect" , bActive  );
		}
	}
	
	/// <summary>
	/// NoParam コマンドの処理
	/// </summary>
	/// <param name="gameObject"></param>
	/// <param name="value"></param>
	void TriggerTag_Action_Default_NoParam(GameObject gameObject,string value)
	{
	}

	/// <summary>
	/// Reset コマンドの処理
	/// </summary>
	/// <param name="gameObject"></param>
	/// <param name="value"></param>
	void TriggerTag_Action_Reset(GameObject gameObject, string value)
	{
		if (eventPrefab != null)
		{
			// Runs only with a prefabEx. Its labels and typewriters are refilled from the C:
			// message of the current text, then the entry is fired as an animator trigger.
			var name = eventData.text.Split( new char[] {','} ).FirstOrDefault(x => x.StartsWith("C:")).Replace("C:", string.Empty);
			foreach (var text in eventPrefab.GetComponentsInChildren<UILabel>(true))
			{
				text.text = SingletonMonoBehaviour<MessageData>.Instance.GetEx (name);
			}
			foreach (var typewriter in gameObject.GetComponentsInChildren<TypewriterEffectEx>(true))
			{
				typewriter.Restart(SingletonMonoBehaviour<MessageData>.Instance.GetEx (name));
			}
			MenuUtil.SetTrigger(gameObject, null, value);
		}
	}

	/// <summary>
	/// [Trigger]処理の登録
	/// </summary>
	private void TriggerTag_Setup (){
		triggerTagDelegateList.Add ("begining_event_start"	, TriggerTag_Action_BeginingEventStart);
		triggerTagDelegateList.Add ("play_no"				, TriggerTag_Action_PlayNo);
		triggerTagDelegateList.Add ("label_int"				, TriggerTag_Action_LabelInt);
		triggerTagDelegateList.Add ("tx_play"				, TriggerTag_Action_TxPlay);
		triggerTagDelegateList.Add ("shake"					, TriggerTag_Action_Shake);
		triggerTagDelegateList.Add ("reset"					, TriggerTag_Action_Reset);
	}
	/// <summary>
	/// [Trigger]タグコマンドの処理
	/// </summary>
	private void TriggerTag_Invoke (GameObject gameObject, string trigger) {
		if(trigger != null && gameObject != null) {
			string[] tag = trigger.Split( new char[] {','} );
			foreach (string param in tag) {
				string[] temp = param.Split(new char[]{':'});
				string key = temp[0];
				if(triggerTagDelegateList.ContainsKey(key)) {
					// Registered commands receive the whole entry, key included. Any other entry
					// sets an animator parameter: "name" fires a trigger, "name:true" or
					// "name:false" sets a bool, and "name:5" sets an integer.
					triggerTagDelegateList[key](gameObject, param);
				} else {
					if ( temp.Length <= 1 ) {
						MenuUtil.SetTrigger(gameObject, null, key);
					} else if (temp[1] == "true") {
						MenuUtil.SetBool(gameObject, null, key, true);
					} else if (temp[1] == "false") {
						MenuUtil.SetBool(gameObject, null, key, false);
					} else {
						int val = int.Parse(temp[1]);
						MenuUtil.SetInteger(gameObject, null, key, val);
					}
				}
			}
		}
	}
	
	//----------------------------------- TextTag の登録処理

	Dictionary<string, Action<string>> textTagDelegateList = new Dictionary<string, Action<string>>();
	
	/// <summary>
	/// L コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void TextTag_Action_L (string value ) {
		// Runs before the new message is added, so only older messages move on.
		scrollUpdate ();
		// Left lines alternate between two frames. Index 0 uses ev_Message_01 with cal_01_msg_a,
		// index 1 uses ev_Message_02 with cal_01_msg_b, and the index flips after each line.
		GameObject textObj = this.textWriteIndexL == 0 ? eventObject.transform.Find("messeage_root/Cal_01_ms/ev_Message_01/ev_frame/ev_Message_Label").gameObject : eventObject.transform.Find("messeage_root/Cal_01_ms/ev_Message_02/ev_frame/ev_Message_Label").gameObject;
		// value is looked up as a message id and used as the text itself when no message is found.
		textObj.GetComponent<TypewriterEffectEx>().Reset (SingletonMonoBehaviour<MessageData>.Instance.GetEx (value) ?? value);

		string scrollId = this.textWriteIndexL == 0 ? "cal_01_msg_a" : "cal_01_msg_b";
		MenuUtil.SetInteger  	(eventObject, null, scrollId, 1);
		
		GameObject end = this.textWriteIndexL == 0 ? eventObject.transform.Find("messeage_root/Cal_01_ms/ev_Message_01/ev_frame/ev_Message_end").gameObject : eventObject.transform.Find("messeage_root/Cal_01_ms/ev_Message_02/ev_frame/ev_Message_end").gameObject; 
		add_scroll (scrollId, textObj, end);
		
		if ( this.textWriteIndexL == 0 )
		{
			// FL overrides the frame sprite. Without it, the left side uses frame 01 then 02 and
			// the right side the reverse.
			if (base_ev_frame_L != null) {
				MenuUtil.SpriteName (eventObject, "messeage_root/Cal_01_ms/ev_Message_01/ev_frame", base_ev_frame_L);
			} else {
				MenuUtil.SpriteName (eventObject, "messeage_root/Cal_01_ms/ev_Message_01/ev_frame", base_ev_frame_L01);
			}
			NguiAddRefresh (eventObject, "messeage_root/Cal_01_ms/ev_Message_01/ev_frame");
		}
		else
		{
			if (base_ev_frame_L != null) {
				MenuUtil.SpriteName (eventObject, "messeage_root/Cal_01_ms/ev_Message_02/ev_frame", base_ev_frame_L);
			} else {
				MenuUtil.SpriteName (eventObject, "messeage_root/Cal_01_ms/ev_Message_02/ev_frame", base_ev_frame_L02);
			}
			NguiAddRefresh (eventObject, "messeage_root/Cal_01_ms/ev_Message_02/ev_frame");
		}

		MenuUtil.SetBool  (eventObject, null, "cal_01_talking"   	 , true);
		MenuUtil.SetBool  (eventObject, null, "cal_02_talking"   	 , false);
		// The speaking side's portrait panel gets depth 51 and the other side 50, so the speaker
		// is drawn in front.
		if(eventObject.name.Contains("FullSize_Event_prefab")){
			eventObject.transform.Find(LEFT_CHARACTER_IMAGE_PANEL).GetComponent<UIPanel>().depth = CHARACTER_PRIORITY_FRONT;
			eventObject.transform.Find(RIGHT_CHARACTER_IMAGE_PANEL).GetComponent<UIPanel>().depth = CHARACTER_PRIORITY_DEFAULT;
		}

		//交互の入れ替え処理
		this.textWriteIndexL = 1 - this.textWriteIndexL;
	}
	/// <summary>
	/// R コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void TextTag_Action_R (string value ) {
		scrollUpdate ()	;
		GameObject textObj = this.textWriteIndexR == 0 ? eventObject.transform.Find("messeage_root/Cal_02_ms/ev_Message_01/ev_frame/ev_Message_Label").gameObject : eventObject.transform.Find("messeage_root/Cal_02_ms/ev_Message_02/ev_frame/ev_Message_Label").gameObject;
		textObj.GetComponent<TypewriterEffectEx>().Reset (SingletonMonoBehaviour<MessageData>.Instance.GetEx (value) ?? value);

		string scrollId = this.textWriteIndexR == 0 ? "cal_02_msg_a" : "cal_02_msg_b";
		MenuUtil.SetInteger  	(eventObject, null, scrollId, 1);

		GameObject end = this.textWriteIndexR == 0 ? eventObject.transform.Find("messeage_root/Cal_02_ms/ev_Message_01/ev_frame/ev_Message_end").gameObject : eventObject.transform.Find("messeage_root/Cal_02_ms/ev_Message_02/ev_frame/ev_Message_end").gameObject; 
		add_scroll (scrollId, textObj, end);
		
		if ( this.textWriteIndexR == 0 )
		{
			if (base_ev_frame_R != null) {
				MenuUtil.SpriteName (eventObject, "messeage_root/Cal_02_ms/ev_Message_01/ev_frame", base_ev_frame_R);
			} else {
				MenuUtil.SpriteName (eventObject, "messeage_root/Cal_02_ms/ev_Message_01/ev_frame", base_ev_frame_R01);
			}
			NguiAddRefresh (eventObject, "messeage_root/Cal_02_ms/ev_Message_01/ev_frame");
		}
		else
		{
			if (base_ev_frame_R != null) {
				MenuUtil.SpriteName (eventObject, "messeage_root/Cal_02_ms/ev_Message_02/ev_frame", base_ev_frame_R);
			} else {
				MenuUtil.SpriteName (eventObject, "messeage_root/Cal_02_ms/ev_Message_02/ev_frame", base_ev_frame_R02);
			}
			NguiAddRefresh (eventObject, "messeage_root/Cal_02_ms/ev_Message_02/ev_frame");
		}

		MenuUtil.SetBool  (eventObject, null, "cal_01_talking", false);
		MenuUtil.SetBool  (eventObject, null, "cal_02_talking", true);
		if(eventObject.name.Contains("FullSize_Event_prefab")){
			eventObject.transform.Find(LEFT_CHARACTER_IMAGE_PANEL).GetComponent<UIPanel>().depth = CHARACTER_PRIORITY_DEFAULT;
			eventObject.transform.Find(RIGHT_CHARACTER_IMAGE_PANEL).GetComponent<UIPanel>().depth = CHARACTER_PRIORITY_FRONT;
		}

		//交互の入れ替え処理
		this.textWriteIndexR = 1 - this.textWriteIndexR;
	}
	/// <summary>
	/// C コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void TextTag_Action_C (string value ) {
	}
	/// <summary>
	/// A コマンドの処理
	/// </summary>
	/// <param name="value"></param>
	private void TextTag_Action_A (string value ) {
		//クリア処理
		if ( value == "clear" ) {
			if ( eventObject != null ) {
				MenuUtil.SetInteger  (eventObject, null, "cal_01_msg_a", 0);
				MenuUtil.SetInteger  (eventObject, null, "cal_01_msg_b", 0);
				MenuUtil.SetInteger  (eventObject, null, "cal_02_msg_a", 0);
				MenuUtil.SetInteger  (eventObject, null, "cal_02_msg_b", 0);
			}
			// reset also returns both sides to their first frame and clears the FL and FR
			// overrides.
			reset ();
		}
	}
	
	/// <summary>
	/// [Text]処理の登録
	/// </summary>
	private void TextTag_Setup (){
		textTagDelegateList.Add ("L", TextTag_Action_L);
		textTagDelegateList.Add ("R", TextTag_Action_R);
		textTagDelegateList.Add ("C", TextTag_Action_C);
		textTagDelegateList.Add ("A", TextTag_Action_A);
	}
	/// <summary>
	/// [Text]タグコマンドの処理
	/// </summary>
	private void TextTag_Invoke () {
		if(eventData.text != null && !string.IsNullOrEmpty(eventData.text) && eventObject != null) {
			string[] text = eventData.text.Split( new char[] {','} );
			foreach (string param in text) {
				// Each entry must be key:value. C entries do nothing here; the chapter prefabs and
				// the reset trigger read them.
				string[] temp = param.Split(new char[]{':'});
				string key = temp[0];
				string val = temp[1];
				if(textTagDelegateList.ContainsKey(key)) {
					textTagDelegateList[key](val);
				} else {
					Debug.LogError("##### [Event] unknown action key : " + key);
				}
			}
		}
	}



	/// <summary>
	/// タイトル設定コマンドの処理
	/// </summary>
	private void TitleTag_Invoke () {
		if(eventData.title != null && !string.IsNullOrEmpty(eventData.title) && eventObject != null) {
			string val = SingletonMonoBehaviour<MessageData>.Instance.GetEx (eventData.title) ?? eventData.title;
			MenuUtil.LabelText(eventObject, "BG/mask_BG/mask_A/event_frame/event_frame_top/ev_Message_Label_A", val, false);
		}
	}


	/// <summary>
	/// 詳細設定コマンドの処理
	/// </summary>
	private void InfoTag_Invoke () {
		if(eventData.info != null && !string.IsNullOrEmpty(eventData.info) && eventObject != null) {
			var val = SingletonMonoBehaviour<MessageData>.Instance.GetEx (eventData.info) ?? eventData.info;
			MenuUtil.LabelText(eventObject, "BG/mask_BG/mask_A/event_frame/event_frame_top/ev_Message_Label_B", val, false);
		}
	}



	//------------------------------ 座標処理.

	Dictionary<string, Action<string>> posTagDelegateList = new Dictionary<string, Action<string>>();

	private void PosTag_Action_L (string value ) {
		// value is the whole entry, so "L:100:-40" places the left panel at (100, -40).
		string[] num = value.Split(':');
		int x = int.Parse(num[1]);
		int y = int.Parse(num[2]);
		eventObject.transform.Find(LEFT_CHARACTER_IMAGE_PANEL).gameObject.transform.localPosition = new Vector2(x, y);
	}
	private void PosTag_Action_R (string value ) {
		string[] num = value.Split(':');
		int x = int.Parse(num[1]);
		int y = int.Parse(num[2]);
		eventObject.transform.Find(RIGHT_CHARACTER_IMAGE_PANEL).gameObject.transform.localPosition = new Vector2(x, y);
	}
	private void PosTag_Action_M (string value ) {
		string[] num = value.Split(':');
		int x = int.Parse(num[1]);
		int y = int.Parse(num[2]);
		eventObject.transform.Find("messeage_root").gameObject.transform.localPosition = new Vector2(x, y);
	}
	private void PosTag_Action_P (string value ) {
		string[] num = value.Split(':');
		int x = int.Parse(num[1]);
		int y = int.Parse(num[2]);
		eventObject.transform.Find ("pointer").localPosition = new Vector2(x, y);
	}
	private void PosTag_Action_PR (string value ) {
		string[] num = value.Split(':');
		int x = int.Parse(num[1]);
		int y = int.Parse(num[2]);
		eventObject.transform.Find ("pointer").localPosition = new Vector2(x, y);
	}
	private void PosTag_Action_PZ (string value ) {
		string[] num = value.Split(':');
		int z = int.Parse(num[1]);
		Quaternion q = new Quaternion();
		// "PZ:90" turns the pointer 90 degrees about z.
		q.eulerAngles = new Vector3(0f, 0f, z);
		eventObject.transform.Find ("pointer").localRotation = q;
	}
	
	/// <summary>
	/// [Pos]処理の登録
	/// </summary>
	private void PosTag_Setup (){
		posTagDelegateList.Add ("L", PosTag_Action_L);
		posTagDelegateList.Add ("R", PosTag_Action_R);
		posTagDelegateList.Add ("M", PosTag_Action_M);
		posTagDelegateList.Add ("P", PosTag_Action_P);
		posTagDelegateList.Add ("PR", PosTag_Action_PR);
		posTagDelegateList.Add ("PZ", PosTag_Action_PZ);
	}
	/// <summary>
	/// [Pos]タグコマンドの処理
	/// </summary>
	private void PosTag_Invoke () {
		if(eventData.pos != null && !string.IsNullOrEmpty(eventData.pos) && eventObject != null) {
			string[] pos = eventData.pos.Split( new char[] {','} );
			foreach (string param in pos) {
				string[] temp = param.Split(new char[]{':'});
				string key = temp[0];
				if(posTagDelegateList.ContainsKey(key)) {
					posTagDelegateList[key](param);
				} else {
					Debug.LogError("##### [Event] unknown action key : " + key);
				}
			}
		}
	}

	//----------------------------- イベント処理
	
	// トリガーがタグの後にくるイベント一つだけを利用してください
	Dictionary<string, Action> triggerEvent = new Dictionary<string, Action>();

	/// <summary>
	/// サブストーリー用
	/// </summary>
	/// <param name="trigger"></param>
	/// <param name="callback"></param>
	public void RegisterTriggerEvent (string trigger, Action callback) {
		// One callback per trigger; a later registration replaces it, and CallTriggerEvent runs it
		// once and removes it.
		if (triggerEvent.ContainsKey(trigger)) {
			triggerEvent[trigger] = callback;
		} else {
			triggerEvent.Add(trigger, callback);
		}
	}

	void CallTriggerEvent(string trigger) {
		if (triggerEvent.ContainsKey(trigger)) {
			triggerEvent[trigger].Call();
			triggerEvent.Remove(trigger);
		}
	}

	/// <summary>
	/// 終了を遅らせるイベントの登録データ
	/// </summary>
	public class EventTrigger {
		public string trigger;
		public int param0;
		public int param1;
	}
	List<EventTrigger> executeEvent = new List<EventTrigger>();
	public void RegistorExecuteEvent (string trigger, int param0, int param1) {
		EventTrigger e = new EventTrigger();
		e.trigger = trigger;
		e.param0 = param0;
		e.param1 = param1;
		executeEvent.Add(e);
	}
	public bool ContainsExecuteEvent (string trigger, int param0, int param1) {
		// A match needs all three values to be equal.
		return executeEvent.Any(x => x.trigger == trigger && x.param0 == param0 && x.param1 == param1);
	}
	public void ResetExecuteEvent () {
		executeEvent = new List<EventTrigger>();
	}

	/// <summary>
	/// ストーリーを取得出来るか
	/// </summary>
	/// <returns></returns>
	public bool SearchIconSenario (EventData eventData) {
		// インゲームイベントはありません
		if (eventData.prefab.Contains("InGame_Event_prefab")) {
			return true;
		}

		// インゲームイベントはありません
		if (eventData.jump.Contains("end")) {
			return false;
		}

		// 再帰
		return SearchIconSenario(eventList[eventData.jump]);
	}

	/// <summary>
	/// ストーリーが存在しているかチェックする用
	/// </summary>
	/// <returns></returns>
	public bool SearchSenario (string id) {
		if (!eventList.ContainsKey(id)) {
			return false;
		}

		// 一致する
		return SearchIconSenario(eventList[id]);
	}

	public bool SearchIconSenario (string trigger, int param1, int param2 = 0, int param3 = 0) {
		var eventDatas = startList.Where(x => x.eventTrigger == trigger);
		if (eventDatas == null) {
			return false;
		}

		// パラメータ指定分を絞る
		if (param1 > 0) {
			eventDatas = eventDatas.Where(x => x.eventParamList[0] == param1);
		}

		if (param2 > 0) {
			eventDatas = eventDatas.Where(x => x.eventParamList[1] == param2);
		}

		if (param3 > 0) {
			eventDatas = eventDatas.Where(x => x.eventParamList[2] == param3);
		}

		// 一致する
		var data = eventDatas.FirstOrDefault();
		if (data == null) {
			return false;
		}

		return SearchIconSenario(data);
	}

	public bool ExistsScenarioData (string trigger, int param1, int param2 = 0, int param3 = 0) {
		var eventDatas = startList.Where(x => x.eventTrigger == trigger);
		if (eventDatas == null) {
			return false;
		}

		// パラメータ指定分を絞る
		if (param1 > 0) {
			// Here entries with too few parameters simply fail the filter.
			eventDatas = eventDatas.Where(x => {
				return x.eventParamList.Count >= 1 && x.eventParamList[0] == param1;
			});
		}

		if (param2 > 0) {
			eventDatas = eventDatas.Where(x => {
				return x.eventParamList.Count >= 2 && x.eventParamList[1] == param2;
			});
		}

		if (param3 > 0) {
			eventDatas = eventDatas.Where(x => {
				return x.eventParamList.Count >= 3 && x.eventParamList[2] == param3;
			});
		}
		
		// 一致する
		return eventDatas.Any();
	}
}
