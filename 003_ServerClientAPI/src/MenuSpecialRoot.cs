/*
 * Runs the special-quest menu as a per-frame state machine. Update dispatches on Seq, and each
 * screen handler uses SubSeq for its setup, server-polling and periodic-refresh steps. Master
 * lists for term, week, key-locked, substory and challenge events are built from server API
 * results into EventInfo lists; each list is filled once and then reused, and a level list is
 * attached to the selected entry on demand. Screen changes go through ChangeScreen, which swaps
 * the sub-menu and resets Seq and SubSeq. SC_REQ sequences send a request, wait for ServerClient
 * to go idle, then route on the result code, while popups run through callPopup, InitPopup and
 * UpdatePopup with per-button actions. selectStage, selectLevel and m_backSeq are shared by all
 * these paths, and setStageInfo copies the chosen level into GlobalParamObject before the briefing
 * starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Constant;

/// <summary>メニュー：特別クエスト</summary>
public class MenuSpecialRoot : MonoBehaviour {
	/// <summary>POPUPのID</summary>
	public enum POPUP_ID {
		/// <summary>
		/// Popup kinds are carried as ints in PopupID. NONE has no case in any of InitPopup's
		/// switches, so that method only advances SubSeq and no popup or button is set up.
		/// </summary>
		NONE,
		NETWORK_ERROR,
		CARD_OVER,
		AP_EMPTY,
		COST_APMAX_OVER,
		CARD_FRAME_BUY,
		CARD_FRAME_BUY_OK,
		CARD_FRAME_BUY_OVER,
		AP_HEAL_OK,
		UPDATE_STAGE_INFO,
		KEY_NOT_HAVE,
		CONFIRM_BUY_KEY,
		CONFIRM_USE_KEY,
		KEY_BUY_OK,
	}

	/// <summary>シーケンス</summary>
	enum SEQ {
		/// <summary>
		/// Values are passed as ints to the menu background animator in SetSeqence, so they matter
		/// beyond this switch. SC_CHECK is 0, which is the default value of an enum field, so a
		/// fresh component starts in the server check. POPUP and WAITE are negative so they stay
		/// apart from the screen states.
		/// </summary>
		POPUP = -10,
		WAITE = -1,
		SC_CHECK = 0,
		TOP,
		TERM_MASTER_SELECT,
		TERM_LEVEL_SELECT,
		TERM_RECOLLECTION,
		WEEK_MASTER_SELECT,
		WEEK_LEVEL_SELECT,
		KEY_LOCK_MASTER_SELECT,
		KEY_LOCK_LEVEL_SELECT,
		SUBSTORY_MASTER_SELECT,
		SUBSTORY_LEVEL_SELECT,
		SUBSTORY_CONDITION_POPUP,
		SUBSTORY_RECOLLECTION,
		CHALLENGE_MASTER_SELECT,
		CHALLENGE_LEVEL_SELECT,
		CHALLENGE_RECOLLECTION,
		SPECIAL_CONDITION_POPUP,
		SC_REQ_AP_HEAL,
		SC_REQ_AP_HEAL_ITEM,
		SC_REQ_KEY_ITEM,
		SC_REQ_DFRAME,
		SC_REQ_TERM_MASTER_UPDATE,
		SC_REQ_TERM_LEVEL_UPDATE,
		SC_REQ_WEEK_MASTER_UPDATE,
		SC_REQ_WEEK_LEVEL_UPDATE,
		SC_REQ_KEY_LOCK_MASTER_UPDATE,
		SC_REQ_KEY_LOCK_LEVEL_UPDATE,
		SC_REQ_SUBSTORY_MASTER_UPDATE,
		SC_REQ_SUBSTORY_LEVEL_UPDATE,
		SC_REQ_CHALLENGE_MASTER_UPDATE,
		SC_REQ_CHALLENGE_LEVEL_UPDATE,
		/// <summary>
		/// This is the state after control passes to another menu. Update has no case for it, so
		/// the state machine idles.
		/// </summary>
		END = 99999,
	}
	/// <summary>シーンタグ</summary>
	public enum SceneTag {
		/// <summary>
		/// ChangeScreen takes these tags. The *_BACK_TO_LEVEL tags re-enter a level sequence at
		/// SubSeq 1, which skips the UI build and only refreshes AP and the time checks. The
		/// REQUEST_* tags map one-to-one onto SC_REQ sequences.
		/// </summary>
		SPECIAL_TOP,
		TERM_MASTER_SELECT,
		TERM_LEVEL_SELECT,
		TERM_BACK_TO_LEVEL,
		TERM_RECOLLECTION,
		WEEK_MASTER_SELECT,
		WEEK_LEVEL_SELECT,
		WEEK_BACK_TO_LEVEL,
		KEY_LOCK_MASTER_SELECT,
		KEY_LOCK_LEVEL_SELECT,
		KEY_LOCK_BACK_TO_LEVEL,
		SUBSTORY_MASTER_SELECT,
		SUBSTORY_LEVEL_SELECT,
		SUBSTORY_BACK_TO_LEVEL,
		SUBSTORY_RECOLLECTION,
		CHALLENGE_MASTER_SELECT,
		CHALLENGE_LEVEL_SELECT,
		CHALLENGE_BACK_TO_LEVEL,
		CHALLENGE_RECOLLECTION,
		/// <summary>
		/// REQUEST_AP_HEAL leads to the shop AP purchase (SC_REQ_AP_HEAL). REQUEST_AP_HEAL_TIME
		/// leads to use of item 1001 (SC_REQ_AP_HEAL_ITEM).
		/// </summary>
		REQUEST_AP_HEAL,
		REQUEST_AP_HEAL_TIME,
		REQUEST_DIVER_FRAME,
		REQUEST_KEY_ITEM,
		REQUEST_TERM_MASTER_UPDATE,
		REQUEST_TERM_LEVEL_UPDATE,
		REQUEST_WEEK_MASTER_UPDATE,
		REQUEST_WEEK_LEVEL_UPDATE,
		REQUEST_KEY_LOCK_MASTER_UPDATE,
		REQUEST_KEY_LOCK_LEVEL_UPDATE,
		REQUEST_SUBSTORY_MASTER_UPDATE,
		REQUEST_SUBSTORY_LEVEL_UPDATE,
		REQUEST_CHALLENGE_MASTER_UPDATE,
		REQUEST_CHALLENGE_LEVEL_UPDATE,
		BACK_TO_HOME,
		GO_TO_SHOP,
		GO_TO_POWER_UP,
		GO_TO_DIVER_VIEW,
		GO_TO_BRIEFING,
		GO_TO_DREAM_MASTERS,
	}
	/// <summary>スペシャルタイプ</summary>
	enum SpecialType {
		/// <summary>
		/// getSpecialType returns this mode, which is derived from the current or saved SEQ. NONE
		/// is never returned; any SEQ that is not listed falls to TERM.
		/// </summary>
		NONE,
		TERM,
		WEEK,
		KEY,
		SUBSTORY,
		CHALLENGE,
	}
    /// <summary>
    /// 時間制イベントの種類
    /// </summary>
    public enum TIME_EVENT
    {
        /// <summary>
        /// The numeric values line up with the keys of the tevents dictionaries (1 to 7) and with
        /// the iconTable keys loaded in Awake. checkLevelTimeEvent compares event_id with
        /// GOBBLE_UP_AP_DOWN to spot the AP event.
        /// </summary>
        NONE,                   // 0:無し
        GOBBLE_UP_AP_DOWN,      // 1:APを丸飲み
        GET_COIN_UP,            // 2:お金増加
        GET_EXP_UP,             // 3:経験値増加
        GET_DROP_UP_MID,        // 4:取得ドロップ中
        GET_DROP_UP_BIG,        // 5:取得ドロップ大
        GET_TBOX_DROP_UP_MID,   // 6:取得宝箱中
        GET_TBOX_DROP_UP_BIG,   // 7:取得宝箱大

    }

    /// <summary>進行状況</summary>
    public enum PLAY_STATE {
		/// <summary>
		/// setStageInfo casts this to int and tests for 2 or more, so TYPE_RESULT and TYPE_END both
		/// take the entry-end time as the ranking end.
		/// </summary>
		TYPE_NONE = 0,	//未定義
		TYPE_PLAYING,	//開催中
		TYPE_RESULT,	//結果発表待ち
		TYPE_END, 		//過去ランキング
	}

	/// <summary>イベント共通</summary>
	public class EventMasterData {
		/// <summary>
		/// This is the per-event header shared by all five event kinds. The master builders
		/// (makeEventMaster, SetWeekMaster, SetSubstoryMasterAPIResult) fill it, and
		/// SetTermLevelList adds scenario and point fields to it later.
		/// </summary>
		public int id						= 0;	//!< マスターID
		public int schedule_master_id		= 0;	//!< イベントスケジュールマスターID
		public int enable_weekday			= 0;	//!< 有効曜日
		public string title					= null;	//!< タイトル
		public string sub_title				= null;	//!< サブタイトル
		public string chapter_title			= null;	//!< サブタイトル
		public int stage_attribution		= 0;	//!< 属性
		public long event_start_at			= 0;	//!< イベント開始日時
		/// <summary>
		/// For term events whose ranking entry is still open, SetEventMaster replaces this with the
		/// schedule entry end, so the countdown and the time-over check use the entry deadline.
		/// </summary>
		public long event_close_at			= 0;	//!< イベント終了日時
		public long event_entry_end			= 0;	//!< イベント終了日時
		/// <summary>
		/// The builders set this to 1 only when fewer than 90 whole days remain until the close
		/// time. With 0, the banner's time display is hidden.
		/// </summary>
		public int event_close_time_view_flag = 1;  //!< 相対的な時間表記にするかどうか
		public int enable_flag				= 0;	//!< 有効フラグ
		public int ip_flag					= 0;	//!< IPフラグ(0:IPじゃない 1:IP)
		public List<int> story_standing_diver_ids = new List<int>();
		public string banner_url			= null;	//!< バナー
		public int banner_info_enable		= 0;	//!< 詳細バナー
		public string banner_info_url		= null;	//!< 詳細バナー
		public string banner_info_link_url	= null;	//!< 詳細バナー
		public int order_no					= 0;	//!< ソートキー
		/// <summary>
		/// Each builder copies this from the server. The master banner's "clear" mark depends on
		/// it.
		/// </summary>
		public bool isAllStageClear			= false;//!< 全クリアフラグ
		public int playCountTotal			= 0;	//!< プレイ回数
		public int key_id					= 0;	//旧必要鍵ID
		public bool isKeyHold				= false;//旧鍵所持フラグ
		public int master_type				= 0;	//!< マスタータイプ
		public int unlock_key_id			= 0;	//!< 解放キーID
		/// <summary>
		/// The setter keeps is_lock in step: it becomes true only when the flag is exactly 1, so 0
		/// or any other value unlocks it.
		/// </summary>
		public int unlock_key_flag {
			get	{ return _unlock_key_flag; }
			set {
				_unlock_key_flag = value;
				is_lock = value == 1;
			}
		}
		private int _unlock_key_flag 		= 0;	//!< 解放キー解放フラグ
		/// <summary>
		/// The popup actions for CONFIRM_USE_KEY and KEY_BUY_OK can clear this without touching
		/// unlock_key_flag. The banner lock icons read the flag, not this field.
		/// </summary>
		public bool is_lock					= false;//!< 開放条件
		public int unlock_key_shop_item_flag= 0;	//!< 解放キー商品表示フラグ
		public int unlock_key_shop_item_id	= 0;	//!< 解放キー商品ID
		public int unlock_key_shop_item_price= 0;	//!< 解放キー商品価格
		public int key_item_amount			= 0;	//!< 解放キー使用個数
		public bool opening_flag			= false;//!< QAがあるかどうか
		public bool scenario_view_flag		= false;//!< シナリオを見るかどうか
		/*===term master===*/
		public int cur_point				= 0;	//!< 交換コイン数
		/// <summary>
		/// cur_point, next_point and point_ranking are filled only by SetTermLevelList from the
		/// accumulated-point and own-ranking parts of the level-list response.
		/// </summary>
		public int next_point				= 0;	//!< 次のランクポイント数
		public int point_ranking			= 0;	//!< ポイントランキング
		/// <summary>
		/// SetEventMaster sets this: TYPE_PLAYING for ranking events that are open to entry,
		/// TYPE_RESULT for closed ones. Events without ranking stay TYPE_NONE.
		/// </summary>
		public PLAY_STATE play_state		= PLAY_STATE.TYPE_NONE;
		public bool score_ranking_flag		= false;
		public bool point_ranking_flag		= false;
		public bool point_reward_flag		= false;
		/// <summary>
		/// setSpecialList and InitLevelSelect read this: 2 shows the tallying message, 3 shows the
		/// result message and the ranking button. setStageInfo treats 2 during TYPE_RESULT as
		/// isResult.
		/// </summary>
		public int ranking_fix_status		= 0;
		public int buff_type				= 0;    // 0:無し,1:AP丸飲み,2:AP激減,3:ドロップ,4:丸飲み＋ドロップ,5:激減＋ドロップ
	}

	/// <summary>他のイベントの時間制イベント</summary>
	public class TimeEventData {
		/// <summary>
		/// This is one timed bonus on a stage level. active starts true in getTimeEventData and is
		/// switched off by checkLevelTimeEvent once the disable time has passed.
		/// </summary>
		public bool active			= false;
		public int event_id			= 0;
		public int event_amount		= 0;
		/// <summary>
		/// disable_time is combined with a day number in checkLevelTimeEvent as day*10000 plus the
		/// value, so it is compared as if it were an hour*100+minute figure.
		/// </summary>
		public int enable_time		= 0;
		public int disable_time		= 0;
	}

	/// <summary>ステージグレードのイベント特有情報</summary>
	public class EventStageLevelData {
		/// <summary>
		/// The key is the event id (1 to 7). getTimeEventData fills it with at most TIME_EVENT_MAX
		/// active events.
		/// </summary>
		public Dictionary<int, TimeEventData> tevents = new Dictionary<int, TimeEventData>();
		public string title					= null;	//!< タイトル
		public string sub_title				= null;	//!< サブタイトル
		public string chapter_title			= null;	//!< サブタイトル
		public int stage_id					= 0;	//!< ステージID
		public int stage_master_id			= 0;	//!< マスターID
		public int grade_type				= 0;	//!< 難易度タイプ
		/// <summary>
		/// When the AP-type timed event expires, checkLevelTimeEvent puts use_ap back to
		/// use_ap_default.
		/// </summary>
		public int use_ap					= 0;	//!< 使用AP(計算済)
		public int stage_attribution		= 0;	//!< 属性
		public int hidden_stage_attribution_flag = 0;	//!< 属性未知フラグ
		public int get_coin					= 0;	//!< 取得コイン
		public int get_rank_exp				= 0;	//!< 取得ランク経験値
		public int get_diver_exp			= 0;	//!< 取得ダイバー経験値
		public int playCount				= 0;	//!< プレイ回数
		public int clearCount				= 0;	//!< クリア回数
		public string banner				= null;	//!< バナー
		public string ai					= null;	//!< AIファイル名
		public int continue_flag			= 0;	//!< コンティニューフラグ 1:OK
		public int continue_cost			= 0;	//!< コンティニュー宝石
		public int use_ap_default			= 0;	//!< AP使用量(デフォルト)
		public string scenario_title		= null;	//!< シナリオ記事タイトル
		public string scenario_description	= null;	//!< シナリオ記事詳細
		public List<int> scenario_divers	= null; //!< 出現するバディ
		/// <summary>
		/// This starts as an empty list. SetTermLevelList replaces it only when the server value is
		/// non-null, while the substory builder assigns the server value directly.
		/// </summary>
		public List<SCAPI_StageInfo._stageUnlockConditionStatus> stageUnlockConditionStatus = new List<SCAPI_StageInfo._stageUnlockConditionStatus>();
		/// <summary>
		/// Week levels never set this, so setLevelList skips the unlock test for week masters.
		/// </summary>
		public bool isStageUnlock			= false;        //!< ステージのアンロック状態
		public bool is_challenge_target		= false;
		public int challenge_max_num		= 0;
		public int challenge_cleared_count  = 0;
		public int banner_type				= 0;
		public List<SCAPI_EventStageLevelList_Base._BANNER_TEMPLATE> bannerList1 = new List<SCAPI_EventStageLevelList_Base._BANNER_TEMPLATE>();
	}

	/// <summary> イベント調査済の場合の記録 </summary>
	public static Dictionary<int,string> m_scenarioTitles = new Dictionary<int, string>();

	/// <summary>イベント</summary>
	public class EventInfo {
		/// <summary>
		/// This is the server time in local form at the moment the master was built.
		/// checkLevelTimeEvent takes its day-of-month as the base for expiring timed events.
		/// </summary>
		public DateTime RequestedTime;
		public EventMasterData master = new EventMasterData();
		public List<EventStageLevelData> levels = new List<EventStageLevelData>();
	}

	/// <summary>バナーデータ</summary>
	private class BannerData {
		/// <summary>
		/// This holds the UI created for one banner row, so the periodic refresh can update its
		/// countdown text and hide timed-event icons without searching the hierarchy again.
		/// </summary>
		public int id;
		public GameObject obj;
		public GameObject timeObj;					/// 区切り時間表示パーツ
		public UILabel timeTxt;						/// 区切り時間表示文字列
		/// <summary>
		/// The key is the event id. setTimeEventIcon adds the icon created for each active event
		/// here, and checkLevelTimeEvent uses it to hide icons as events expire.
		/// </summary>
		public Dictionary<int, GameObject> icon_list = new Dictionary<int, GameObject>();
	}

    /// <summary>
    /// NGUITools.AddChild clones these prefabs for every master banner and level banner.
    /// </summary>
    [SerializeField] private GameObject masterListObj;                  //!< マスターリストプレハブ親
    [SerializeField] private GameObject levelListObj;                   //!< ステージリストプレハブ親
	[SerializeField] private GameObject m_conditionPopupObject;			//!< 解放条件ポップアップ

    /// <summary>
    /// This is the top-level state that Update dispatches on. It is mostly changed through
    /// SetSeqence, callPopup and SetWait.
    /// </summary>
    private SEQ Seq;
    /// <summary>
    /// SetWait sets this; it is the sequence restored when the WAITE countdown runs out. It is
    /// separate from m_backSeq, which records where a popup returns.
    /// </summary>
    private SEQ BackSeq;
    /// <summary>
    /// This is the step within the current Seq. Each Init* method increments it only once its menu
    /// is active, so the init is retried every frame until then.
    /// </summary>
    private int SubSeq = 0;
    /// <summary>
    /// Update decrements this in WAITE and leaves the wait once it drops below zero. A count of 20
    /// therefore lasts 21 frames.
    /// </summary>
    private int WaitCount = 0;
    /// <summary>
    /// A banner at index i is placed at (grid_sx, grid_sy + i*grid_dy), so indexes 0, 1 and 2 land
    /// at y = 90, -100 and -290.
    /// </summary>
    private float grid_sx = 0f;                                         // x座標
    private float grid_sy = 90f;                                        // y座標：開始位置
    private float grid_dy = -190f;                                      // y座標：バナー間隔
	/// <summary>
	/// InitLevelSelect uses this to scroll so that up to three rows above the first cleared level
	/// stay visible.
	/// </summary>
	private const int itemPerPage = 3;			                        // 1ページあたりの表示件数

	/// <summary>
	/// Each list is filled only when it is empty (see SetEventMaster, SetWeekMaster and
	/// SetSubstoryMasterAPIResult). selectStage indexes whichever list GetEventList returns for the
	/// current mode.
	/// </summary>
	private List<EventInfo> m_termEvents = new List<EventInfo>();		//< 常設スペシャルクエスト
	private List<EventInfo> m_weekEvents = new List<EventInfo>();		//< 週替りスペシャルクエスト
	private List<EventInfo> m_keyLockEvents = new List<EventInfo>();	//< 鍵開放スペシャルクエスト
	private List<EventInfo> m_substoryEvents = new List<EventInfo>();	//< サブストーリー
	private List<EventInfo> m_challengeEvents = new List<EventInfo>();	//< チャレンジクエスト

	/// <summary>
	/// These are rebuilt on every init of the master or level screen, in the same order as the
	/// event and level lists. The refresh loops rely on that, since index i of a banner list
	/// matches index i of the data.
	/// </summary>
	private List<BannerData> currentMasterBannerList = new List<BannerData>();
	private List<BannerData> currentLevelBannerList = new List<BannerData>();

	// アイコンテーブル
	private Dictionary<int, GameObject> iconTable = new Dictionary<int, GameObject>();

	// 常設マスター選択画面
	private int selectStage = 0;
	/// <summary>
	/// selectStage indexes the current event list and selectLevel indexes that event's levels.
	/// setStageInfo and the popup actions read both, so they have to stay valid for the list in
	/// use.
	/// </summary>
	private int selectLevel = 0;
	/// <summary>
	/// master_check_time and level_check_time start at 0, so the first refresh pass runs as soon as
	/// ServerTime exceeds request_check_time.
	/// </summary>
	private long master_check_time = 0;
	private long level_check_time = 0;
	/// <summary>
	/// A refresh runs only when ServerTime has moved on by more than this amount since the last
	/// refresh.
	/// </summary>
	public const int request_check_time = 20000;
	/// <summary>
	/// This caps the number of timed events kept per level in getTimeEventData. It also sets the
	/// icon slot range connect_01 to connect_05 in setTimeEventIcon.
	/// </summary>
	private int TIME_EVENT_MAX = 5;

	/// <summary>
	/// This is the POPUP_ID value of the popup being shown, stored as an int.
	/// </summary>
	int PopupID = 0;
	/// <summary>
	/// callBackPopup sets this from the button's callBackParam: 0 for close/ok/no, 1 for yes or the
	/// first option, 2 and 3 for the other CARD_OVER buttons. It selects which actionButton runs.
	/// </summary>
	int ErrorSelect = 0;
	/// <summary>
	/// InitPopup assigns these four per-button actions, and UpdatePopup step 2 runs and clears the
	/// chosen one. A null action means the button only closes the popup.
	/// </summary>
	System.Action actionButton0 = null;
	System.Action actionButton1 = null;
	System.Action actionButton2 = null;
	System.Action actionButton3 = null;

    /// <summary>
    /// This records the screen sequence that was active before a popup or condition popup opened.
    /// GetBackSceneTag and getSpecialType read it while Seq is POPUP.
    /// </summary>
    private SEQ m_backSeq;
    private GlobalParamObject m_global;
	/// <summary>
	/// This is the condition popup instance opened from a locked level. Update polls it and
	/// destroys it once it stops running.
	/// </summary>
	private RailMap.ConditionPopup m_conditionPopup;	//!< 解放条件ポップアップ

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake() {
		// Preloads the timed-event icon prefabs and resets the shared state before the first
		// Update.
		GameObject Item;
		// The iconTable keys are the event ids. Ids 4 and 5 share the drop icon and ids 6 and 7
		// share the box icon; setTimeEventIcon switches the arrow_01/arrow_02 children to tell mid
		// from big.
		Item = Resources.Load("menu/menu_special/grl_ap")	as GameObject; iconTable.Add(1, Item);
		Item = Resources.Load("menu/menu_special/grl_coin")	as GameObject; iconTable.Add(2, Item);
		Item = Resources.Load("menu/menu_special/grl_exp")	as GameObject; iconTable.Add(3, Item);
		Item = Resources.Load("menu/menu_special/grl_drop")	as GameObject; iconTable.Add(4, Item); iconTable.Add(5, Item);
		Item = Resources.Load("menu/menu_special/grl_box")	as GameObject; iconTable.Add(6, Item); iconTable.Add(7, Item);
        
        // グローバルパラメータを使用
        m_global = SingletonMonoBehaviour<GlobalParamObject>.Instance;
        // The cleared flag is reset here, and setStageInfo resets it again for each stage entry.
        m_global.GameCleard = false;    // ゲームクリアフラグ初期化
		// m_scenarioTitles is static, so it would otherwise keep entries from an earlier instance.
		// The level builders only add a stage id that is not yet present.
		m_scenarioTitles.Clear();
    }

	/// <summary>
	/// 開始
	/// </summary>
	void Start() {
		// selectStage is reset here, but the SC_CHECK path may set it again through SetReturnDatas
		// when the menu returns from a quest.
		SoundManager.Instance.PlayBGM(12, 30);
		selectStage = 0;
	}

	/// <summary>
	/// 更新
	/// </summary>
	/// <remarks>
	/// 状態に合わせて関数を動かします
	/// </remarks>
	void Update() {
		// シーケンス制御
		switch( Seq ) {
		// This is the post-tap wait. When the countdown ends, the saved BackSeq is restored and
		// WaitCount is reset.
		case SEQ.WAITE:				// 待機
			if( (--WaitCount) < 0 ) {
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		// While a popup is open, every frame goes through UpdatePopup, which steps through setup,
		// waiting and running the action.
		case SEQ.POPUP:						// 失敗時の処理
			UpdatePopup();
			break;
		// This is the entry state, both on a fresh start (Seq defaults here) and after
		// QuestLevelForceMove.
		case SEQ.SC_CHECK:					// Seq:SERVERCLIENT_CHECK : サーバー通信
			UpdateServerClientCheck();
			break;
		case SEQ.TOP:						// Seq:TOP
			UpdateSpecialTop();
			break;
		// Term, week, key-locked and challenge masters share one handler and one menu. Substory
		// has its own handler and menu below.
		case SEQ.TERM_MASTER_SELECT:
		case SEQ.WEEK_MASTER_SELECT:
		case SEQ.KEY_LOCK_MASTER_SELECT:
		case SEQ.CHALLENGE_MASTER_SELECT:
			UpdateSpecialSelect();
			break;
		case SEQ.TERM_LEVEL_SELECT:							// Seq:MASTER_SELECT
		case SEQ.WEEK_LEVEL_SELECT:							// Seq:LEVEL_SELECT
		case SEQ.KEY_LOCK_LEVEL_SELECT:						// Seq:LEVEL_SELECT
		case SEQ.CHALLENGE_LEVEL_SELECT:					// Seq:LEVEL_SELECT
			UpdateLevelSelect();
			break;
		case SEQ.TERM_RECOLLECTION:							// Seq:TERM_RECOLLECTION
		case SEQ.SUBSTORY_RECOLLECTION:						// Seq:SUBSTORY_RECOLLECTION
		case SEQ.CHALLENGE_RECOLLECTION:					// Seq:CHALLENGE_RECOLLECTION
			UpdateRecollection();
			break;
		case SEQ.SUBSTORY_MASTER_SELECT:
			UpdateSubstoryMasterSelect();
			break;
		case SEQ.SUBSTORY_LEVEL_SELECT:
			UpdateSubstoryLevelSelect();
			break;
		// All server-request states share UpdateScReq, which branches on Seq to decide which
		// request to send and which result to read.
		case SEQ.SC_REQ_AP_HEAL:							// Seq:SERVERCLIENT_AP_HEAL -> メニュー切替：ショップ画面(eff_ap)へ
		case SEQ.SC_REQ_AP_HEAL_ITEM:						// Seq:SERVERCLIENT_AP_HEAL_ITEM -> メニュー切替：ショップ画面(eff_ap)へ
		case SEQ.SC_REQ_KEY_ITEM:							// Seq:SERVERCLIENT_KEY_ITEM -> メニュー切替：ショップ画面(eff_ap)へ
		case SEQ.SC_REQ_DFRAME:								// Seq:SERVERCLIENT_DFRAME -> ダイバー枠購入へ
		case SEQ.SC_REQ_TERM_MASTER_UPDATE:					// 常設イベントマスターリスト更新
		case SEQ.SC_REQ_TERM_LEVEL_UPDATE:						// レベルリスト更新
		case SEQ.SC_REQ_WEEK_MASTER_UPDATE:					// 週間イベントマスターリスト更新
		case SEQ.SC_REQ_WEEK_LEVEL_UPDATE:						// 週間イベントレベルリスト更新
		case SEQ.SC_REQ_KEY_LOCK_MASTER_UPDATE:				// 鍵開放イベントマスターリスト更新
		case SEQ.SC_REQ_KEY_LOCK_LEVEL_UPDATE:				// 鍵開放イベントレベルリスト更新
		case SEQ.SC_REQ_SUBSTORY_MASTER_UPDATE:				// Seq:SERVERCLIENT_SUBSTORY_MASTER_UPDATE
		case SEQ.SC_REQ_SUBSTORY_LEVEL_UPDATE:				// Seq:SERVERCLIENT_SUBSTORY_LEVEL_UPDATE
		case SEQ.SC_REQ_CHALLENGE_MASTER_UPDATE:			// チャレンジイベントマスターリスト更新
		case SEQ.SC_REQ_CHALLENGE_LEVEL_UPDATE:				// チャレンジイベントレベルリスト更新
			UpdateScReq();
			break;
		case SEQ.SUBSTORY_CONDITION_POPUP:
			// The popup is polled each frame. Once it stops running it is destroyed, and the level
			// screen is re-entered at SubSeq 1 without rebuilding the list.
			if( !m_conditionPopup.IsRunning() )
			{
				m_conditionPopup.Destroy();
				m_conditionPopup = null;
				ChangeScreen(SceneTag.SUBSTORY_BACK_TO_LEVEL);
			}
			break;
		case SEQ.SPECIAL_CONDITION_POPUP:
			// The non-substory version returns to the level screen recorded in m_backSeq, which
			// was set when the popup opened.
			if( !m_conditionPopup.IsRunning() )
			{
				m_conditionPopup.Destroy();
				m_conditionPopup = null;
				ChangeScreen(GetBackSceneTag());
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// ポップアップ呼び出し開始
	/// </summary>
	/// <param name="popup_id">ポップアップのID</param>
	void callPopup(int popup_id) {
		// Only the state is set here; InitPopup builds the popup on the next UpdatePopup frame.
		// ErrorSelect is reset so a stale choice cannot carry over.
		PopupID = popup_id;
		Seq = SEQ.POPUP;
		SubSeq = 0;
		ErrorSelect = 0;
	}

	/// <summary>
	/// ポップアップ表示初期化
	/// </summary>
	void InitPopup() {
		// Works in three passes over PopupID: open the prefab type and find its clone, then fill
		// the texts and button actions, then wire the buttons to callBackPopup with their index.
		// It ends by advancing SubSeq to the waiting step.
		GameObject popup = null;
		// The number passed to OpenPopup picks the layout: 4 for one button, 6 for three, 5 for
		// two and 10 for a small single button. The clone is then found by name next to this
		// object.
		switch( PopupID ) {
		case (int)POPUP_ID.NETWORK_ERROR:
		case (int)POPUP_ID.COST_APMAX_OVER:
		case (int)POPUP_ID.UPDATE_STAGE_INFO:
			Menu.MenuSubRoot.OpenPopup(4, null);
			popup = transform.Find("../common_popup_1btn(Clone)").gameObject;
			break;
		case (int)POPUP_ID.CARD_OVER:
			Menu.MenuSubRoot.OpenPopup(6, null);
			popup = transform.Find("../common_popup_3btn(Clone)").gameObject;
			break;
		case (int)POPUP_ID.AP_EMPTY:
		case (int)POPUP_ID.CARD_FRAME_BUY:
		case (int)POPUP_ID.CONFIRM_BUY_KEY:
		case (int)POPUP_ID.CONFIRM_USE_KEY:
			Menu.MenuSubRoot.OpenPopup(5, null);
			popup = transform.Find("../common_popup_2btn(Clone)").gameObject;
			break;
		case (int)POPUP_ID.CARD_FRAME_BUY_OK:
		case (int)POPUP_ID.CARD_FRAME_BUY_OVER:
		case (int)POPUP_ID.AP_HEAL_OK:
		case (int)POPUP_ID.KEY_NOT_HAVE:
		case (int)POPUP_ID.KEY_BUY_OK:
			Menu.MenuSubRoot.OpenPopup(10, null);
			popup = transform.Find("../common_popup_1btn_small(Clone)").gameObject;
			break;
		}

		// Actions are cleared so that nothing from the previous popup can fire for a button this
		// popup does not define.
		actionButton0 = null;
		actionButton1 = null;
		actionButton2 = null;
		actionButton3 = null;
		switch( PopupID ) {
		case (int)POPUP_ID.NETWORK_ERROR:
			MenuUtil.LabelText(popup, "pos/title_txt", MessageData.Instance.Get("menu", "pr_error_net_title"));
			string txt = string.Format(MessageData.Instance.Get("menu", "pr_error_net_txt"));
			MenuUtil.LabelText(popup, "pos/txt", txt);

			// Closing a network error returns to the level screen saved in m_backSeq, through the
			// back-to-level tag.
			actionButton0 = ()=> { ChangeScreen(GetBackSceneTag()); };
			break;
		case (int)POPUP_ID.CARD_OVER:
			MenuUtil.LabelText(popup, "pos/title_txt", MessageData.Instance.Get("menu", "ss_error_diver_count_over_title"));
			string over = string.Format(MessageData.Instance.Get("menu", "ss_error_diver_count_over_txt"), SaveData.GetCardOverNum());
			MenuUtil.LabelText(popup, "pos/txt", over);

			actionButton0 = ()=> { ChangeScreen(GetBackSceneTag()); };
			// Button 1 goes to the frame-buy confirm, or to the over-limit notice once the frame
			// count has reached DIVER_FRAME_BUY_NUM. Buttons 2 and 3 go to the power-up and diver
			// screens.
			actionButton1 = ()=> {
				if( SaveData.IsCardFrameMax(SaveData.DIVER_FRAME_BUY_NUM)) {
					callPopup((int)POPUP_ID.CARD_FRAME_BUY_OVER);
				} else {
					callPopup((int)POPUP_ID.CARD_FRAME_BUY);
				}
			};
			actionButton2 = ()=> { ChangeScreen(SceneTag.GO_TO_POWER_UP); };
			actionButton3 = ()=> { ChangeScreen(SceneTag.GO_TO_DIVER_VIEW); };
			break;
		case (int)POPUP_ID.AP_EMPTY:
			MenuUtil.LabelText(popup, "pos/title_txt", MessageData.Instance.Get("menu", "ss_error_short_ap_title"));
			// The message is chosen when the popup opens: item 1001 first when any are held, then
			// the crystal count from GetDCNum, otherwise a shop prompt.
			SaveData.ItemInfo item = SaveData.FindItem(1001);
			if( item != null && item.ItemNum > 0 ) {
				MenuUtil.LabelText(popup, "pos/txt", MessageData.Instance.Get("menu", "ss_use_ap_heal_txt"));
				MenuUtil.LabelText(popup, "pos/btn_yes/ok_txt", MessageData.Instance.Get("menu", "ss_use_ap_heal_btn"));
			} else if( SaveData.GetDCNum() > 0 ) {
				MenuUtil.LabelText(popup, "pos/txt", MessageData.Instance.Get("menu", "ss_use_drop_txt"));
				MenuUtil.LabelText(popup, "pos/btn_yes/ok_txt", MessageData.Instance.Get("menu", "ss_use_drop_btn"));
			} else {
				MenuUtil.LabelText(popup, "pos/txt", MessageData.Instance.Get("menu", "ss_buy_drop_txt"));
				MenuUtil.LabelText(popup, "pos/btn_yes/ok_txt", MessageData.Instance.Get("menu", "ss_go_to_shop_btn"));
			}

			actionButton0 = ()=> { ChangeScreen(GetBackSceneTag()); };
			// The same check is repeated when the button is pressed, because the holdings may have
			// changed while the popup was open. The item leads to SC_REQ_AP_HEAL_ITEM, crystals to
			// SC_REQ_AP_HEAL, and neither to the shop in crystal mode.
			actionButton1 = ()=> {
				SaveData.ItemInfo _item = SaveData.FindItem(1001);
				if( _item != null && _item.ItemNum > 0 ) {
					ChangeScreen(SceneTag.REQUEST_AP_HEAL_TIME);
				} else if( SaveData.GetDCNum() > 0 ) {
					ChangeScreen(SceneTag.REQUEST_AP_HEAL);
				} else {
					ChangeScreen(SceneTag.GO_TO_SHOP);
					Menu.Instance.bShopDCMode = true;
				}
				actionButton1 = null;
			};
			break;
		case (int)POPUP_ID.COST_APMAX_OVER:
			MenuUtil.LabelText(popup, "pos/title_txt", MessageData.Instance.Get("menu", "ss_error_short_ap_title"));
			string msg4 = string.Format(MessageData.Instance.Get("menu", "ss_cost_apmax_over"));
			MenuUtil.LabelText(popup, "pos/txt", msg4);

			actionButton0 = ()=> { ChangeScreen(GetBackSceneTag()); };
			break;
		case (int)POPUP_ID.CARD_FRAME_BUY:
			MenuUtil.LabelText(popup, "pos/title_txt", MessageData.Instance.Get("menu", "ss_diver_frame_buy_title"));
			if( SaveData.GetDCNum() > 0 ) {
				MenuUtil.LabelText(popup, "pos/txt", MessageData.Instance.Get("menu", "ss_diver_frame_use_drop_txt"));
				MenuUtil.LabelText(popup, "pos/btn_yes/ok_txt", MessageData.Instance.Get("menu", "ss_use_drop_btn"));
			} else {
				MenuUtil.LabelText(popup, "pos/txt", MessageData.Instance.Get("menu", "ss_diver_frame_buy_drop_txt"));
				MenuUtil.LabelText(popup, "pos/btn_yes/ok_txt", MessageData.Instance.Get("menu", "ss_go_to_shop_btn"));
			}
			actionButton0 = ()=> { ChangeScreen(GetBackSceneTag()); };
			actionButton1 = ()=> {
				if( SaveData.GetDCNum() > 0 ) {
					ChangeScreen(SceneTag.REQUEST_DIVER_FRAME);
				} else {
					ChangeScreen(SceneTag.GO_TO_SHOP);
					Menu.Instance.bShopDCMode = true;
				}
			};
			break;
		case (int)POPUP_ID.CARD_FRAME_BUY_OK:
			MenuUtil.LabelText(popup, "pos/title_txt", MessageData.Instance.Get("menu", "sr_extend_diver_title"));
			string msg5 = string.Format(MessageData.Instance.Get("menu", "sr_extend_diver_txt"), SaveData.Data.CardMax);
			MenuUtil.LabelText(popup, "pos/txt", msg5);
			// After a frame purchase the stage entry checks run again in the same order as
			// callBackToBriefing, except for the custom-skill check. Only when all of them pass
			// does it go on to the briefing.
			actionButton0 = ()=> {
				EventStageLevelData level = GetEventList()[selectStage].levels[selectLevel];
				// The limit is apMax when AP is exactly full and otherwise current AP plus apMax.
				// For example, ap 30 and apMax 100 give 130, so a 120-AP level passes this test
				// but then fails use_ap > ap and shows AP_EMPTY.
				int player_ap = ( SaveData.Data.ap == SaveData.Data.apMax) ? SaveData.Data.apMax : SaveData.Data.ap + SaveData.Data.apMax;
				if( level.use_ap > player_ap) {
					callPopup((int)POPUP_ID.COST_APMAX_OVER);
				}else if( SaveData.IsCardMax(true) ) {
					callPopup((int)POPUP_ID.CARD_OVER);
				} else if( level.use_ap > SaveData.Data.ap ) {
					if (SaveData.Data.ap > SaveData.Data.apMax) {
						callPopup((int)POPUP_ID.COST_APMAX_OVER);
					}
					else { 
						callPopup((int)POPUP_ID.AP_EMPTY);
					}
				} else {
					setStageInfo(GetEventList()[selectStage]);
					ChangeScreen(SceneTag.GO_TO_BRIEFING);
				}
			};
			break;
		case (int)POPUP_ID.CARD_FRAME_BUY_OVER:
			MenuUtil.LabelText(popup, "pos/title_txt", MessageData.Instance.Get("menu", "sr_error_diver_count_over_title"));
			MenuUtil.LabelText(popup, "pos/txt", MessageData.Instance.Get("menu", "sr_error_diver_count_over_txt"));
			actionButton0 = ()=> { ChangeScreen(GetBackSceneTag()); };
			break;
		case (int)POPUP_ID.AP_HEAL_OK:
			MenuUtil.LabelText(popup, "pos/title_txt", MessageData.Instance.Get("menu", "sr_recovery_ap_title"));
			MenuUtil.LabelText(popup, "pos/txt", MessageData.Instance.Get("menu", "sr_recovery_ap_txt"));
			// After an AP recovery the same entry checks run again, including the custom-skill
			// limit, before it proceeds to the briefing.
			actionButton0 = ()=> {
				EventStageLevelData level = GetEventList()[selectStage].levels[selectLevel];
				int player_ap = ( SaveData.Data.ap == SaveData.Data.apMax) ? SaveData.Data.apMax : SaveData.Data.ap + SaveData.Data.apMax;
				if (level.use_ap > player_ap) {
					callPopup((int)POPUP_ID.COST_APMAX_OVER);
				}else if( SaveData.IsCardMax(true) ) {
					callPopup((int)POPUP_ID.CARD_OVER);
				}
				else{
					// When the custom-skill item limit is reached, a separate factory popup is
					// shown and this flow stops, so the sequence stays in POPUP.
					if (SaveData.IsCustomSkillItemMax()) {
						//カスタムスキルアイテム所持数がMAXで更新対象カスタムスキルアイテムがなければ更新不可
                        PopupFactory.PopupCustomSkillMax(null);
						return;
					}
					if( level.use_ap > SaveData.Data.ap) {
						if (SaveData.Data.ap > SaveData.Data.apMax) {
							callPopup((int)POPUP_ID.COST_APMAX_OVER);
						}
						else { 
							callPopup((int)POPUP_ID.AP_EMPTY);
						}
					} else {
						setStageInfo(GetEventList()[selectStage]);
						ChangeScreen(SceneTag.GO_TO_BRIEFING);
					}
				}
			};
			break;
		case (int)POPUP_ID.UPDATE_STAGE_INFO:
			MenuUtil.LabelText(popup, "pos/title_txt", MessageData.Instance.Get("menu", "ss_update_stage_info_title"));
			string msg3 = string.Format(MessageData.Instance.Get("menu", "ss_update_stage_info_txt"));
			MenuUtil.LabelText(popup, "pos/txt", msg3);

			// Stage info has changed, so the only way out is back to the home menu instead of the
			// level screen.
			actionButton0 = ()=> { ChangeScreen(SceneTag.BACK_TO_HOME); };
			break;
		case (int)POPUP_ID.KEY_NOT_HAVE:	//鍵が必要
		{
			// No action is assigned here, so OK only closes the popup and the sequence stays in
			// POPUP.
			EventMasterData master = GetEventList()[selectStage].master;
			MenuUtil.LabelText(popup, "pos/title_txt", MessageData.Instance.Get("menu", "key_not_have_title"));
			string msg2 = string.Format(MessageData.Instance.Get("menu", "key_not_have"));
			MenuUtil.LabelText(popup, "pos/txt", msg2);
			break;
		}
		case (int)POPUP_ID.CONFIRM_USE_KEY:
		{
			// Yes clears the local lock flag and reloads the term level list;
			// SC_REQ_TERM_LEVEL_UPDATE always reads m_termEvents[selectStage]. No returns to the
			// saved level screen.
			EventMasterData master = GetEventList()[selectStage].master;
			// 「歴戦のクエスト」
			string title = string.Format(MessageData.Instance.Get("menu", "lock_quest_title"));
			// 「XXX枚の鍵を使用して、クエストに挑戦しますか？」
			string msg = string.Format(MessageData.Instance.Get("menu", "confirm_use_key"), master.key_item_amount);
			MenuUtil.LabelText(popup, "pos/title_txt", title);
			MenuUtil.LabelText(popup, "pos/txt", msg);
			actionButton0 = ()=> { ChangeScreen(GetBackSceneTag()); };			// いいえ
			actionButton1 = ()=> {												// はい
				master.is_lock = false;
				ChangeScreen(SceneTag.REQUEST_TERM_LEVEL_UPDATE);
				Menu.MenuSubRoot.ClosePopup();
			};
			break;
		}
		case (int)POPUP_ID.CONFIRM_BUY_KEY:
		{
			string title = "";
			string msg = "";
			EventMasterData master = GetEventList()[selectStage].master;
			// If the player has fewer crystals than the key price, Yes goes to the shop. Otherwise
			// Yes starts the key purchase request.
			if( SaveData.GetDCNum() < master.unlock_key_shop_item_price ) {	//必要なクリスタルの個数が足りない
				title = MessageData.Instance.Get("menu", "sr_error_short_drop_title");		// 「クリスタルが足りません」
				// This is the shortfall shown to the player. For example, a price of 50 with 30
				// crystals shows 20.
				int diff = (master.unlock_key_shop_item_price - SaveData.GetDCNum());
				msg = string.Format(MessageData.Instance.Get("menu", "key_and_crystal_not_have"), diff);		// 「クリスタルが足りないため鍵を入手できません」
				actionButton1 = ()=> {
					ChangeScreen(SceneTag.GO_TO_SHOP);
					// API通信の結果で必要数が変わる可能性があるので必要数は更新しない。
				};
			}else{
				title = MessageData.Instance.Get("menu", "key_not_have_title");							// 「鍵が足りません」
				msg = string.Format(MessageData.Instance.Get("menu", "confirm_buy_key"), master.unlock_key_shop_item_price); // 「クリスタルを○個使用して鍵を購入しますか？」
				actionButton1 = ()=> { ChangeScreen(SceneTag.REQUEST_KEY_ITEM); };
			}
			actionButton0 = ()=> { ChangeScreen(GetBackSceneTag()); };
			MenuUtil.LabelText(popup, "pos/title_txt", title);
			MenuUtil.LabelText(popup, "pos/txt", msg);
			break;
		}
		case (int)POPUP_ID.KEY_BUY_OK:
		{
			// 「xxx」
			string title = string.Format(MessageData.Instance.Get("menu", "lock_quest_title"));
			// 「XXを購入しました。」
			string msg = string.Format(MessageData.Instance.Get("menu", "key_buy_ok"));
			MenuUtil.LabelText(popup, "pos/title_txt", title);
			MenuUtil.LabelText(popup, "pos/txt", msg);
			EventMasterData master = GetEventList()[selectStage].master;
			// 鍵解放フラグを立てて開く。-> 購入してクエスト取得のAPIが呼ばれたら該当のイベントマスターの「鍵解放フラグ」は立った状態で取得される
			actionButton0 = ()=> {
				// After a purchase the lock is cleared locally and the term level list is
				// requested, so the stage list opens at once.
				master.is_lock = false;
				ChangeScreen(SceneTag.REQUEST_TERM_LEVEL_UPDATE);
				Menu.MenuSubRoot.ClosePopup(); };
			break;
		}
		default:
			break;
		}
		
		// callBackParam decides which actionButton runs. Only the single-button and "no" buttons
		// get enableBack, so they are the ones wired as the back action.
		switch( PopupID ) {
		case (int)POPUP_ID.NETWORK_ERROR:
			// The button is looked up on the popup found in the first switch, which needs that
			// popup to exist.
			ButtonObject button_ok = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if (button_ok != null) {
				button_ok.callBackParam = 0;
				button_ok.callBack = callBackPopup;
				button_ok.enableBack();
			}
			break;
		case (int)POPUP_ID.CARD_OVER:
			ButtonObject button_close = popup.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
			if (button_close != null) {
				button_close.callBackParam = 0;
				button_close.callBack = callBackPopup;
				button_close.enableBack();
			}
			// Each of the three option buttons gets a caption from the message table and an index
			// from 1 to 3 that matches actionButton1 to actionButton3.
			ButtonObject button_ext = popup.transform.Find("pos/btn_01").GetComponent<ButtonObject>();
			if( button_ext != null ) {
				button_ext.callBackParam = 1;
				button_ext.callBack = callBackPopup;
				MenuUtil.LabelText(popup, "pos/btn_01/txt", MessageData.Instance.Get("menu", "ss_pop_extend_btn"));
			}
			ButtonObject button_inten = popup.transform.Find("pos/btn_02").GetComponent<ButtonObject>();
			if( button_inten != null ) {
				button_inten.callBackParam = 2;
				button_inten.callBack = callBackPopup;
				MenuUtil.LabelText(popup, "pos/btn_02/txt", MessageData.Instance.Get("menu", "ss_pop_intension_btn"));
			}
			ButtonObject button_sell = popup.transform.Find("pos/btn_03").GetComponent<ButtonObject>();
			if( button_sell != null ) {
				button_sell.callBackParam = 3;
				button_sell.callBack = callBackPopup;
				MenuUtil.LabelText(popup, "pos/btn_03/txt", MessageData.Instance.Get("menu", "ss_pop_sell_btn"));
			}
			break;
		case (int)POPUP_ID.AP_EMPTY:
		case (int)POPUP_ID.CARD_FRAME_BUY:
		case (int)POPUP_ID.CONFIRM_BUY_KEY:
		case (int)POPUP_ID.CONFIRM_USE_KEY:
			// On the two-button layout, "no" maps to actionButton0 and "yes" to actionButton1.
			ButtonObject button_no = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
			if (button_no != null) {
				button_no.callBackParam = 0;
				button_no.callBack = callBackPopup;
				button_no.enableBack();
			}
			ButtonObject button_yes = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
			if (button_yes != null) {
				button_yes.callBackParam = 1;
				button_yes.callBack = callBackPopup;
			}
			break;
		case (int)POPUP_ID.COST_APMAX_OVER:
			ButtonObject button_ok2 = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if (button_ok2 != null) {
				button_ok2.callBackParam = 0;
				button_ok2.callBack = callBackPopup;
				button_ok2.enableBack();
			}
			break;
		case (int)POPUP_ID.CARD_FRAME_BUY_OK:
		case (int)POPUP_ID.CARD_FRAME_BUY_OVER:
		case (int)POPUP_ID.AP_HEAL_OK:
		case (int)POPUP_ID.UPDATE_STAGE_INFO:
		case (int)POPUP_ID.KEY_NOT_HAVE:
		case (int)POPUP_ID.KEY_BUY_OK:
			ButtonObject button_ok3 = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if (button_ok3 != null) {
				button_ok3.callBackParam = 0;
				button_ok3.callBack = callBackPopup;
				button_ok3.enableBack();
			}
			break;
		}

		// Moving to step 1 makes UpdatePopup wait; only callBackPopup moves it on to step 2.
		SubSeq++;
	}

	/// <summary>
	/// ポップアップ更新
	/// </summary>
	void UpdatePopup() {
		// Step 0 locks menu input and builds the popup. Step 1 waits for a tap. Step 2 unlocks
		// input and runs the chosen action once.
		switch( SubSeq ) {
		case 0:
			Menu.Instance.IsLock = true;	// ボタン操作不可
			InitPopup();
			break;
		// callBackPopup also runs SetWait, so after a tap Seq is WAITE for about 20 frames before
		// POPUP resumes here at step 2.
		case 1:
			// ↓ポップアップのボタンが選択されるまで待つ
			break;
		// If the action does not change Seq, the sequence stays at this step with the action
		// already cleared, so each later frame only unlocks input again.
		case 2:
			Menu.Instance.IsLock = false;	// ボタン操作可
			switch( ErrorSelect ) {			// 選択ボタンごとの処理追加
			// Each action is cleared after it runs so it cannot fire twice while the sequence
			// stays at this step.
			case 0:	if (actionButton0 != null) { actionButton0(); actionButton0 = null; } break;
			case 1:	if (actionButton1 != null) { actionButton1(); actionButton1 = null; } break;
			case 2:	if (actionButton2 != null) { actionButton2(); actionButton2 = null; } break;
			case 3:	if (actionButton3 != null) { actionButton3(); actionButton3 = null; } break;
			}
			break;
		}
	}

	/// <summary>
	/// サーバー通信初期化
	/// </summary>
	void InitServerClientCheck() {
		// The entrance data is always requested, because StageType.Normal reads its result.
		// Term-type returns also send the term stage type, which covers key-locked and challenge
		// masters.
		ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_TOP_ENTRANCE);	// 特別クエストマスター取得
		// SpecialStageType was set by setStageInfo before the quest, so this rebuilds the list the
		// player came from.
		switch( (StageType)m_global.SpecialStageType ) {
		case StageType.Term:
			ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_TERM_MASTER_GET, (int)m_global.TermStageType);		// 常設イベントマスター取得
			break;
		case StageType.Week:
			ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_WEEK_MASTER_GET);		// 週替りイベントマスター取得
			break;
		case StageType.Substory:
			ServerClient.Instance.Request(ServerClient.SEQ.SUBSTORY_MASTER_GET);			// サブストーリーマスター取得
			break;
		default:
			break;
		}
		SubSeq++;
	}

	/// <summary>
	/// 外部から自分のマスターIDと一致したものを取得して描画する。
	/// </summary>
	bool SetReturnDatas(List<EventInfo> list) {
		// Tries an exact match on master id and schedule master id first, then falls back to the
		// master id alone. It returns false when neither matches, with selectStage left at 0.
		selectStage = 0;
		// Select with an index projection keeps the position, which becomes selectStage.
		var master = list.Select( (_value, _index) => new { _value, _index }).FirstOrDefault( _info => (_info._value.master.id == m_global.EventMasterID) && (_info._value.master.schedule_master_id == m_global.ScheduleMasterID));
		if( master == null ) {
			// イベントID指定があった、取得済リストにないときはとりあえずイベントIDだけで一致を探してリスト表示を行う。
			master = list.Select( (_value, _index) => new { _value, _index }).FirstOrDefault( _info => (_info._value.master.id == m_global.EventMasterID));
		}
		// A match sets the stage index. With no match there is nothing to select, and the caller
		// decides where to go.
		if( master != null ) {
			selectStage = master._index;
		} else {
			return false;
		}
		selectLevel = 0;
		// A missing stage id leaves selectLevel at 0, so the first level in the list is
		// preselected.
		var level = list[ selectStage].levels.Select( (_value, _index) => new { _value, _index }).FirstOrDefault( _info => ( _info._value.stage_id == m_global.EventStageID));
		if( level != null ) {
			selectLevel = level._index;
		}
		return true;
		
	}

	/// <summary>
	/// サーバー通信の更新
	/// </summary>
	void UpdateServerClientCheck() {
		// Step 0 sends the requests. Step 1 waits for the server and builds the matching master
		// list once its RESULT is 1. Step 2 either opens the top screen or jumps straight to the
		// remembered event's level list.
		switch( SubSeq ) {
		case 0:
			InitServerClientCheck();
			break;
		case 1:
			// Nothing moves on while the server is busy, and a RESULT other than 1 keeps the
			// sequence at this step, polled every frame.
			if( ServerClient.Instance.IsBusy() == false ) {
				// 変更対象のアセットバンドルがあるかどうかをチェックし。あった場合は一旦TOPへ
				if( ServerClient.Instance.CheckUpdatePatchFiles("stage") ){
					// When stage assets need updating, the type is forced to Normal and this step
					// is polled again, so the flow falls back to the top screen once the entrance
					// result is 1.
					m_global.SpecialStageType = (int)StageType.Normal;
					break;
				}
				// Key-locked and challenge masters come from the same term master API;
				// TermStageType chooses which cached list receives the data.
				switch( (StageType)m_global.SpecialStageType ) {
				case StageType.Normal:
					if( SCAPI_EventStageEntrance.Data.RESULT == 1 ) {
						SubSeq++;
					}
					break;
				case StageType.Term:
					if( SCAPI_TermEventStageMaster.Data.RESULT == 1 ) {
						switch(m_global.TermStageType) {
						case TermStageType.KeyLocked:
							SetEventMaster(m_keyLockEvents);
							break;
						case TermStageType.Challenge:
							SetEventMaster(m_challengeEvents);
							break;
						default:
							SetEventMaster(m_termEvents);
							break;
						}
						SubSeq++;
					}
					break;
				case StageType.Week:
					if( SCAPI_WeekEventStageMaster.Data.RESULT == 1) {
						SetWeekMaster();
						SubSeq++;
					}
					break;
				case StageType.Substory:
					if( SCAPI_SubstoryStageMasterList.Data.RESULT == 1) {
						SetSubstoryMasterAPIResult();	// サブストーリーのリストを更新
						SubSeq++;
					}
					break;
				default:
					break;
				}
			}
			break;
		case 2:
			// Normal (including the asset-update fallback) opens the top screen. Any other type
			// reselects the remembered event and reloads its level list.
			if( m_global.SpecialStageType == (int)StageType.Normal ) {
				ChangeScreen(SceneTag.SPECIAL_TOP);
			}else{
				switch( (StageType)m_global.SpecialStageType ) {
				case StageType.Week:
					SetReturnDatas(m_weekEvents);
					ChangeScreen(SceneTag.REQUEST_WEEK_LEVEL_UPDATE);
					break;
				case StageType.Substory:
					SetReturnDatas(m_substoryEvents);
					ChangeScreen(SceneTag.REQUEST_SUBSTORY_LEVEL_UPDATE);
					break;
				default:
					switch(m_global.TermStageType) {
					case TermStageType.KeyLocked:
						SetReturnDatas(m_keyLockEvents);
						ChangeScreen(SceneTag.REQUEST_KEY_LOCK_LEVEL_UPDATE);
						break;
					case TermStageType.Challenge:
						SetReturnDatas(m_challengeEvents);
						ChangeScreen(SceneTag.REQUEST_CHALLENGE_LEVEL_UPDATE);
						break;
					default:
						// Only the plain term case checks the return value. When the event is gone
						// it falls back to the top screen; the other cases go on to their level
						// request regardless.
						if(SetReturnDatas(m_termEvents)){
							ChangeScreen(SceneTag.REQUEST_TERM_LEVEL_UPDATE);
						} else {
							ChangeScreen(SceneTag.SPECIAL_TOP);
						}
						break;
					}
					break;
				}
				// The remembered return target is cleared after one use, so later visits to this
				// state open normally.
				m_global.ClearStageInfo();		// 最初の1回目は更新しているのでクリヤする
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// 常設スペシャルクエストにマスター情報を登録する
	/// </summary>
	void SetEventMaster(List<EventInfo> list) {
		// The list is filled only once. Later calls with entries already present leave it
		// unchanged, whatever the API data now holds.
		if (0 < list.Count) {
			return;
		}

		// サーバーサイドのソートがかかってないと思われるものにローカルで順序を付ける
		if (SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_ENABLED_DATA.Count > 1) {
			// Each group is sorted by descending order_no before it is appended. Within the list,
			// running ranking events therefore come first, then events without ranking, then
			// closed ones waiting for results.
			SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_ENABLED_DATA.Sort(compareOrderEach);
		}
		// ランキング取得、エントリー可、終了前
		foreach (SCAPI_TermEventStageMaster._TERM_EVENT_STAGE_MASTER_DATA d in SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_ENABLED_DATA) {
			EventInfo t = makeEventMaster( d );
			// Entry-open ranking events count down to the entry end instead of the schedule end.
			t.master.play_state = PLAY_STATE.TYPE_PLAYING;
			t.master.event_close_at = d.schedule_entry_end_at;
			list.Add( t );
		}

		if (SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_NO_RANKING_DATA.Count > 1) {
			SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_NO_RANKING_DATA.Sort(compareOrderEach);
		}
		// ランキングなし
		foreach (SCAPI_TermEventStageMaster._TERM_EVENT_STAGE_MASTER_DATA d in SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_NO_RANKING_DATA) {
			// Events without ranking keep TYPE_NONE and the schedule end time that makeEventMaster
			// set.
			EventInfo t = makeEventMaster( d );
			list.Add( t );
		}

		if (SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_CLOSED_DATA.Count > 1) {
			SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_CLOSED_DATA.Sort(compareOrderEach);
		}
		// 結果発表
		foreach (SCAPI_TermEventStageMaster._TERM_EVENT_STAGE_MASTER_DATA d in SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_CLOSED_DATA) {
			EventInfo t = makeEventMaster( d );
			// Closed-entry events keep the schedule end as event_close_at and store the entry end
			// separately, which setStageInfo uses as the ranking end.
			t.master.play_state = PLAY_STATE.TYPE_RESULT;
			t.master.event_entry_end = d.schedule_entry_end_at;
			list.Add( t );
		}
	}

	EventInfo makeEventMaster( SCAPI_TermEventStageMaster._TERM_EVENT_STAGE_MASTER_DATA d) {
		// The server time is taken once and used both for the 90-day countdown rule and as
		// RequestedTime, the base for expiring timed events.
		DateTime dt = ServerClient.Instance.GetTimeLocalTime(ServerClient.Instance.ServerTime);
		EventInfo t = new EventInfo();
		t.master.id						= d.id;
		t.master.schedule_master_id		= d.schedule_master_id;
		t.master.enable_weekday			= 0;
		// Both title and chapter_title take the server chapter title, and the stage name becomes
		// the subtitle.
		t.master.title					= d.chapter_title;
		t.master.sub_title				= d.stage_name;
		t.master.chapter_title			= d.chapter_title;
		t.master.event_start_at			= d.schedule_start_date_time;
		t.master.event_close_at			= d.schedule_end_date_time;
		t.master.enable_flag			= d.enable_flag;
		
		// ts.Days is the whole number of days until the schedule end. For example, 120 days left
		// gives flag 0 and hides the countdown, while 30 days gives 1.
		TimeSpan ts = ServerClient.Instance.GetTimeLocalTime(d.schedule_end_date_time) - dt;
		t.master.event_close_time_view_flag = (ts.Days < 90) ? 1 : 0; // ３か月以上あるなら過去を表記しない。90日は過枠
		t.master.ranking_fix_status = d.ranking_fix_status;
		t.master.story_standing_diver_ids = d.story_standing_diver_ids;
		t.master.banner_url				= d.banner_url;
		t.master.banner_info_enable		= d.banner_info_enable;
		t.master.banner_info_url		= d.banner_info_url;
		t.master.banner_info_link_url	= d.banner_info_link_url;
		t.master.order_no				= d.order_no;
		t.master.isAllStageClear		= d.isAllStageClear;
		t.master.playCountTotal			= d.playCountTotal;
		t.master.isKeyHold				= d.isKeyHold;
		t.master.unlock_key_id			= d.unlock_key_id;
		// This goes through the property setter, so is_lock becomes true when the server sends 1.
		t.master.unlock_key_flag		= d.unlock_key_flag;
		t.master.unlock_key_shop_item_flag = d.unlock_key_shop_item_flag;
		t.master.unlock_key_shop_item_id = d.unlock_key_shop_item_id;
		t.master.unlock_key_shop_item_price = d.unlock_key_shop_item_price;
		t.master.key_item_amount		= d.key_item_amount;
		
		// Every term-family master, including key-locked and challenge ones, is tagged Term.
		// setStageInfo copies this into SpecialStageType.
		t.master.master_type			= (int)StageType.Term;
		t.RequestedTime					= dt;
		// The server sends integer flags, and any positive value counts as true.
		t.master.score_ranking_flag		= ( 0 < d.score_ranking_flag) ? true : false;
		t.master.point_ranking_flag		= ( 0 < d.point_ranking_flag) ? true : false;
		t.master.point_reward_flag		= ( 0 < d.point_reward_flag) ? true : false;
		// The buff type is worked out from the API data here and shown on term master banners
		// through SetBuffIcon.
		t.master.buff_type				= getBuffType( d);
		return t;
	}

	//	・　AP丸飲みが有効な時はタイプ丸飲み
	//	　　200%なら爆飲み（現状丸飲みと同じ効果）、0%なら没収（現状APが使われない状態に他ならない）
	//	・　AP激減が有効な時はタイプ激減
	//	・　ドロップもあったら+ドロップという文言に変更
	//	　　丸飲み＋ドロップ、激減＋ドロップ
	//	　　また丸飲み＋ドロップで「200%（または0%）AP無限ドロップ」が文言になる
	int getBuffType(SCAPI_TermEventStageMaster._TERM_EVENT_STAGE_MASTER_DATA d) {
		// Maps the AP and mid-drop event settings to the buff_type code listed on EventMasterData.
		// It returns 0 when there is no mid-drop data.
		if (d.event_reward_rate_mid == null) {
			return 0;
		}
		// A drop buff counts only when the mid-drop event is on and its amount is above 0.
		bool dropEvent = d.event_reward_rate_mid.event_on && 0 < d.event_reward_rate_mid.effective_amount;
		// With the AP event on, an amount of exactly 50 gives 2 (or 5 with a drop buff), any other
		// positive amount gives 1 (or 4), and 0 gives 0 even when a drop buff is present.
		if (d.event_ap.event_on) {
			if (d.event_ap.effective_amount == 50) {
				return dropEvent ? 5 : 2;	//AP激減が有効
			} else if (0 < d.event_ap.effective_amount) {
				return dropEvent ? 4 : 1;	//AP丸飲みが有効
			} else {
				return 0;
			}
		} else {
			// With no AP event, the only possible buff is the drop one (3).
			return dropEvent ? 3 : 0;	//ドロップのみ
		}
	}

	/// <summary>
	/// 常設イベント情報を取得
	/// </summary>
	public void SetTermMaster() {
		// These public wrappers fill the matching list from the current term master API data. Like
		// SetEventMaster, they do nothing when the list already has entries.
		SetEventMaster(m_termEvents);
	}

	/// <summary>
	/// 鍵解放イベント情報を取得
	/// </summary>
	public void SetKeyLockMaster() {
		SetEventMaster(m_keyLockEvents);
	}

	/// <summary>
	/// チャレンジイベント情報を取得
	/// </summary>
	public void SetChallengeMaster() {
		SetEventMaster(m_challengeEvents);
	}

	/// <summary>
	/// 週替りスペシャルクエストにマスター情報を登録する
	/// </summary>
	public void SetWeekMaster() {
		// The week list is also built only once. Its entries have no schedule id, ranking or key
		// fields, so those stay at their defaults.
		if (0 < m_weekEvents.Count) {
			return;
		}
		// The shared timestamp becomes RequestedTime for every week entry built in this pass.
		DateTime dt = ServerClient.Instance.GetTimeLocalTime(ServerClient.Instance.ServerTime);
		foreach (SCAPI_WeekEventStageMaster._WEEK_EVENT_STAGE_MASTER_DATA d in SCAPI_WeekEventStageMaster.Data.WEEK_EVENT_STAGE_MASTER_LIST) {
			EventInfo t = new EventInfo();
			t.master.id						= d.id;
			t.master.enable_weekday			= 0;
			t.master.title					= d.chapter_title;
			t.master.sub_title				= d.stage_name;
			t.master.event_start_at			= d.event_start_at;
			t.master.event_close_at			= d.event_close_at;
			t.master.enable_flag			= d.enable_flag;
			
			TimeSpan ts = ServerClient.Instance.GetTimeLocalTime(d.event_close_at) - dt;
			t.master.event_close_time_view_flag = (ts.Days < 90) ? 1 : 0; // ３か月以上あるなら過去を表記しない。90日は過枠
			t.master.banner_url				= d.banner_url;
			t.master.banner_info_enable		= d.banner_info_enable;
			t.master.banner_info_url		= d.banner_info_url;
			t.master.banner_info_link_url	= d.banner_info_link_url;
			t.master.playCountTotal			= d.playCountTotal;

			t.master.master_type			= (int)StageType.Week;
			t.master.isAllStageClear		= d.isAllStageClear;
			t.RequestedTime					= dt;
			m_weekEvents.Add(t);
		}
    }

	/// <summary>
	/// サブストーリー情報登録
	/// </summary>
	public void SetSubstoryMaster() {
		// This is the public entry point to the substory list builder, which also fills only once.
		SetSubstoryMasterAPIResult();
    }

    private static int compareOrder(EventInfo a, EventInfo b) {
		// Sorts by descending order_no. For example, values 5, 9 and 2 end up ordered 9, 5, 2.
		return (b.master.order_no - a.master.order_no);
	}

	private static int compareOrderEach(SCAPI_TermEventStageMaster._TERM_EVENT_STAGE_MASTER_DATA a, SCAPI_TermEventStageMaster._TERM_EVENT_STAGE_MASTER_DATA b) {
		// This applies the same descending order_no rule to raw term API records before they are
		// turned into EventInfo.
		return (b.order_no - a.order_no);
	}

	private static int compareLevel(EventStageLevelData a, EventStageLevelData b) {
		// Sorts by descending grade_type, so grades 1, 3 and 2 become 3, 2, 1 and the lowest grade
		// ends up last.
		return (b.grade_type - a.grade_type);
	}

    /// <summary>
    /// 週替りスペシャルクエストにレベルリストを登録する
    /// </summary>
    int SetWeekLevelList(EventInfo data)
    {
        // Levels are appended only when the list is empty. In either case it returns the week
        // grade API RESULT, which callers treat as success only when it is 1.
        if (0 < data.levels.Count)
        {
            return SCAPI_WeekEventStageGrade.Data.RESULT;
        }
        // レベルリスト取得
        if (SCAPI_WeekEventStageGrade.Data.RESULT == 1)
        {
            foreach (SCAPI_WeekEventStageGrade._WEEK_EVENT_STAGE_GRADE_DATA d in SCAPI_WeekEventStageGrade.Data.WEEK_EVENT_STAGE_GRADE_DATA)
            {
                EventStageLevelData level = new EventStageLevelData();
                level.stage_id                  = d.stage_id;
                level.stage_master_id           = d.stage_master_id;
                level.grade_type                = d.grade_type;
                level.use_ap                    = d.use_ap;
                level.stage_attribution			= d.stage_attribution;
				level.hidden_stage_attribution_flag			= d.hidden_stage_attribution_flag;
                level.get_coin                  = d.get_coin;
                level.get_rank_exp              = d.get_rank_exp;
                level.get_diver_exp             = d.get_diver_exp;
                level.playCount                 = d.playCount;
                level.clearCount                = d.clearCount;
                level.banner                    = d.banner_url;
                level.ai                        = d.client_ai_file_name;
		        level.continue_flag				= d.continue_flag;
				level.continue_cost				= d.continue_cost;
		        level.title                     = d.chapter_title;
		        level.sub_title                 = d.stage_name;
				level.chapter_title				= d.chapter_title;
				level.chapter_title				= d.chapter_title;
		        level.use_ap_default            = d.use_ap_default;
				// The seven API event slots are keyed by their TIME_EVENT number so
				// getTimeEventData can keep the active ones by id.
				Dictionary<int,SCAPI_EventStageLevelList_Base._EVENT_DATA> tevents = new Dictionary<int, SCAPI_EventStageLevelList_Base._EVENT_DATA>();
				tevents.Add(1, d.event_ap);
				tevents.Add(2, d.event_coin);
				tevents.Add(3, d.event_exp);
				tevents.Add(4, d.event_reward_rate_mid);
				tevents.Add(5, d.event_reward_rate_big);
				tevents.Add(6, d.event_treasurebox_drop_rate_mid);
				tevents.Add(7, d.event_treasurebox_drop_rate_big);
				getTimeEventData(tevents, level);
		        data.levels.Add(level);
            }
        }
        // If RESULT is not 1 the list stays empty and that code is passed back, so UpdateScReq
        // shows the network error popup.
        return SCAPI_WeekEventStageGrade.Data.RESULT;
    }

	/// <summary>
	/// 常設スペシャルクエストにIDからレベルリストを登録する
	/// </summary>
	public int SetTermLevelList(int stageID) {
		// Returns -1 when no term event has that master id. Otherwise the lookup result is passed
		// on to the list builder.
		EventInfo t = m_termEvents.FirstOrDefault(i => i.master.id == stageID);
		if( t == null ) {
			return -1;
		}
		return SetTermLevelList(t);
	}
	/// <summary>
	/// Key-locked and challenge levels come from the same level-list API as term levels, so they
	/// reuse SetTermLevelList(EventInfo) on their own list.
	/// </summary>
	public int SetKeyLockLevelList(int stageID) {
		EventInfo t = m_keyLockEvents.FirstOrDefault(i => i.master.id == stageID);
		if( t == null ) {
			return -1;
		}
		return SetTermLevelList(t);
	}

	public int SetChallengeLevelList(int stageID) {
		EventInfo t = m_challengeEvents.FirstOrDefault(i => i.master.id == stageID);
		if( t == null ) {
			return -1;
		}
		return SetTermLevelList(t);
	}

	public int SetSubstoryLevelList(int stageID) {
		EventInfo t = m_substoryEvents.FirstOrDefault(i => i.master.id == stageID);
		if( t == null ) {
			return -1;
		}
		// This returns -1 for an unknown substory id, matching the term overloads.
		return SetSubstoryLevelAPIResult(t);
    }

	/// <summary>
	/// 常設スペシャルクエストにレベルリストを登録する
	/// </summary>
	int SetTermLevelList(EventInfo data) {
		// Already-loaded levels are kept and only the current RESULT is returned, so returning to
		// an event does not rebuild its stages.
		if( 0 < data.levels.Count ) {
			return SCAPI_EventStageLevelList_Base.Data.RESULT;
		}
		// レベルリスト取得
		if( SCAPI_EventStageLevelList_Base.Data.RESULT == 1 ) {
			// One response carries the grade rows together with the scenario flags, the
			// accumulated points and the own ranking for the master.
			SCAPI_EventStageLevelList_Base.EventStageLevelListResult res = SCAPI_EventStageLevelList_Base.Data;
			foreach (SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA d in res.TERM_EVENT_STAGE_GRADE_DATA) {
				EventStageLevelData level = new EventStageLevelData();
				level.stage_id					= d.stage_id;
				level.stage_master_id			= d.stage_master_id;
				level.grade_type				= d.grade_type;
				level.use_ap					= d.use_ap;
				level.stage_attribution			= d.stage_attribution;
				level.hidden_stage_attribution_flag			= d.hidden_stage_attribution_flag;
				level.get_coin					= d.get_coin;
				level.get_rank_exp				= d.get_rank_exp;
				level.get_diver_exp				= d.get_diver_exp;
				level.playCount					= d.playCount;
				level.clearCount				= d.clearCount;
				level.banner					= d.banner_url;
				level.ai						= d.client_ai_file_name;
				level.continue_flag				= d.continue_flag;
				level.continue_cost				= d.continue_cost;
				level.title						= d.chapter_title;
				level.sub_title					= d.stage_name;
				level.chapter_title				= d.chapter_title;
				level.chapter_title				= d.chapter_title;
				level.use_ap_default			= d.use_ap_default;
				level.scenario_title			= d.scenario_title;
				level.scenario_description		= d.scenario_desc;
				level.scenario_divers			= d.reward_diver_id_list;
				Dictionary<int,SCAPI_EventStageLevelList_Base._EVENT_DATA> tevents = new Dictionary<int, SCAPI_EventStageLevelList_Base._EVENT_DATA>();
				tevents.Add(1, d.event_ap);
				tevents.Add(2, d.event_coin);
				tevents.Add(3, d.event_exp);
				tevents.Add(4, d.event_reward_rate_mid);
				tevents.Add(5, d.event_reward_rate_big);
				tevents.Add(6, d.event_treasurebox_drop_rate_mid);
				tevents.Add(7, d.event_treasurebox_drop_rate_big);
				getTimeEventData(tevents, level);
				level.is_challenge_target		= d.is_challenge_target;
				level.challenge_max_num			= d.challenge_max_num;
				level.challenge_cleared_count	= d.challenge_cleared_count;
				level.isStageUnlock				= d.isStageUnlock;
				level.banner_type				= d.banner_template_code;
				level.bannerList1				= d.banner_template_json_1;
				// A null condition list from the server keeps the empty default, so later Count
				// checks stay valid.
				if( d.stageUnlockConditionStatus != null ) {
					level.stageUnlockConditionStatus = d.stageUnlockConditionStatus;
				}
				data.levels.Add(level);
				// A scenario title is recorded only when non-empty, and only the first title seen
				// for each stage id is kept in the static map.
				if( 0 < d.scenario_title.Length && m_scenarioTitles.ContainsKey(d.stage_id) == false ) {
					m_scenarioTitles.Add(d.stage_id, d.scenario_title);
				}
			}

			// These master-level fields are refreshed only when the levels are first built,
			// because the early return above skips them otherwise.
			data.master.opening_flag		= res.TERM_EVENT_SCENARIO_OPENING;
			data.master.scenario_view_flag	= res.TERM_EVENT_SCENARIO_VIEW;
			data.master.cur_point			= res.ACCU_POINT_REWARD_DATA.accu_point;
			data.master.next_point			= res.ACCU_POINT_REWARD_DATA.accu_point_next_reward_remain_point;
			data.master.point_ranking		= res.POINT_OWN_RANKING.ranking;
		}
		return SCAPI_EventStageLevelList_Base.Data.RESULT;
	}

	private void getTimeEventData(Dictionary<int, SCAPI_EventStageLevelList_Base._EVENT_DATA> times, EventStageLevelData info) {
		// Only events with event_on are copied, each marked active. Enumeration stops once
		// TIME_EVENT_MAX (5) have been added, so at most five of the seven slots are kept.
		int cnt = 0;
		foreach (KeyValuePair<int, SCAPI_EventStageLevelList_Base._EVENT_DATA> pair in times) {
			if (pair.Value.event_on) {
				TimeEventData t = new TimeEventData();
				t.event_id = pair.Key;
				t.event_amount = pair.Value.effective_amount;
				t.enable_time = pair.Value.enable_time;
				t.disable_time = pair.Value.disable_time;
				t.active = true;
				info.tevents.Add(t.event_id, t);
				++cnt;
			}
			// The count is checked after each entry, so the loop breaks right after the fifth
			// active event is added.
			if (cnt == TIME_EVENT_MAX) {
				break;
			}
		}
	}

	/// <summary>
	/// 初期化トップ(Seq:TOP)
	/// </summary>
	void InitSpecialTop() {
		// This waits until the top sub-menu is the active task; until then SubSeq stays at 0 and
		// the check repeats every frame.
		if( !isScreen(SceneTag.SPECIAL_TOP)) {
			return;
		}
		GameObject back = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SPECIAL_TOP];
		ButtonObject button = back.transform.Find("btn_back").GetComponent<ButtonObject>();
		if (button != null) {
			button.callBack = callBackToHome;
			button.enableBack();
		}
		// After this the top screen has nothing more to do each frame; its buttons drive
		// everything else.
		SubSeq++;
	}

	/// <summary>
	/// 初期化マスター選択(Seq:MASTER_SELECT)
	/// </summary>
	void InitSpecialSelect() {
		// The term master check is reused for week, key and challenge, because all of them use the
		// MENU_SPECIAL_MASTER menu.
		if( !isScreen(SceneTag.TERM_MASTER_SELECT)) {
			return;
		}

		// This sets the sub-menu's MoveWait to 10 before the banners are built.
		Menu.MenuSubRoot.MoveWait = 10;
		GameObject back = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SPECIAL_MASTER];
		GameObject scrollView = back.transform.Find("scroll_offset/scrollview").gameObject;
		GameObject st = scrollView.transform.Find("ranking_button").gameObject;

		ButtonObject button = back.transform.Find("btn_back").GetComponent<ButtonObject>();
		if (button != null) {
			button.callBack = callBackToSpecialTop;
			button.enableBack();
		}
		
		// Each title button is enabled only for its own mode and hidden otherwise. The schedule
		// buttons open a web popup using URLs from the config API.
		if( getSpecialType() == SpecialType.TERM ) {
			GameObject btnSchedule = back.transform.Find("title/btn_EventSchedule").gameObject;
			button = btnSchedule.GetComponent<ButtonObject>();
			if( button != null ) {
				SoundManager.Instance.PlaySE_ButtonSysOK();
				button.callBackParam = 0;
				button.callBack = (_,__)=>{
					Menu.MenuSubRoot.OpenPopup(15, SCAPI_Config.Data.GAME_CONFIG.webview_url_event_schedule, true);	//イベントリンク
				};
			}
			MenuUtil.TextureASync(btnSchedule, null, "btn_event_schedule", null, ".png");
		}else{
			back.transform.Find("title/btn_EventSchedule").gameObject.SetActive(false);
		}

		if( getSpecialType() == SpecialType.WEEK ) {
			GameObject btnSchedule = back.transform.Find("title/btn_WeekSchedule").gameObject;
			button = btnSchedule.GetComponent<ButtonObject>();
			if( button != null ) {
				SoundManager.Instance.PlaySE_ButtonSysOK();
				button.callBackParam = 0;
				button.callBack = (_,__)=>{
					Menu.MenuSubRoot.OpenPopup(15, SCAPI_Config.Data.GAME_CONFIG.webview_url_week_schedule, true);	//週替わりリンク
				};
			}
			MenuUtil.TextureASync(btnSchedule, null, "btn_week_schedule", null, ".png");
		}else{
			back.transform.Find("title/btn_WeekSchedule").gameObject.SetActive(false);
		}

		// In key-locked mode, the buy-key button goes straight to the shop.
		if( getSpecialType() == SpecialType.KEY ) {
			button = back.transform.Find("title/btn_BuyKey").GetComponent<ButtonObject>();
			if( button != null ) {
				SoundManager.Instance.PlaySE_ButtonSysOK();
				button.callBackParam = 0;
				button.callBack = (_,__)=>{
					ChangeScreen(SceneTag.GO_TO_SHOP);
				};
			}
		}else{
			back.transform.Find("title/btn_BuyKey").gameObject.SetActive(false);
		}
		
		// 今のスタック数を記録しておく。
		currentMasterBannerList.Clear();
		// Banners are built in list order and currentMasterBannerList was cleared first, so the
		// banner at index i matches specials[i] in the refresh loop.
		List<EventInfo> specials = GetEventList();
		for (int i = 0; i < specials.Count; i++) {
			setSpecialList(scrollView, specials[i], i);
		}
		// The ranking button in the scroll view is hidden on every master screen.
		MenuUtil.Active(st, null, false);	// ランキング
		SubSeq++;
	}

	/// <summary>
	/// スペシャルクエストにリストを登録する
	/// </summary>
	private BannerData setSpecialList(GameObject parent, EventInfo data, int index) {
		// Builds one master banner: the clone at its grid position, a button that carries the list
		// index, and the status marks, key counter and countdown. It then records the banner for
		// the refresh loop.
		BannerData info = new BannerData();
		GameObject ev = NGUITools.AddChild(parent, masterListObj);
		// For example, index 2 sits at y = 90 + 2 * -190 = -290.
		ev.transform.localPosition = new Vector3(grid_sx, grid_sy + (index * grid_dy), 0f);
		ButtonObject button = ev.GetComponent<ButtonObject>();
		if (button != null) {
			button.callBackParam = index;
			button.callBack = callBackToLevelSelect;
		}
		if( data.master.banner_url != null ) {
			WebFileManager.Instance.Texture(ev, "banner_base", data.master.banner_url, WebFileManager.TYPE.BANNER);
		}
		
		SpecialListTop t2 = ev.GetComponent<SpecialListTop>();
		// Buff icons are shown only on term-mode banners.
		if( getSpecialType() == SpecialType.TERM ) {
			t2.SetBuffIcon(data.master.buff_type);
		}
		// Ranking events show a message that depends on play_state; events that only have point
		// rewards show the point message.
		if ( data.master.point_ranking_flag || data.master.score_ranking_flag ) {
			// 常設
			if( data.master.play_state == PLAY_STATE.TYPE_PLAYING ) {
				t2.ShowRankingMsg(true, ( data.master.point_ranking_flag) ? true : false);
			} else if( data.master.play_state == PLAY_STATE.TYPE_RESULT ) {
				// During results, status 2 shows the tallying message and 3 the final result.
				// Other values show neither.
				if( data.master.ranking_fix_status == 2 ) { //　集計中、まだ1位が確定してない
					t2.ShowGetTotalMsg( true);
				}
				if( data.master.ranking_fix_status == 3 ) {
					t2.ShowResultMsg( true);
				}
			}
		} else if( data.master.point_reward_flag ) {
			t2.ShowPointMsg(true);
		}
		// Banners in the result phase skip the new and no-continue marks.
		if (data.master.play_state != PLAY_STATE.TYPE_RESULT) {
			MenuUtil.Active(ev, "new", ( data.master.playCountTotal > 0) ? false : true);
			MenuUtil.Active(ev, "no_continue", false);
		}
		MenuUtil.Active(ev, "clear", ( data.master.isAllStageClear) ? true : false);
		// The lock and key marks follow unlock_key_flag directly, so clearing is_lock does not
		// hide them.
		MenuUtil.Active(ev, "lock", ( data.master.unlock_key_flag == 1));	//ロック表示
		MenuUtil.Active(ev, "key", ( data.master.unlock_key_flag == 1));		//鍵表示
		// The key marks are tinted with the unlock key item's icon colour. If the item list has no
		// entry for that id, the colour and count are left as they are.
		var item = SCAPI_ItemList.Data.GAME_DATA.gameDataItem.FirstOrDefault( o => (o.id == data.master.unlock_key_id));
		if( item != null ) {
			MenuUtil.WidgetColor( ev, "lock/lock",	SaveData.GetIconSpriteColor( item.item_icon));
			MenuUtil.WidgetColor( ev, "key/key",	SaveData.GetIconSpriteColor( item.item_icon));
			SaveData.ItemInfo userdata = SaveData.FindItem( data.master.unlock_key_id);
			// A missing inventory entry counts as 0, and a count of 0 is drawn in red.
			int num = (userdata != null) ? userdata.ItemNum : 0;
			if( num > 0) {
				MenuUtil.LabelText( ev, "key/key_txt", "×"+ num);
			} else {
				MenuUtil.LabelTextColor( ev, "key/key_txt", "×"+ num, Color.red);
			}
		}

		
		// 終了まで残り
		// 常設イベントマスターレスポンスのスケジュール終了日時表示（エントリー終了日時）に表示
		info.timeObj = ev.transform.Find("time").gameObject;
		info.timeTxt = info.timeObj.GetComponentInChildren<UILabel>();
		// Events more than 90 days from closing hide the countdown instead of showing a long
		// duration.
		if (data.master.event_close_time_view_flag == 1) {
			info.timeTxt.text = ServerClient.Instance.GetEndTimeString(data.master.event_close_at);
		} else {
			info.timeObj.SetActive(false);
		}
		// The master's levels are scanned for timed events here; the icon_list of this banner is
		// passed in alongside.
		setMasterTimeEventIcon(ev, data, info.icon_list);

		info.obj = ev;
		currentMasterBannerList.Add( info);
		return info;
	}

	/// <summary>
	/// マスターの時間制イベントの表示位置を計算する
	/// </summary>
	private void setMasterTimeEventIcon(GameObject parent, EventInfo eventInfo, Dictionary<int, GameObject> lists) {
		
		// Finds the largest number of active timed events on any one level of the event, then
		// works out a starting slot the same way setTimeEventIcon does. For example, a maximum of
		// 3 gives clamp(6-3, 1, 5) = 3.
		int max = 0;
		foreach (EventStageLevelData stage in eventInfo.levels) {
			int cnt = 0;
			foreach( KeyValuePair<int, TimeEventData> pair in stage.tevents) {
				if (pair.Value.active) {
					++cnt;
				}
			}
			if (max < cnt) {
				max = cnt;
			}
		}
		// 中央を基準に上に描画されるので、多いものから上に追加する
		int position = Mathf.Clamp(TIME_EVENT_MAX+1 - max, 1, TIME_EVENT_MAX);
	}

	/// <summary>
	/// スペシャルトップ表示更新
	/// </summary>
	private void UpdateSpecialTop() {
		// Step 0 waits for the menu and wires the back button; later steps do nothing because the
		// top screen is driven by its callbacks.
		switch (SubSeq) {
		case 0:		// 初期化
			InitSpecialTop();
			break;
		default:

			break;
		}
	}

	/// <summary>
	/// スペシャルクエスト更新
	/// </summary>
	private void UpdateSpecialSelect() {
		// Step 0 builds the banners once the menu is active. Step 1 then refreshes countdowns and
		// timed events at most once every request_check_time.
		switch (SubSeq) {
		case 0:		// 初期化
			InitSpecialSelect();
			break;
		case 1:
			// Using server time keeps the interval independent of frame rate.
			long now = ServerClient.Instance.ServerTime;
			long sa = now - master_check_time;
			if ( sa > request_check_time) { // 一定時間以上経過しているなら確認作業を行う
				// 今表示されていたマスターのいずれかが終了していたらエントリーから抜ける。
				List<EventInfo> specials = GetEventList();
				for (int i = 0; i < specials.Count; i++) {
					EventInfo einfo = specials[i];
					// If any listed event has closed, the whole refresh stops and the stage-info
					// popup sends the player home.
					if (ServerClient.Instance.IsTimeOver(einfo.master.event_close_at)) {
						callPopup((int)POPUP_ID.UPDATE_STAGE_INFO);
						return;
					}
					if (einfo.master.event_close_time_view_flag == 1) {
						// The list index doubles as the banner index, which depends on both lists
						// being built in the same order.
						currentMasterBannerList[i].timeTxt.text = ServerClient.Instance.GetEndTimeString(einfo.master.event_close_at);
					} else {
						currentMasterBannerList[i].timeObj.SetActive(false);
					}
					checkLevelTimeEvent(einfo, currentMasterBannerList[i]);
				}
				// The check time is updated only after a full pass, so a pass that ends in a popup
				// leaves it unchanged.
				master_check_time = now;
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// 現在のモードを取得
	/// </summary>
	SpecialType getSpecialType() {
		// While a popup is open the saved sequence is used, so popup actions still see the list
		// they were opened from.
		SEQ seq = (Seq == SEQ.POPUP) ? m_backSeq : Seq;
		switch( seq ) {
		case SEQ.WEEK_MASTER_SELECT:
		case SEQ.WEEK_LEVEL_SELECT:
			return SpecialType.WEEK;
		case SEQ.KEY_LOCK_MASTER_SELECT:
		case SEQ.KEY_LOCK_LEVEL_SELECT:
			return SpecialType.KEY;
		case SEQ.SUBSTORY_MASTER_SELECT:
		case SEQ.SUBSTORY_LEVEL_SELECT:
		case SEQ.SUBSTORY_CONDITION_POPUP:
		case SEQ.SUBSTORY_RECOLLECTION:
			return SpecialType.SUBSTORY;
		case SEQ.CHALLENGE_MASTER_SELECT:
		case SEQ.CHALLENGE_LEVEL_SELECT:
		case SEQ.CHALLENGE_RECOLLECTION:
			return SpecialType.CHALLENGE;
		default:
			// Term is the fallback, which covers TOP, SC_CHECK, the SC_REQ states and END.
			return SpecialType.TERM;
		}
	}

	/// <summary>
	/// イベントのリストを取得
	/// </summary>
	List<EventInfo> GetEventList() {
		// All selection state refers to the list returned here. A change of mode without resetting
		// selectStage can make that index point into a different list.
		switch( getSpecialType()) {
		case SpecialType.WEEK:
			return m_weekEvents;
		case SpecialType.KEY:
			return m_keyLockEvents;
		case SpecialType.SUBSTORY:
			return m_substoryEvents;
		case SpecialType.CHALLENGE:
			return m_challengeEvents;
		default:
			return m_termEvents;
		}
	}

	/// <summary>
	/// ステージ選択を外部に設定
	/// </summary>
	public int SetSelectTermStage(int stageMasterID) {
		// Returns the index and stores it directly. An unknown id gives -1 from FindIndex, and
		// selectStage then holds -1.
		return selectStage = m_termEvents.FindIndex(i => i.master.id == stageMasterID);
	}

	/// <summary>
	/// ステージ選択を外部に設定
	/// </summary>
	public int SetSelectKeyLockStage(int stageMasterID) {
		return selectStage = m_keyLockEvents.FindIndex(i => i.master.id == stageMasterID);
	}

	/// <summary>
	/// ステージ選択を外部に設定
	/// </summary>
	public int SetSelectChallengeStage(int stageMasterID) {
		return selectStage = m_challengeEvents.FindIndex(i => i.master.id == stageMasterID);
	}

	/// <summary>
	/// ステージ選択を外部に設定
	/// </summary>
	public int SetSelectWeekStage( int stageMasterID) {
		return selectStage = m_weekEvents.FindIndex(i => i.master.id == stageMasterID);
	}

	public int SetSelectSubstoryStage(int stageMasterID) {
		return selectStage = m_substoryEvents.FindIndex(i => i.master.id == stageMasterID);
    }

	private SceneTag GetBackSceneTag() {
		// Maps the saved pre-popup sequence to the back-to-level tag, which re-enters the level
		// screen at SubSeq 1. Anything else, including the master screens of term mode, maps to
		// the term back tag.
		switch( m_backSeq) {
		case SEQ.WEEK_MASTER_SELECT:
		case SEQ.WEEK_LEVEL_SELECT:
			return SceneTag.WEEK_BACK_TO_LEVEL;
		case SEQ.KEY_LOCK_MASTER_SELECT:
		case SEQ.KEY_LOCK_LEVEL_SELECT:
			return SceneTag.KEY_LOCK_BACK_TO_LEVEL;
		case SEQ.SUBSTORY_MASTER_SELECT:
		case SEQ.SUBSTORY_LEVEL_SELECT:
			return SceneTag.SUBSTORY_BACK_TO_LEVEL;
		case SEQ.CHALLENGE_MASTER_SELECT:
		case SEQ.CHALLENGE_LEVEL_SELECT:
			return SceneTag.CHALLENGE_BACK_TO_LEVEL;
		default:
			return SceneTag.TERM_BACK_TO_LEVEL;
		}
	}
	/// <summary>
	/// 初期化レベル選択(Seq:LEVEL_SELECT)
	/// </summary>
	void InitLevelSelect() {
		// Shared by term, week, key-locked and challenge, since all use MENU_SPECIAL_LEVEL. It
		// returns early until that menu is active.
		if( !isScreen(SceneTag.TERM_LEVEL_SELECT)) {
			return;
		}
		// レイアウト定義
		GameObject back = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SPECIAL_LEVEL];
		MenuLevelParts parts = back.GetComponent<MenuLevelParts>();
		if( parts.m_bottomObject )
		{
			// The bottom section is hidden only for week levels.
			parts.m_bottomObject.SetActive( Seq != SEQ.WEEK_LEVEL_SELECT);	// 週替わりでは非表示
		}
		if( parts.m_pointRewardButton ) { // ポイント報酬リスト開く
			parts.m_pointRewardButton.callBack = callBackPointReward;
		}
		if( parts.m_pointRankingButton ) { // ポイントランキングを開く
			parts.m_pointRankingButton.callBack = callBackRankingDetailBtn;
		}
		ButtonObject button = parts.m_backButton;
		if (button != null) {
			button.callBack = callBackToMasterSelect;
			button.enableBack();
		}
		// 現状は常設と週替わりで共通
		List<EventInfo> specials = GetEventList();
		EventInfo einfo = specials[selectStage];
		// SetWeekLevelList adds rows only when einfo.levels is empty; for lists that are already
		// loaded it just returns the week API result.
		SetWeekLevelList(einfo);

		// The selection is written to the global parameters as soon as the screen opens, with
		// selectLevel at whatever value it currently holds.
		setStageInfo(einfo);
		parts.setBottom(einfo);

		bool viewReward = ( einfo.master.banner_info_enable > 0);
		parts.m_rewardObject.SetActive( viewReward);
		if( viewReward ) {
			if( !string.IsNullOrEmpty(einfo.master.banner_info_url) ) {
				WebFileManager.Instance.Texture(back, "bottom/bottom_scrollview/table/03_buttons/btn_reward_check/bone/btn_reward_mat", einfo.master.banner_info_url, WebFileManager.TYPE.BANNER);
			}
			button = parts.m_rewardButton;
			if (button != null) {
				button.callBack = callBackOpenDetailPopup;
			}
            if( einfo.master.unlock_key_flag != 0 ) {
				// For events with a key flag the reward button is widened to 500. Its height is
				// taken from the current drawing dimensions times -2, and its collider is resized
				// to the same width.
				parts.m_rewardWidget.SetDimensions( 500, (int)(parts.m_rewardWidget.drawingDimensions.y*-2f));
				parts.m_rewardCollider.size = new Vector3(500f,parts.m_rewardCollider.size.y,parts.m_rewardCollider.size.z);
			}
		}
		// リコレイベントの開放予定があるかどうか
		List<int> all = einfo.levels.Select( (_level)=>{ return _level.stage_id;}).ToList();
		// The master id goes first so a scenario attached to the master is checked before the
		// level ids.
		all.Insert(0,einfo.master.id);	//常設レイドイベント対応: レベルのリストとマスターにコースを設定しているのでマスターを鍵付回想のリストに登録する
		// Any stops at the first id for which EventManager.Instance.Start returns true. Only then
		// is the recollection button wired.
		if( all.Any( (_stageId)=>{ return EventManager.Instance.Start("dive_special", _stageId, 0, 0, false, null); })) {
			button = parts.m_recollectionButton;
			if (button != null) {
				button.callBack = callBackToRecollection;
			}
		} else {
			// Without recollection the layout is adjusted: with a reward button, that button is
			// centred; with neither, the scroll clip region is enlarged.
			parts.m_recollectionObject.SetActive(false);
			if( viewReward ) {
                // 回想の位置が2行目になって移動ボタンが1行目になっているので、1行目に移動して報酬と回想の文字幅を合せる
				Transform bone = parts.m_rewardBoneObject;
				bone.localPosition = new Vector3(0f, bone.localPosition.y, bone.localPosition.z);
			} else {
				// 両方ない場合は縦幅を伸ばす
				parts.m_scrollView.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f,-165f,640f, 750f);
			}
		}
		
		MenuUtil.LabelText(back, "title/subtitle", einfo.master.title);
		MenuUtil.LabelText(back, "title/subject", einfo.master.sub_title);

		// ステージリスト
		currentLevelBannerList.Clear();
		// Ranking status 2 or 3 replaces the stage rows with a tallying or result message, so no
		// level banners are built in those phases.
		if( einfo.master.ranking_fix_status == 2) {
			parts.setTotalMsg();
		} else if( einfo.master.ranking_fix_status == 3) {
			parts.setResultMsg();
			parts.m_btnRanking.callBack = callBackRankingDetailBtn;
		} else {
			for (int i = 0; i < einfo.levels.Count; i++) {
				setLevelList(parts.m_scrollObject, einfo, i);
			}
		}
		// Auto-scroll is done only for events without a key flag and only when the list is long
		// enough to scroll.
		if( einfo.master.unlock_key_flag == 0 && parts.m_scrollView.shouldMoveVertically ) {
			var stage = einfo.levels.Select((_value,_index)=>{return new {_value = _value, _index = _index};}).FirstOrDefault(_stage=>(_stage._value.clearCount!=0));
			if( stage == null ) { // クリア済みのステージがない
				parts.m_scrollView.SetDragAmount(0,1,false);
			} else if( stage._index != 0 ) { // 一番最初じゃない
				// It scrolls so that up to itemPerPage rows above the first cleared level stay in
				// view. For example, a first clear at index 5 gives forward 2 and an offset of
				// 380.
				int forward = Mathf.Max(0, stage._index - itemPerPage);
				SpringPanel.Begin( parts.m_scrollView.gameObject, new Vector3(0f,Mathf.Abs(grid_dy*forward),0f),8f);
			}
		}
		// The button row stays visible only when the reward or recollection section is shown.
		parts.m_buttonsObject.SetActive( parts.m_rewardObject.activeSelf || parts.m_recollectionObject.activeSelf);
		// This resets the level choice after setStageInfo has already used the old value. The
		// choice is set again when a level is tapped.
		selectLevel = 0;
		SubSeq++;
	}

	/// <summary>
	/// スペシャルクエストにリストを登録する
	/// </summary>
	private BannerData setLevelList(GameObject parent, EventInfo eventInfo, int index) {
		BannerData info = new BannerData();
		EventStageLevelData data = eventInfo.levels[ index];
		// Week masters skip the unlock-condition test below, since their levels carry no condition
		// data.
		bool isWeek = (eventInfo.master.master_type == (int)StageType.Week);	// 週替わりが達成条件を持つことはないので時間で区切ってるのは仕様通りでok

		GameObject lvl = NGUITools.AddChild(parent, levelListObj);
		bool isOpen = true;
		// For events without a key flag, a level opens only when it or the next row has been
		// cleared, while the last row always opens. Levels are sorted by descending grade, so with
		// no clears only the lowest grade is playable.
		if( eventInfo.master.unlock_key_flag == 0 ) {	//常設は1つ先にクリアが必要
			if (index+1 < eventInfo.levels.Count) {
				// For example, clear counts [0, 1, 0] open all three rows, while [0, 0, 0] open
				// only the last one.
				isOpen = ( 0 < eventInfo.levels[index].clearCount || 0<eventInfo.levels[index+1].clearCount);
			}
			// Even a level that the clear rule opens stays closed when the server reports its
			// conditions as unmet, except on week masters.
			if( data.isStageUnlock == false && isWeek == false) {
				isOpen = false;	// 達成条件があり非達成なら開かない
			}
		}
		lvl.transform.localPosition = new Vector3(grid_sx, grid_sy + (index * grid_dy), 0f);
		ButtonObject button = lvl.GetComponent<ButtonObject>();
		if (button != null) {
			if( isOpen )
			{
				button.callBackParam = index;
				button.callBack = callBackToBriefing;
			}else{
				// 達成条件を持っていない
				if( data.stageUnlockConditionStatus.Count == 0 )
				{
					// A locked level without conditions only plays the NG sound when tapped.
					button.callBack = (_dummy1,_dummy2) => {
						SoundManager.Instance.PlaySE_ButtonSysNG();
					};
				}
				else if( isWeek == false )
				{
					// A progress gauge is shown only for a single condition with a positive
					// target. For example, 3 of 10 fills 0.3.
					if (data.stageUnlockConditionStatus.Count == 1) {		//条件が単数の場合のみ進捗ゲージ
						var condition = data.stageUnlockConditionStatus.First();
						if (condition.complete_count > 0) {
							GameObject goProgress = MenuUtil.Active(lvl, "condition_progress", true);
							UISprite goProgressSprite = goProgress.GetComponent<UISprite>();
							goProgressSprite.fillAmount = (float)condition.current_count / condition.complete_count;
						}
					}
					MenuUtil.Active(lvl, "conditions", true);
					SpecialListDifficulty sld = lvl.GetComponent<SpecialListDifficulty>();
					sld.SetButton((_dummy1,_dummy2) => {
						GameObject mask = NGUITools.AddChild(gameObject, m_conditionPopupObject);
						MenuUtil.SetBool(mask,null,"switch",true);
						m_conditionPopup = mask.GetComponent<RailMap.ConditionPopup>();
						m_conditionPopup.SetWindowTitle(data.chapter_title);
						m_conditionPopup.SetLevelCondition(data.sub_title, data.stageUnlockConditionStatus);
						
						// The current sequence is saved so that closing the condition popup
						// returns to this level screen through GetBackSceneTag.
						m_backSeq = Seq;
						Seq = SEQ.SPECIAL_CONDITION_POPUP;
						SoundManager.Instance.PlaySE_ButtonSysNG();
					}, 0);
				}
			}
		}
		if( data.banner != null ) {
			WebFileManager.Instance.Texture(lvl, "banner_base", data.banner, WebFileManager.TYPE.BANNER);
		}
		// 新難易度用
		SpecialListDifficulty sdl = lvl.GetComponent<SpecialListDifficulty>();
		// Banner type 1 switches on the newer layout, which shows the title, the grade icon, item
		// and gem lists and a description.
		if(data.banner_type == 1) {
			sdl.ShowNewBanner(true);
			sdl.SetTitleText(data.chapter_title);
			sdl.SetGradeIcon(data.grade_type);
			sdl.SetItemList(data.bannerList1);		// アイテムリスト
			sdl.SetGemList(data.ai);
			sdl.SetDescText(data.grade_type);		// 説明文
		}else{
			sdl.ShowNewBanner( false);
		}

		// 各要素
		MenuUtil.Active(lvl, "new", ( data.playCount > 0) ? false : true);
		// The status marks come from the level's own counters; the overlap mark greys out closed
		// rows.
		MenuUtil.Active(lvl, "clear", ( data.clearCount > 0) ? true : false);
		MenuUtil.Active(lvl, "no_continue", ( data.continue_flag > 0) ? true : false);
		MenuUtil.Active(lvl, "overlap", ( isOpen) ? false : true);
		setTimeEventIcon(lvl, data, info.icon_list);
		// The AP label shows use_ap, which already includes any AP event. checkLevelTimeEvent
		// rewrites it if that event expires.
		MenuUtil.LabelText(lvl, "ap/ap_txt", string.Format(MessageData.Instance.Get("menu", "ss_cost_ap"), data.use_ap));
		MenuUtil.Active(lvl, "difficulty/difficulty_01", false);	//難易度テキスト
		MenuUtil.Active(lvl, "difficulty/difficulty_02", false);	//難易度テキスト
		MenuUtil.Active(lvl, "difficulty/difficulty_03", false);	//難易度テキスト
		info.obj = lvl;
		currentLevelBannerList.Add( info);
		return info;
	}

	/// <summary>
	/// 時間制イベントのアイコンを配置
	/// </summary>
	private void setTimeEventIcon(GameObject parent, EventStageLevelData data, Dictionary<int, GameObject> lists) {
		
		// Counts the active events, then fills the slots from connect_NN upward so that the icons
		// end at slot 5. For example, 2 active events use connect_04 and connect_05.
		int max = 0;
		foreach( KeyValuePair<int, TimeEventData> pair in data.tevents) {
			if (pair.Value.active) {
				++max;
			}
		}
		// 中央を基準に上に描画されるので、多いものから上に追加する
		int position = Mathf.Clamp(TIME_EVENT_MAX+1 - max, 1, TIME_EVENT_MAX);
		// With no active events the start is clamped to 5 and the loop adds nothing; a sixth icon
		// could never get a slot because of the position check.
		foreach( KeyValuePair<int, TimeEventData> pair in data.tevents) {
			TimeEventData t = pair.Value;
			// This check runs before the active check, so once all slots are used the remaining
			// entries are skipped.
			if( position > TIME_EVENT_MAX ) {
				break;
			}
			if( t.active == false) {
				continue;
			}
			// The slot name is zero-padded to two digits, for example connect_03.
			GameObject grl = parent.transform.Find(String.Format("grl_connect/connect_{0:D2}", position)).gameObject;
			switch (t.event_id) {
			case 1:	//AP
				GameObject ap_go = NGUITools.AddChild(grl, iconTable[t.event_id]);
				// The AP icon shows the remaining cost as a percentage. An amount of 30 shows 70,
				// and 0 or less shows 100.
				int ap_val = (t.event_amount > 0) ? 100 - t.event_amount : 100;
				string ap_msg = string.Format(MessageData.Instance.Get("menu", "percent"), ap_val);
				MenuUtil.LabelText(ap_go, "value", ap_msg);
				lists.Add(t.event_id, ap_go);
				++position;
				break;
			case 2:	//COIN
			case 3:	//EXP
				GameObject coin_go = NGUITools.AddChild(grl, iconTable[t.event_id]);
				// Coin and EXP icons show the multiplier amount through the "scale" message
				// format.
				string coin_msg = string.Format(MessageData.Instance.Get("menu", "scale"), t.event_amount);
				MenuUtil.LabelText(coin_go, "value", coin_msg);
				lists.Add(t.event_id, coin_go);
				++position;
				break;
			case 4:	//Mid Drop
			case 6:	//Mid TBox
				GameObject drop_mid_go = NGUITools.AddChild(grl, iconTable[t.event_id]);
				// Mid and big drop or box events share a prefab. Only the arrow child shown tells
				// them apart.
				MenuUtil.Active(drop_mid_go, "arrow_01", true);
				MenuUtil.Active(drop_mid_go, "arrow_02", false);
				lists.Add(t.event_id, drop_mid_go);
				++position;
				break;
			case 5:	//Big Drop
			case 7:	//Big TBox
				GameObject drop_big_go = NGUITools.AddChild(grl, iconTable[t.event_id]);
				MenuUtil.Active(drop_big_go, "arrow_01", false);
				MenuUtil.Active(drop_big_go, "arrow_02", true);
				lists.Add(t.event_id, drop_big_go);
				++position;
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// 常設レベル選択更新
	/// </summary>
	private void UpdateLevelSelect() {
		// Step 0 builds the screen. Steps 1 and 2 request an AP refresh and wait for it. Step 3
		// then runs the periodic time checks. The back-to-level tags start at step 1, so AP is
		// refreshed after popups without a rebuild.
		switch (SubSeq) {
		case 0:		// 初期化
			InitLevelSelect();
			break;
		case 1:		// AP 残量確認
			// The request is sent once, and the next step polls for its completion.
			ServerClient.Instance.Request(ServerClient.SEQ.AP_UPDATE);
			SubSeq++;
			break;
		case 2:
			ServerClient sc = ServerClient.Instance;
			// A busy server, an error or a RESULT of 0 keeps this step waiting; it does not fall
			// through to a popup.
			if( sc.IsBusy() || sc.IsError() || SCAPI_ApUpdate.Data.RESULT == 0 ) {
				return;
			}
			SubSeq++;
			break;
		case 3:		// ステージリスト更新
			// Step 3 repeats every request_check_time. Because the step never changes, it keeps
			// running while the screen stays open.
			long now = ServerClient.Instance.ServerTime;
			long sa = now - level_check_time;
			if ( sa > request_check_time) { // 一定時間以上経過しているなら確認作業を行う
				// 今表示されていたマスターの終了フラグが立っていたらエントリーから抜ける。
				List<EventInfo> specials = GetEventList();
				EventInfo einfo = specials[selectStage];
				if (ServerClient.Instance.IsTimeOver(einfo.master.event_close_at)) {
					callPopup((int)POPUP_ID.UPDATE_STAGE_INFO);
					break;
				}
				// Expired timed events here also hide their icons and reset AP labels on the
				// matching level banners.
				checkLevelTimeEvent(einfo, currentLevelBannerList);
				level_check_time = now;
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// リコレ画面更新
	/// </summary>
	private void UpdateRecollection() {
		// Only step 0 does work; the recollection screen itself calls RecollectionCallback to come
		// back.
		switch (SubSeq) {
		case 0:		// 初期化
			InitRecollection();
			break;
		default:

			break;
		}
	}

	/// <summary>
	/// リコレ初期化
	/// </summary>
	private void InitRecollection() {
		// The term check covers every recollection sequence, since all of them share
		// MENU_SPECIAL_RECOLLECTION.
		if( !isScreen(SceneTag.TERM_RECOLLECTION)) {
			return;
		}
		GameObject back = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SPECIAL_RECOLLECTION];
		MenuSpecialRecollection comp = back.GetComponent<MenuSpecialRecollection>();
		// Substory and challenge pass their own list and types; every other sequence reads from
		// m_termEvents.
		switch( Seq ) {
		case SEQ.SUBSTORY_RECOLLECTION:
			comp.SetEventData(this, m_substoryEvents[selectStage], StageType.Substory, TermStageType.Normal);
			break;
		case SEQ.CHALLENGE_RECOLLECTION:
			comp.SetEventData(this, m_challengeEvents[selectStage], StageType.Term, TermStageType.Challenge);
			break;
		default:
			comp.SetEventData(this, m_termEvents[selectStage], StageType.Term, TermStageType.Normal);
			break;
		}
		SubSeq++;
	}

	public void RecollectionCallback() {
		// Returns to the level screen through ChangeScreen, which may play an opening scenario
		// first when one is pending.
		switch( getSpecialType() ) {
		case SpecialType.SUBSTORY:
			ChangeScreen(SceneTag.SUBSTORY_LEVEL_SELECT);
			break;
		case SpecialType.CHALLENGE:
			ChangeScreen(SceneTag.CHALLENGE_LEVEL_SELECT);
			break;
		default:
			ChangeScreen(SceneTag.TERM_LEVEL_SELECT);
			break;
		}
		SoundManager.Instance.PlaySE_ButtonSysNG();
	}

	// Masterボタンからの遷移
	public void TopCallback() {
		// Each mode button requests its master list when the cached list is empty and otherwise
		// opens the master screen directly.
		if(m_termEvents.Count == 0) {
			ChangeScreen(SceneTag.REQUEST_TERM_MASTER_UPDATE);
		} else {
			ChangeScreen(SceneTag.TERM_MASTER_SELECT);
		}
		SoundManager.Instance.PlaySE_ButtonSysOK();
	}
	public void WeekCallback() {
		if(m_weekEvents.Count == 0) {
			ChangeScreen(SceneTag.REQUEST_WEEK_MASTER_UPDATE);
		}
		else {
			ChangeScreen(SceneTag.WEEK_MASTER_SELECT);
		}
		// Only the week button resets selectStage; the other modes keep the index from earlier.
		selectStage = 0;
		SoundManager.Instance.PlaySE_ButtonSysOK();
	}
	public void KeyLockCallback() {
		if(m_keyLockEvents.Count == 0) {
			ChangeScreen(SceneTag.REQUEST_KEY_LOCK_MASTER_UPDATE);
		}
		else
		{
			ChangeScreen(SceneTag.KEY_LOCK_MASTER_SELECT);
		}
		SoundManager.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>ボタンの状態からサブストーリーを一覧を開く</summary>
	public void SubstoryCallback() {
		if(m_substoryEvents.Count == 0) {
			ChangeScreen(SceneTag.REQUEST_SUBSTORY_MASTER_UPDATE);
		}
		else {
			ChangeScreen(SceneTag.SUBSTORY_MASTER_SELECT);
		}
		SoundManager.Instance.PlaySE_ButtonSysOK();
	}
	public void ChallengeCallback() {
		if(m_challengeEvents.Count == 0) {
			ChangeScreen(SceneTag.REQUEST_CHALLENGE_MASTER_UPDATE);
		}
		else {
			ChangeScreen(SceneTag.CHALLENGE_MASTER_SELECT);
		}
		SoundManager.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// APIを通していきなり画面表示するやつ
	/// </summary>
	public void QuestLevelForceMove() {
		// Restarts the server-check flow from its first step, which rebuilds the list for the type
		// in GlobalParamObject.
		Seq = SEQ.SC_CHECK;
		SubSeq = 0;
	}

    /// <summary>
    /// サブストーリーマスター情報登録（一覧取得）
    /// </summary>
    private void SetSubstoryMasterAPIResult() {
        // Builds the substory list once from the API data and then sorts it by descending
        // order_no. Entries have no schedule id or key data.
        if (0 < m_substoryEvents.Count) {
            return;
        }
        DateTime dt = ServerClient.Instance.GetTimeLocalTime(ServerClient.Instance.ServerTime);
        var stageList = SCAPI_SubstoryStageMasterList.Data.SUBSTORY_STAGE_MASTER_LIST_DATA;

        foreach (SCAPI_SubstoryStageMasterList._SUBSTORY_STAGE_MASTER_DATA s in stageList)
        {
            EventInfo t = new EventInfo();
            t.master.id = s.stage_master_id;
            t.master.enable_weekday = 0;
            t.master.title = s.chapter_title;
            t.master.sub_title = s.stage_name;
            t.master.chapter_title = s.chapter_title;
            t.master.event_start_at = s.start_at;
            t.master.event_close_at = s.end_at;

            // The substory end time is converted with GetDateTime, and the same 90-day rule sets
            // the countdown flag.
            TimeSpan ts = ServerClient.Instance.GetDateTime(s.end_at) - dt;
            t.master.event_close_time_view_flag = (ts.Days < 90) ? 1 : 0; // ３か月以上あるなら過去を表記しない。90日は過枠
            t.master.ip_flag = 0;
            t.master.isKeyHold = false;
            t.master.story_standing_diver_ids = s.story_standing_diver_ids;
            t.master.banner_url = s.banner_url;

            t.master.banner_info_enable = s.banner_info_enable;
            t.master.banner_info_url = s.banner_info_url;
            t.master.banner_info_link_url = s.banner_info_link_url;

            t.master.master_type = (int)StageType.Substory;

            t.RequestedTime = dt;
            t.master.order_no = s.order_no;
            t.master.isAllStageClear = s.isAllStageClear;
            t.master.playCountTotal = s.playCountTotal;

            m_substoryEvents.Add(t);
        }

        // Sorting is skipped for an empty list.
        if ( 0 < m_substoryEvents.Count) {
            // サブストーリー一覧に細かい表示順情報はないみたいなので、常設用と同様に order_no でソートする
            m_substoryEvents.Sort(compareOrder);
        }
    }



    /// <summary>
    /// サブストーリーマスター情報登録（個別クエスト情報取得）
    /// </summary>
    private int SetSubstoryLevelAPIResult(EventInfo data) {
        // Same fill-once rule as the term builder, but it reads the substory grade API and sorts
        // the levels by descending grade after building them.
        if ( 0 < data.levels.Count) {
            return SCAPI_SubstoryStageGradeList.Data.RESULT;
        }
        if (SCAPI_SubstoryStageGradeList.Data.RESULT == 1) {
            SCAPI_SubstoryStageGradeList.SubstoryStageGradeListResult res = SCAPI_SubstoryStageGradeList.Data;
            var levelList = res.SUBSTORY_STAGE_GRADE_LIST_DATA;
            foreach (SCAPI_SubstoryStageGradeList._SUBSTORY_STAGE_GRADE_DATA d in levelList) {
                EventStageLevelData level = new EventStageLevelData();
                level.stage_id = d.stage_id;
                level.stage_master_id = d.stage_master_id;
                level.grade_type = d.grade_type;
                level.use_ap = d.use_ap;
                level.stage_attribution = d.stage_attribution;
                level.hidden_stage_attribution_flag = d.hidden_stage_attribution_flag;
                level.get_coin = d.get_coin;
                level.get_rank_exp = d.get_rank_exp;
                level.get_diver_exp = d.get_diver_exp;
                level.playCount = d.playCount;
                level.clearCount = d.clearCount;
                level.banner = d.banner_url;
                level.ai = d.client_ai_file_name;
                level.continue_flag = d.continue_flag;
                level.continue_cost = d.continue_cost;
                level.title = d.chapter_title;
                level.sub_title = d.stage_name_sub;
                level.isStageUnlock = d.isStageUnlock;
                level.use_ap_default = d.use_ap_default;
                level.scenario_title = d.scenario_title;
                level.scenario_description = d.scenario_desc;
                level.scenario_divers = d.reward_diver_id_list;
                level.isStageUnlock = d.isStageUnlock;
                // The server condition list is assigned directly, with no null check.
                level.stageUnlockConditionStatus = d.stageUnlockConditionStatus;

                Dictionary<int, SCAPI_EventStageLevelList_Base._EVENT_DATA> tevents = new Dictionary<int, SCAPI_EventStageLevelList_Base._EVENT_DATA>();
                tevents.Add(1, d.event_ap);
                tevents.Add(2, d.event_coin);
                tevents.Add(3, d.event_exp);
                tevents.Add(4, d.event_reward_rate_mid);
                tevents.Add(5, d.event_reward_rate_big);
                tevents.Add(6, d.event_treasurebox_drop_rate_mid);
                tevents.Add(7, d.event_treasurebox_drop_rate_big);
                getTimeEventData(tevents, level);
                data.levels.Add(level);

                if ( 0 < d.scenario_title.Length && m_scenarioTitles.ContainsKey(d.stage_id) == false) {
                    m_scenarioTitles.Add(d.stage_id, d.scenario_title);
                }
            }
           // UpdateScReq sorts the levels again on success, which gives the same order.
           if (0 < data.levels.Count) {
                data.levels.Sort(compareLevel);
            }

            data.master.opening_flag		= res.SUBSTORY_STAGE_SCENARIO_OPENING;
			data.master.scenario_view_flag	= res.SUBSTORY_STAGE_SCENARIO_VIEW;
        }
        return SCAPI_SubstoryStageGradeList.Data.RESULT;
    }

    /// <summary>
    /// サブストーリーマスター更新
    /// </summary>
    private void UpdateSubstoryMasterSelect() {
        // Same structure as UpdateSpecialSelect, but fixed to m_substoryEvents.
        switch (SubSeq) {
        case 0:     // 初期化
            InitSubstoryMasterSelect();
            break;
        case 1:
            long now = ServerClient.Instance.ServerTime;
            long sa = now - master_check_time;
            if ( sa > request_check_time) { // 一定時間以上経過しているなら確認作業を行う
                // The banner list was built from the same list in the same order, so index i
                // matches.
                for (int i = 0; i < m_substoryEvents.Count; i++) {
                    EventInfo einfo = m_substoryEvents[i];
                    if ( ServerClient.Instance.IsTimeOver(einfo.master.event_close_at)) {
                        callPopup((int)POPUP_ID.UPDATE_STAGE_INFO);
                        return;
                    }

                    if (einfo.master.event_close_time_view_flag == 1) {
                        currentMasterBannerList[i].timeTxt.text = ServerClient.Instance.GetEndTimeString(einfo.master.event_close_at);
                    } else {
                        currentMasterBannerList[i].timeObj.SetActive(false);
                    }
                    checkLevelTimeEvent(einfo, currentMasterBannerList[i]);
                }
                master_check_time = now;
            }
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// サブストーリーマスターの初期化
    /// </summary>
    private void InitSubstoryMasterSelect() {
        // Waits for the substory master menu before building the rows.
        if ( !isScreen(SceneTag.SUBSTORY_MASTER_SELECT)) {
            return;
        }
        GameObject back = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SUBSTORY_MASTER];
        MenuSubstory comp = back.GetComponent<MenuSubstory>();
        GameObject scrollView = comp.GetScrollView();

        // Back returns to the special top screen.
        comp.SetBackButton(callBackToSpecialTop, 0);

        // 今のスタック数を記録しておく。
        currentMasterBannerList.Clear();
        for (int i = 0; i < m_substoryEvents.Count; i++) {
            setSubstoryList(scrollView, m_substoryEvents[i], i);
        }
        SubSeq++;
    }

    /// <summary>
    /// サブストーリーマスターにリストを登録する
    /// </summary>
    private void setSubstoryList(GameObject parent, EventInfo data, int index) {
        BannerData info = new BannerData();
        // Builds one substory banner through SpecialListTop helpers. The GetObject indexes are
        // fixed slots: 0 new, 1 clear, 2 ranking, 4 timer, 5 continue, 6 search.
        GameObject ev = NGUITools.AddChild(parent, masterListObj);
        SpecialListTop sld = ev.GetComponent<SpecialListTop>();
        sld.SetPosition(new Vector3(grid_sx, grid_sy + (index * grid_dy), 0f));
        sld.SetButton(callBackToLevelSelect, index);
        if ( data.master.banner_url != null ) {
            WebFileManager.Instance.Texture(ev, "banner_base", data.master.banner_url, WebFileManager.TYPE.BANNER);
        }
        // The new mark is shown only when the total play count is 0.
        sld.GetObject(0).SetActive((data.master.playCountTotal == 0) ? true : false);	// new
        sld.GetObject(1).SetActive(data.master.isAllStageClear);					// clear
        sld.GetObject(2).SetActive(false);											// ranking

        // コンティニューフラグが付いたステージがあったらコンティニューアイコン表示
        sld.GetObject(5).SetActive(
            data.levels.Any(_stage => _stage.continue_flag > 0 ? true: false)

            );
        // The continue mark is lit when any loaded level has a continue flag. If the levels are
        // not loaded yet, Any is false.
        sld.GetObject(6).SetActive(false);											// search
        // サブストーリーのタイマー
        info.timeObj = sld.GetObject(4);
        // The timer object and its label are stored so the refresh loop can update or hide them.
        info.timeTxt = sld.GetTimeScheduleLabel();
        if (data.master.event_close_time_view_flag == 1) {
            info.timeTxt.text = ServerClient.Instance.GetEndTimeString(data.master.event_close_at);
        } else {
            info.timeObj.SetActive(false);
        }
        setMasterTimeEventIcon(ev, data, info.icon_list);

        info.obj = ev;
        currentMasterBannerList.Add(info);
    }

    /// <summary>
    /// サブストーリーレベル選択
    /// </summary>
    private void UpdateSubstoryLevelSelect() {
        // Mirrors UpdateLevelSelect for substory levels: build, refresh AP, then periodic time
        // checks.
        switch (SubSeq) {
        case 0:     // 初期化
            InitSubstoryLevelSelect();
            break;
        case 1:		// AP 残量確認
            ServerClient.Instance.Request(ServerClient.SEQ.AP_UPDATE);
            SubSeq++;
            break;
        case 2:
            ServerClient sc = ServerClient.Instance;
            if (sc.IsBusy() || sc.IsError() || SCAPI_ApUpdate.Data.RESULT == 0) {
                return;
            }
            SubSeq++;
            break;
        case 3:     // ステージリスト更新
            long now = ServerClient.Instance.ServerTime;
            long sa = now - level_check_time;
            if (sa > request_check_time) { // 一定時間以上経過しているなら確認作業を行う
                // 今表示されていたマスターの終了フラグが立っていたらエントリーから抜ける。
                EventInfo einfo = m_substoryEvents[selectStage];
                // A closed substory sends the player home through the stage-info popup, like the
                // other modes.
                if (ServerClient.Instance.IsTimeOver(einfo.master.event_close_at)) {
					callPopup((int)POPUP_ID.UPDATE_STAGE_INFO);
                    return;
                }
                checkLevelTimeEvent(einfo, currentLevelBannerList);
                level_check_time = now;
            }
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// サブストーリーレベル選択の初期化
    /// </summary>
    private void InitSubstoryLevelSelect() {
        // Substory levels use their own menu, which is checked before building.
        if ( !isScreen(SceneTag.SUBSTORY_LEVEL_SELECT)) {
            return;
        }
        GameObject back = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SUBSTORY_LEVEL];
        MenuLevelParts parts = back.GetComponent<MenuLevelParts>();
        ButtonObject button = parts.m_backButton;
        if (button != null) {
            button.callBack = callBackToMasterSelect;
            button.enableBack();
        }
        // selectStage must index m_substoryEvents, which the substory callbacks ensure through
        // getSpecialType.
        EventInfo einfo = m_substoryEvents[selectStage];

        bool viewReward = ( einfo.master.banner_info_enable > 0);
        parts.m_rewardObject.SetActive( viewReward);
        if( viewReward ) {
            if( !string.IsNullOrEmpty(einfo.master.banner_info_url) ) {
                WebFileManager.Instance.Texture(back, "btn_reward_check/bone/btn_reward_mat", einfo.master.banner_info_url, WebFileManager.TYPE.BANNER);
            }
            button = parts.m_rewardButton;
            if (button != null) {
                button.callBack = callBackOpenDetailPopup;
            }
            if( einfo.master.unlock_key_flag != 0 ) {
                parts.m_rewardWidget.SetDimensions( 500, (int)(parts.m_rewardWidget.drawingDimensions.y*-2f));
                parts.m_rewardCollider.size = new Vector3(500f,parts.m_rewardCollider.size.y,parts.m_rewardCollider.size.z);
            }
        }
        // 回想イベントの開放予定があるかどうか
        List<int> all = einfo.levels.Select( (_level)=>{ return _level.stage_id;}).ToList();
        // As on the term screen, the master id is checked first for a pending recollection.
        all.Insert(0,einfo.master.id);
        if( all.Any( (_stageId)=>{ return EventManager.Instance.Start("dive_special", _stageId, 0, 0, false, null); })) {
            button = parts.m_recollectionButton;
            if (button != null) {
                button.callBack = callBackToSubstoryRecollectionSelect;
            }
        } else {
            parts.m_recollectionObject.SetActive(false);
            if( viewReward ) {
                Transform bone = parts.m_rewardBoneObject;
                bone.localPosition = new Vector3(0f, bone.localPosition.y, bone.localPosition.z);
            }
        }

        MenuUtil.LabelText(back, "title/subtitle", einfo.master.title);
        MenuUtil.LabelText(back, "title/subject", einfo.master.sub_title);

        // ステージリスト
        currentLevelBannerList.Clear();
        for (int i = 0; i < einfo.levels.Count; i++) {
            SetSubstoryLevelList(parts.m_scrollObject, einfo, i);
        }
        if( einfo.master.unlock_key_flag == 0 && parts.m_scrollView.shouldMoveVertically ) {
            var stage = einfo.levels.Select((_value,_index)=>{return new {_value = _value, _index = _index};}).FirstOrDefault(_stage=>(_stage._value.clearCount!=0));
            if( stage == null ) { // クリア済みのステージがない
                parts.m_scrollView.SetDragAmount(0f,1f,false);
            } else if( stage._index != 0 ) { // 一番最初じゃない
                // Scrolls in proportion to the first cleared row. For example, a first clear at
                // index 3 of 10 levels sets a drag amount of 0.3.
                parts.m_scrollView.SetDragAmount(0f, (float)stage._index / einfo.levels.Count, false);
            }
        }
        selectLevel = 0;
        SubSeq++;
    }

	private void SetSubstoryLevelList( GameObject parent, EventInfo eventInfo, int index) {
        BannerData data = new BannerData();
        GameObject lvl = NGUITools.AddChild(parent, levelListObj);
        SpecialListDifficulty sld = lvl.GetComponent<SpecialListDifficulty>();
        // Substory rows open only on the server's isStageUnlock flag; clear counts are not
        // consulted.
        bool isOpen = eventInfo.levels[index].isStageUnlock;
        sld.SetPosition(new Vector3(grid_sx, grid_sy + (index * grid_dy), 0f));
        ButtonObject button = lvl.GetComponent<ButtonObject>();
        if (button != null) {
            if( isOpen ) {
				sld.SetButton(callBackToBriefing, index);
            } else {	//条件あり
				GameObject goProgress = MenuUtil.Active(lvl, "condition_progress", true);
				UISprite goProgressSprite = goProgress.GetComponent<UISprite>();
				// The gauge shows the share of conditions met. For example, 2 of 3 met fills
				// 0.667.
				goProgressSprite.fillAmount = (float)eventInfo.levels[index].stageUnlockConditionStatus.Count(s => s.cond_clear) / eventInfo.levels[index].stageUnlockConditionStatus.Count;
				
				MenuUtil.Active(lvl, "conditions", true);
				
				sld.SetButton((_dummy1,_dummy2) => {
					GameObject mask = NGUITools.AddChild(gameObject, m_conditionPopupObject);
					MenuUtil.SetBool(mask,null,"switch",true);
					m_conditionPopup = mask.GetComponent<RailMap.ConditionPopup>();
					m_conditionPopup.SetLevelCondition(eventInfo.levels[index].stage_id);
					
					// m_backSeq is not set here; the substory popup case in Update returns through
					// SUBSTORY_BACK_TO_LEVEL instead.
					Seq = SEQ.SUBSTORY_CONDITION_POPUP;
					SoundManager.Instance.PlaySE_ButtonSysNG();
				}, 0);
			}
        }

        EventStageLevelData levelData = eventInfo.levels[index];
        // 各要素
        sld.GetObject(0).SetActive((levelData.playCount == 0) ? true : false);            // 未プレイ
        // Locked rows show both the lock and key slots.
        sld.GetObject(1).SetActive((levelData.clearCount > 0) ? true : false);   // クリア回数
        sld.GetObject(2).SetActive((levelData.continue_flag > 0) ? true : false);  // コンティニューフラグ
        sld.GetObject(3).SetActive(!isOpen);		// ロック
        sld.GetObject(4).SetActive(!isOpen);		// 鍵ロック
        if (levelData.banner != null) {
            WebFileManager.Instance.Texture(lvl, "banner_base", levelData.banner, WebFileManager.TYPE.BANNER);
        }
        setTimeEventIcon(lvl, levelData, data.icon_list);

        sld.SetAPText(string.Format(MessageData.Instance.Get("menu", "ss_cost_ap"), levelData.use_ap));

        data.obj = lvl;
        currentLevelBannerList.Add(data);
    }



    private void InitScReq() {
        // Sends the request for the current SC_REQ state. The list-based requests read the entry
        // at selectStage, so it must be valid for that list.
        switch (Seq) {
        case SEQ.SC_REQ_AP_HEAL:	// AP追加購入
            ServerClient.Instance.Request(ServerClient.SEQ.SHOP_AP);
            break;
        case SEQ.SC_REQ_AP_HEAL_ITEM:	// AP追加購入
            // Uses one of item 1001, then refreshes AP in the same step. The item must be held,
            // which the AP_EMPTY action checked.
            SaveData.ItemInfo item = SaveData.FindItem( 1001);
            ServerClient.Instance.Request(ServerClient.SEQ.ITEM_USE, item.ID, 1);
            ServerClient.Instance.Request(ServerClient.SEQ.AP_UPDATE);
            break;
        case SEQ.SC_REQ_DFRAME:	// ダイバー枠購入
            ServerClient.Instance.Request(ServerClient.SEQ.SHOP_DIVER_WAKU);
            break;
        case SEQ.SC_REQ_KEY_ITEM:	// 鍵購入
            // The key purchase always takes its shop item from m_termEvents at selectStage.
            int shopID = m_termEvents[ selectStage].master.unlock_key_shop_item_id;
            ServerClient.Instance.Request(ServerClient.SEQ.SHOP_ITEM, shopID);
            break;
        case SEQ.SC_REQ_TERM_MASTER_UPDATE:
            ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_TERM_MASTER_GET, (int)TermStageType.Normal);	// 常設マスターを取得
            break;
        case SEQ.SC_REQ_TERM_LEVEL_UPDATE:
            EventMasterData mater = m_termEvents[selectStage].master;
            // Term-family level requests need both the schedule id and the master id.
            ServerClient.Instance.Request(ServerClient.SEQ.EVENT_STAGELEVEL_LIST_TERM, mater.schedule_master_id, mater.id); // ステージリスト
            break;
        case SEQ.SC_REQ_WEEK_MASTER_UPDATE:
            ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_WEEK_MASTER_GET);	// 週替わりマスター
            break;
        case SEQ.SC_REQ_WEEK_LEVEL_UPDATE:
            ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_WEEK_LEVEL_GET, m_weekEvents[selectStage].master.id); // 週替りステージリスト
            break;
        case SEQ.SC_REQ_KEY_LOCK_MASTER_UPDATE:
            ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_TERM_MASTER_GET, (int)TermStageType.KeyLocked);	// 鍵開放マスターを取得
            break;
        case SEQ.SC_REQ_KEY_LOCK_LEVEL_UPDATE:
            EventMasterData mater_key_lock = m_keyLockEvents[selectStage].master;
            ServerClient.Instance.Request(ServerClient.SEQ.EVENT_STAGELEVEL_LIST_TERM, mater_key_lock.schedule_master_id, mater_key_lock.id); // ステージリスト
            break;
        case SEQ.SC_REQ_SUBSTORY_MASTER_UPDATE:
            ServerClient.Instance.Request(ServerClient.SEQ.SUBSTORY_MASTER_GET);	// サブストーリーマスターを取得
            break;
        case SEQ.SC_REQ_SUBSTORY_LEVEL_UPDATE:
            var _data = m_substoryEvents[selectStage].master;
            ServerClient.Instance.Request(ServerClient.SEQ.SUBSTORY_GRADE_LIST, _data.id);
            break;
        case SEQ.SC_REQ_CHALLENGE_MASTER_UPDATE:
            ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_TERM_MASTER_GET, (int)TermStageType.Challenge);	// チャレンジマスターを取得
            break;
        case SEQ.SC_REQ_CHALLENGE_LEVEL_UPDATE:
            EventMasterData mater_challenge = m_challengeEvents[selectStage].master;
            ServerClient.Instance.Request(ServerClient.SEQ.EVENT_STAGELEVEL_LIST_TERM, mater_challenge.schedule_master_id, mater_challenge.id); // ステージリスト
            break;
        default:

            break;
        }
        // Advances to step 1 even for states without a request, so step 1 always runs next.
        SubSeq++;
    }


	/// <summary>
	/// サーバー通信の更新
	/// </summary>
	private void UpdateScReq() {
		// Step 0 locks input and sends the request. Step 1 waits for the server, reads or builds
		// the result, then routes to a screen or popup on a RESULT of 1 and to the network error
		// popup otherwise.
		switch (SubSeq) {
		case 0:
			Menu.Instance.IsLock = true;
			InitScReq();
			break;
		case 1:
			// Nothing is read until the server is idle, so the API data is complete before the
			// list builders run.
			if (ServerClient.Instance.IsBusy() == false) {
				int result = 0;
				switch( Seq) {
				case SEQ.SC_REQ_AP_HEAL:			// AP回復
					result = SCAPI_ShopAP.Data.RESULT;
					break;
				case SEQ.SC_REQ_DFRAME:				// ダイバー枠購入
					result = SCAPI_ShopDiverWaku.Data.RESULT;
					break;
				case SEQ.SC_REQ_AP_HEAL_ITEM:		// AP回復
				case SEQ.SC_REQ_KEY_ITEM:			// 鍵購入
					result = SCAPI_ShopItem.Data.RESULT;
					break;
				case SEQ.SC_REQ_TERM_MASTER_UPDATE:
				case SEQ.SC_REQ_KEY_LOCK_MASTER_UPDATE:
				case SEQ.SC_REQ_CHALLENGE_MASTER_UPDATE:
					result = SCAPI_TermEventStageMaster.Data.RESULT;
					break;
				case SEQ.SC_REQ_TERM_LEVEL_UPDATE:
					// The level builders both fill the list and return the API result, so a failed
					// response leaves the list empty and shows the error.
					result = SetTermLevelList(m_termEvents[selectStage]);
					break;
				case SEQ.SC_REQ_WEEK_MASTER_UPDATE:
					// The week master list is built before the result is checked. On a failed
					// response, SetWeekMaster adds entries only if the API list has any.
					SetWeekMaster();
					result = SCAPI_WeekEventStageMaster.Data.RESULT;
					break;
				case SEQ.SC_REQ_WEEK_LEVEL_UPDATE:
					result = SetWeekLevelList(m_weekEvents[selectStage]);
					break;
				case SEQ.SC_REQ_KEY_LOCK_LEVEL_UPDATE:
					result = SetTermLevelList(m_keyLockEvents[selectStage]);
					break;
				case SEQ.SC_REQ_SUBSTORY_MASTER_UPDATE:
					result = SCAPI_SubstoryStageMasterList.Data.RESULT;
					break;
				case SEQ.SC_REQ_SUBSTORY_LEVEL_UPDATE:
					result = SetSubstoryLevelAPIResult(m_substoryEvents[selectStage]);
					break;
				case SEQ.SC_REQ_CHALLENGE_LEVEL_UPDATE:
					result = SetTermLevelList(m_challengeEvents[selectStage]);
					break;
				default:
					break;
				}
				// Only the exact value 1 counts as success; any other value shows the network
				// error popup.
				if( result == 1 ) {
					switch( Seq) {
					case SEQ.SC_REQ_DFRAME:
						callPopup((int)POPUP_ID.CARD_FRAME_BUY_OK);
						break;
					case SEQ.SC_REQ_AP_HEAL:
					case SEQ.SC_REQ_AP_HEAL_ITEM:
						callPopup((int)POPUP_ID.AP_HEAL_OK);
						break;
					case SEQ.SC_REQ_KEY_ITEM:
						// After a key purchase the term masters are requested again through the
						// SC_REQ flow, and SetEventMaster runs on that success.
						ChangeScreen(SceneTag.REQUEST_TERM_MASTER_UPDATE);
						break;
					case SEQ.SC_REQ_TERM_MASTER_UPDATE:
						// SetEventMaster fills only an empty list, so after a master reload the
						// cached entries stay unless the list was empty.
						SetEventMaster(m_termEvents);
						ChangeScreen(SceneTag.TERM_MASTER_SELECT);
						break;
					case SEQ.SC_REQ_TERM_LEVEL_UPDATE: {
							EventInfo term = m_termEvents[ selectStage];
							if( 0 < term.levels.Count ) {
								// Levels are sorted by descending grade before display; the
								// setLevelList open rule depends on this order.
								term.levels.Sort( compareLevel);
							}
							// When the player came back from recollections, the recollection
							// screen opens again instead of the level list.
							ChangeScreen( MenuSpecialRecollection.isBackRecollections ? SceneTag.TERM_RECOLLECTION : SceneTag.TERM_LEVEL_SELECT);
						}
						break;
					case SEQ.SC_REQ_WEEK_MASTER_UPDATE:
						ChangeScreen(SceneTag.WEEK_MASTER_SELECT);
						break;
					case SEQ.SC_REQ_WEEK_LEVEL_UPDATE:
						ChangeScreen(SceneTag.WEEK_LEVEL_SELECT);
						break;
					case SEQ.SC_REQ_KEY_LOCK_MASTER_UPDATE:
						SetEventMaster(m_keyLockEvents);
						ChangeScreen(SceneTag.KEY_LOCK_MASTER_SELECT);
						break;
					case SEQ.SC_REQ_KEY_LOCK_LEVEL_UPDATE:
						ChangeScreen(SceneTag.KEY_LOCK_LEVEL_SELECT);
						break;
					case SEQ.SC_REQ_SUBSTORY_MASTER_UPDATE:
						SetSubstoryMasterAPIResult();
						ChangeScreen(SceneTag.SUBSTORY_MASTER_SELECT);
						break;
					case SEQ.SC_REQ_SUBSTORY_LEVEL_UPDATE:
						var _data = m_substoryEvents[selectStage];
						if( 0 < _data.levels.Count ) {
							_data.levels.Sort( compareLevel);
						}
						ChangeScreen( MenuSpecialRecollection.isBackRecollections ? SceneTag.SUBSTORY_RECOLLECTION : SceneTag.SUBSTORY_LEVEL_SELECT);
						break;
					case SEQ.SC_REQ_CHALLENGE_MASTER_UPDATE:
						SetEventMaster(m_challengeEvents);
						ChangeScreen(SceneTag.CHALLENGE_MASTER_SELECT);
						break;
					case SEQ.SC_REQ_CHALLENGE_LEVEL_UPDATE:
						EventInfo challenge = m_challengeEvents[ selectStage];
						if( 0 < challenge.levels.Count ) {
							challenge.levels.Sort( compareLevel);
						}
						ChangeScreen( MenuSpecialRecollection.isBackRecollections ? SceneTag.CHALLENGE_RECOLLECTION : SceneTag.CHALLENGE_LEVEL_SELECT);
						break;
					default:
						break;
					}
				} else {
					// On failure, the popup actions return to the level screen saved in m_backSeq.
					callPopup((int)POPUP_ID.NETWORK_ERROR);
				}
				// Input is unlocked after routing. A popup opened here locks it again on its first
				// frame.
				Menu.Instance.IsLock = false;
			}
			break;
		// Nothing in step 1 advances SubSeq to this step; it is an idle step.
		case 2:

			break;
		default:

			break;
		}
	}

	/// <summary>
	/// ポイントリワードボタン処理
	/// </summary>
	private void callBackPointReward(int a, int __) {
		// Saves the selected event to the global parameters, then opens the reward menu on tab 2
		// and ends this state machine.
		List<EventInfo> specials = GetEventList();
		EventInfo data = specials[selectStage];
		setStageInfo(data);
		
		SingletonMonoBehaviour<GlobalParamObject>.Instance.RewardTab = 2;
		Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_REWARD, 
		                            false, 
		                            20,
		                            null);
		
		// END stops further Update work here while the other menu takes over.
		SetSeqence( SEQ.END);
		SoundManager.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// ランキング一覧ボタン処理
	/// </summary>
	private void callBackRankingDetailBtn(int a, int __) {
		List<EventInfo> specials = GetEventList();
		EventInfo data = specials[selectStage];
		setStageInfo(data);
		
		// Challenge events open their own ranking menu; the others open the special ranking menu
		// with tab 1 selected.
		if( getSpecialType() == SpecialType.CHALLENGE) {
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_CHALLENGE_INDIVIDUAL, 
			                            false, 
			                            20,
			                            null);
		}else{
			SingletonMonoBehaviour<GlobalParamObject>.Instance.RewardTab = 1;
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_INDIVIDUAL, 
			                            false, 
			                            20,
			                            null);
		}
		
		SetSeqence( SEQ.END);
		SoundManager.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>ポップアップのボタン</summary>
	private void callBackPopup(int a, int param) {
		// Taps are ignored during menu transitions and during the post-tap wait, so the choice
		// cannot be changed twice.
		if (Menu.MenuSubRoot.IsMoveMenu()) {
			return;
		}
		if( Seq == SEQ.WAITE ) {
			return;
		}
		// The index stored here decides which actionButton runs in UpdatePopup.
		ErrorSelect = param;
		Menu.MenuSubRoot.ClosePopup();
		// Seq is POPUP at this point, so the wait returns to POPUP. SubSeq is then raised to 2,
		// the step that runs the action.
		SetWait(Seq);
		SubSeq++;
		SoundManager.Instance.PlaySE("Menu",2);
	}

	/// <summary>タイトルに戻る</summary>
	private void callBackToHome(int a, int __) {
		// Every button callback below starts with the same two guards, so taps during transitions
		// or waits have no effect.
		if( Menu.MenuSubRoot.IsMoveMenu() ) {
			return;
		}
		if( Seq == SEQ.WAITE ) {
			return;
		}
		ChangeScreen(SceneTag.BACK_TO_HOME);
		SoundManager.Instance.PlaySE_ButtonSysNG();
	}

	/// <summary>スペシャルクエストのトップに戻る</summary>
	private void callBackToSpecialTop(int a, int __) {
		if( Menu.MenuSubRoot.IsMoveMenu() ) {
			return;
		}
		if( Seq == SEQ.WAITE ) {
			return;
		}
		ChangeScreen(SceneTag.SPECIAL_TOP);
		SoundManager.Instance.PlaySE_ButtonSysNG();
	}

	/// <summary>回想ステージ一覧を開く</summary>
	private void callBackToRecollection(int a, int __) {
		// Challenge has its own recollection sequence; every other mode uses the term
		// recollection.
		if( Menu.MenuSubRoot.IsMoveMenu() ) {
			return;
		}
		if( Seq == SEQ.WAITE ) {
			return;
		}
		SoundManager.Instance.PlaySE_ButtonSysOK();
		if( getSpecialType() == SpecialType.CHALLENGE ) {
			ChangeScreen(SceneTag.CHALLENGE_RECOLLECTION);
		} else {
			ChangeScreen(SceneTag.TERM_RECOLLECTION);
		}
	}

	/// <summary>サブストーリー回想選択を開く</summary>
	private void callBackToSubstoryRecollectionSelect(int a, int __)
	{
		if( Menu.MenuSubRoot.IsMoveMenu() ) {
			return;
		}
		if( Seq == SEQ.WAITE ) {
			return;
		}
		ChangeScreen(SceneTag.SUBSTORY_RECOLLECTION);
		SoundManager.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>ボタンの状態からステージ選択に遷移する</summary>
	private void callBackToLevelSelect(int a, int _id) {
		if( Menu.MenuSubRoot.IsMoveMenu() ) {
			return;
		}
		if( Seq == SEQ.WAITE ) {
			return;
		}
		// The tapped index is checked against the current list, and an out-of-range index is
		// logged and ignored.
		List<EventInfo> specials = GetEventList();
		// Negative indexes and indexes past the end are rejected, for example 5 on a list of 3.
		if( _id < 0 || _id >= specials.Count) {
			Debug.LogError("@@ ERROR selectStage:" + _id +">" + specials.Count);
			return;
		}
		selectStage = _id;
		switch( getSpecialType() ) {
		case SpecialType.WEEK:
			ChangeScreen(SceneTag.REQUEST_WEEK_LEVEL_UPDATE);
			break;
		case SpecialType.KEY:
			ChangeScreen(SceneTag.REQUEST_KEY_LOCK_LEVEL_UPDATE);
			break;
		case SpecialType.SUBSTORY:
			ChangeScreen(SceneTag.REQUEST_SUBSTORY_LEVEL_UPDATE);
			break;
		case SpecialType.CHALLENGE:
			ChangeScreen(SceneTag.REQUEST_CHALLENGE_LEVEL_UPDATE);
			break;
		default:
			ChangeScreen(SceneTag.REQUEST_TERM_LEVEL_UPDATE);
			break;
		}
		SoundManager.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>ステージ選択からマスター選択に遷移する</summary>
	private void callBackToMasterSelect(int a, int __) {
		if( Menu.MenuSubRoot.IsMoveMenu() ) {
			return;
		}
		if( Seq == SEQ.WAITE ) {
			return;
		}
		// Maps each level sequence to its master screen; term is the fallback.
		switch( Seq ) {
		case SEQ.KEY_LOCK_LEVEL_SELECT:
			ChangeScreen(SceneTag.KEY_LOCK_MASTER_SELECT);
			break;
		case SEQ.WEEK_LEVEL_SELECT:
			ChangeScreen(SceneTag.WEEK_MASTER_SELECT);
			break;
		case SEQ.SUBSTORY_LEVEL_SELECT:
			ChangeScreen(SceneTag.SUBSTORY_MASTER_SELECT);
			break;
		case SEQ.CHALLENGE_LEVEL_SELECT:
			ChangeScreen(SceneTag.CHALLENGE_MASTER_SELECT);
			break;
		default:
			ChangeScreen(SceneTag.TERM_MASTER_SELECT);
			break;
		}
		SoundManager.Instance.PlaySE_ButtonSysNG();
	}

	/// <summary>ボタンからWEBナビゲートする</summary>
	private void callBackOpenDetailPopup(int a, int __) {
		if( Menu.MenuSubRoot.IsMoveMenu() ) {
			return;
		}
		if( Seq == SEQ.WAITE ) {
			return;
		}
		List<EventInfo> specials = GetEventList();
		EventInfo data = specials[selectStage];
		// The detail link opens only when the event enables it and a link URL exists.
		if (data.master.banner_info_enable > 0 &&
			! string.IsNullOrEmpty(data.master.banner_info_link_url)) {
			Menu.MenuSubRoot.OpenPopup(15, data.master.banner_info_link_url, true);
			SoundManager.Instance.PlaySE_ButtonSysOK();
		}
	}

	/// <summary>ボタンからブリーフィングに遷移する</summary>
	private void callBackToBriefing(int a, int _id) {
		if( Menu.MenuSubRoot.IsMoveMenu() ) {
			return;
		}
		if( Seq == SEQ.WAITE ) {
			return;
		}
		// Runs the stage entry checks in order: AP over the cap, too many divers, the custom-skill
		// limit, then current AP. Each failing popup saves m_backSeq so it can return.
		List<EventInfo> specials = GetEventList();
		EventInfo data = specials[selectStage];
		selectLevel = _id;
		// The cap is apMax at full AP and otherwise ap + apMax, which allows for AP above the
		// maximum. For example, ap 100 of 100 gives 100, so a 120-AP level shows COST_APMAX_OVER.
		int player_ap = ( SaveData.Data.ap == SaveData.Data.apMax) ? SaveData.Data.apMax : SaveData.Data.ap + SaveData.Data.apMax;
		if( ( data.levels[ _id].use_ap > player_ap) ) {		// 一時的に上限値以上状態もある
			// The level screen is saved so the popup's back action returns to it.
			m_backSeq = Seq;
			callPopup((int)POPUP_ID.COST_APMAX_OVER);
		} else if( SaveData.IsCardMax(true) ) {	// ダイバー所持数オーバー
			m_backSeq = Seq;
			callPopup((int)POPUP_ID.CARD_OVER);
		} else {
			// This check returns without the final sound, and the factory popup handles the rest.
			if (SaveData.IsCustomSkillItemMax()) {
				//カスタムスキルアイテム所持数がMAXで更新対象カスタムスキルアイテムがなければ更新不可
                PopupFactory.PopupCustomSkillMax(null);
				return;
			}
			// When AP is short it picks between two popups. AP already above apMax yet still too
			// low counts as over the cap; otherwise the player is offered AP recovery.
			if( data.levels[_id].use_ap > SaveData.Data.ap ) {
				m_backSeq = Seq;
				if (SaveData.Data.ap > SaveData.Data.apMax) {
					callPopup((int)POPUP_ID.COST_APMAX_OVER);
				}
				else { 
					callPopup((int)POPUP_ID.AP_EMPTY);
				}
			} else {
				setStageInfo(data);
				// The header is hidden just before the briefing menu opens.
				Menu.Instance.ActiveHeader(false);
				ChangeScreen(SceneTag.GO_TO_BRIEFING);
			}
		}
		SoundManager.Instance.PlaySE_ButtonSysOK();
	}

	private void setStageInfo(EventInfo info) {
		// Copies the selected event and level into GlobalParamObject. Both selectStage's list and
		// selectLevel must be valid, because every level field is read by index.
		m_global.SpecialStageType = info.master.master_type;
		m_global.GameCleard = false;
		m_global.ScheduleMasterID = info.master.schedule_master_id;
		// EventMasterID is taken from the level's stage_master_id, not from the master id.
		// SetReturnDatas later matches it against master.id.
		m_global.EventMasterID = info.levels[ selectLevel].stage_master_id;
		m_global.EventStageID = info.levels[ selectLevel].stage_id;
		m_global.EventStageName = info.levels[ selectLevel].ai;
		m_global.EventClearCount = info.levels[ selectLevel].clearCount;
		// The server flag marks levels where continuing is not allowed, so it is inverted. For
		// example, flag 1 sets GameContinueEnable to false.
		m_global.GameContinueEnable = ( info.levels[ selectLevel].continue_flag > 0) ? false : true;		// フラグが立っているとコンティニュー不可のフラグなので、falseに。
		
		m_global.EventTitle = info.master.title;
		m_global.EventSubTitle = info.master.sub_title;
		m_global.ScoreRankingFlag = info.master.score_ranking_flag;
		m_global.PointRankingFlag = info.master.point_ranking_flag;
		m_global.PointRewardFlag = info.master.point_reward_flag;
		// isResult is true only in the result phase while the ranking is still being tallied
		// (status 2).
		m_global.isResult = (info.master.play_state == PLAY_STATE.TYPE_RESULT && 2 == info.master.ranking_fix_status);
		m_global.RankingStartAt = info.master.event_start_at;
		// Result and ended phases use the entry end as the ranking end; earlier phases use
		// event_close_at.
		m_global.RankingEndAt = (2 <= (int)info.master.play_state) ? info.master.event_entry_end : info.master.event_close_at;

		// A fresh StageInfo is attached to the shared event stage entry, and its reward is cleared
		// for later setup.
		m_global.stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.EventStage;
		MapData.StageInfo si = new MapData.StageInfo();
		m_global.stageInfo.info = si;
		m_global.stageInfo.reward = null;	// 最初は報酬クリア 中で設定する
		si.chapter_title = info.levels[ selectLevel].title;
		si.stage_name = info.levels[ selectLevel].sub_title;
		si.use_ap = info.levels[ selectLevel].use_ap;
		si.continue_cost = info.levels[ selectLevel].continue_cost;
		// The term subtype is recorded for the return trip; week and substory leave it unchanged.
		switch(getSpecialType()) {
		case SpecialType.TERM:
			m_global.TermStageType = TermStageType.Normal;
			break;
		case SpecialType.KEY:
			m_global.TermStageType = TermStageType.KeyLocked;
			break;
		case SpecialType.CHALLENGE:
			m_global.TermStageType = TermStageType.Challenge;
			break;
		default:
			break;
		}
		// Attribute codes 0 to 4 map to fixed elements, and any other code maps to LIFE.
		switch (info.levels[ selectLevel].stage_attribution) {
		case 0:		si.stage_attribution = ELEMENT.WHITE; break;
		case 1:		si.stage_attribution = ELEMENT.RED;   break;
		case 2:		si.stage_attribution = ELEMENT.BLUE;  break;
		case 3:		si.stage_attribution = ELEMENT.GREEN; break;
		case 4:		si.stage_attribution = ELEMENT.PURPLE; break;
		default:	si.stage_attribution = ELEMENT.LIFE;  break;
		}
		si.hidden_stage_attribution_flag = (info.levels[ selectLevel].hidden_stage_attribution_flag == 1) ? true : false;
	}

	/// <summary>
	/// 待機する。
	/// </summary>
	/// <param name="nextSeq">戻ってくるシーケンス</param>
	/// <param name="Count">待つフレーム</param>
	void SetWait(SEQ nextSeq, int Count = 20) {
		// The current Seq is replaced by WAITE; Update restores nextSeq after Count+1 frames.
		// ChangeScreen and the callbacks ignore input during this time.
		WaitCount = Count;
		BackSeq = nextSeq; // 戻ってくるシーケンス
		Seq = SEQ.WAITE;
	}

	/// <summary>シーケンスセット</summary>
	void SetSeqence( SEQ seqence, int subSeqence = 0) {
		// Every screen change resets SubSeq, to 0 by default, so the new screen's init runs again.
		Seq = seqence;
		SubSeq = subSeqence;
       // The background animator gets the raw SEQ number, including the negative values and END.
       Menu.MenuSubRoot.SetMenuBGAnimator_state_in_menu((int)seqence);
	}

	/// <summary>ページ移動</summary>
	public void ChangeScreen( SceneTag tag, int wait = 20) {
		// Calls are ignored during WAITE, so a popup action cannot switch screens until the wait
		// ends.
		if( Seq == SEQ.WAITE ) {
			return;
		}
		switch (tag) {
		case SceneTag.SPECIAL_TOP:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_TOP, false, 20, null);
			SetSeqence(SEQ.TOP);
			break;
		case SceneTag.TERM_MASTER_SELECT:
			// Only the term and challenge master screens use the caller's wait value; the others
			// always pass 20.
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_MASTER, false, wait, null);
			SetSeqence(SEQ.TERM_MASTER_SELECT);
			break;
		case SceneTag.TERM_LEVEL_SELECT:
			// Term, substory and challenge level screens go through OpeningEventCheck, which may
			// play an opening scenario first.
			OpeningEventCheck(m_termEvents[selectStage], StageType.Term, SEQ.TERM_LEVEL_SELECT, SUB_MENU.MENU_SPECIAL_LEVEL);
			break;
		case SceneTag.TERM_BACK_TO_LEVEL:
			// Back-to-level tags change only the sequence, at step 1; the level UI that is already
			// built stays in place.
			SetSeqence(SEQ.TERM_LEVEL_SELECT, 1);
			break;
		case SceneTag.TERM_RECOLLECTION:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_RECOLLECTION, false, 20, null);
			SetSeqence(SEQ.TERM_RECOLLECTION);
			break;
		case SceneTag.WEEK_MASTER_SELECT:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_MASTER, false, 20, null);
			SetSeqence(SEQ.WEEK_MASTER_SELECT);
			break;
		case SceneTag.WEEK_LEVEL_SELECT:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_LEVEL, false, 20, null);
			SetSeqence(SEQ.WEEK_LEVEL_SELECT);
			break;
		case SceneTag.WEEK_BACK_TO_LEVEL:
			SetSeqence(SEQ.WEEK_LEVEL_SELECT, 1);
			break;
		case SceneTag.KEY_LOCK_MASTER_SELECT:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_MASTER, false, 20, null);
			SetSeqence(SEQ.KEY_LOCK_MASTER_SELECT);
			break;
		case SceneTag.KEY_LOCK_LEVEL_SELECT:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_LEVEL, false, 20, null);
			SetSeqence(SEQ.KEY_LOCK_LEVEL_SELECT);
			break;
		case SceneTag.KEY_LOCK_BACK_TO_LEVEL:
			SetSeqence(SEQ.KEY_LOCK_LEVEL_SELECT, 1);
			break;

		// サブストーリー
		case SceneTag.SUBSTORY_MASTER_SELECT:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SUBSTORY_MASTER, false, 20, null);
			SetSeqence(SEQ.SUBSTORY_MASTER_SELECT);
			break;
		case SceneTag.SUBSTORY_LEVEL_SELECT:
			OpeningEventCheck(m_substoryEvents[selectStage], StageType.Substory, SEQ.SUBSTORY_LEVEL_SELECT, SUB_MENU.MENU_SUBSTORY_LEVEL);
			break;
		case SceneTag.SUBSTORY_BACK_TO_LEVEL:
			SetSeqence(SEQ.SUBSTORY_LEVEL_SELECT, 1);
			break;
		case SceneTag.SUBSTORY_RECOLLECTION:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_RECOLLECTION, false, 20, null);
			SetSeqence(SEQ.SUBSTORY_RECOLLECTION);
			break;
		case SceneTag.CHALLENGE_MASTER_SELECT:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_MASTER, false, wait, null);
			SetSeqence(SEQ.CHALLENGE_MASTER_SELECT);
			break;
		case SceneTag.CHALLENGE_LEVEL_SELECT:
			OpeningEventCheck(m_challengeEvents[selectStage], StageType.Term, SEQ.CHALLENGE_LEVEL_SELECT, SUB_MENU.MENU_SPECIAL_LEVEL, TermStageType.Challenge);
			break;
		case SceneTag.CHALLENGE_BACK_TO_LEVEL:
			SetSeqence(SEQ.CHALLENGE_LEVEL_SELECT, 1);
			break;
		case SceneTag.CHALLENGE_RECOLLECTION:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_RECOLLECTION, false, 20, null);
			SetSeqence(SEQ.CHALLENGE_RECOLLECTION);
			break;

		// SEQ.REQからへの遷移もここで行う
		case SceneTag.REQUEST_AP_HEAL:
			// Request tags only switch to the SC_REQ sequence; UpdateScReq sends the request on
			// the next frame.
			SetSeqence(SEQ.SC_REQ_AP_HEAL);
			break;
		case SceneTag.REQUEST_AP_HEAL_TIME:
			SetSeqence(SEQ.SC_REQ_AP_HEAL_ITEM);
			break;
		case SceneTag.REQUEST_DIVER_FRAME:	// ダイバー枠購入
			SetSeqence(SEQ.SC_REQ_DFRAME);
			break;
		case SceneTag.REQUEST_KEY_ITEM:		// 鍵購入
			SetSeqence(SEQ.SC_REQ_KEY_ITEM);
			break;
		case SceneTag.REQUEST_TERM_MASTER_UPDATE:	// 常設マスターを再取得する
			SetSeqence(SEQ.SC_REQ_TERM_MASTER_UPDATE);
			break;
		case SceneTag.REQUEST_TERM_LEVEL_UPDATE:// レベルリストの再取得をリクエスト
			SetSeqence(SEQ.SC_REQ_TERM_LEVEL_UPDATE);
			break;
		case SceneTag.REQUEST_WEEK_MASTER_UPDATE:// 週替わりイベント情報を再取得
			SetSeqence(SEQ.SC_REQ_WEEK_MASTER_UPDATE);
			break;
		case SceneTag.REQUEST_WEEK_LEVEL_UPDATE:// レベル情報を再取得
			SetSeqence(SEQ.SC_REQ_WEEK_LEVEL_UPDATE);
			break;
		case SceneTag.REQUEST_KEY_LOCK_MASTER_UPDATE:	// 鍵開放マスターを再取得する
			SetSeqence(SEQ.SC_REQ_KEY_LOCK_MASTER_UPDATE);
			break;
		case SceneTag.REQUEST_KEY_LOCK_LEVEL_UPDATE:// レベルリストの再取得をリクエスト
			SetSeqence(SEQ.SC_REQ_KEY_LOCK_LEVEL_UPDATE);
			break;
		case SceneTag.REQUEST_SUBSTORY_MASTER_UPDATE:   // サブストーリー一覧を再取得
			SetSeqence(SEQ.SC_REQ_SUBSTORY_MASTER_UPDATE);
			break;
		case SceneTag.REQUEST_SUBSTORY_LEVEL_UPDATE:   // サブストーリークエスト情報を再取得
			SetSeqence(SEQ.SC_REQ_SUBSTORY_LEVEL_UPDATE);
			break;
		case SceneTag.REQUEST_CHALLENGE_MASTER_UPDATE:	// チャレンジマスターを再取得する
			SetSeqence(SEQ.SC_REQ_CHALLENGE_MASTER_UPDATE);
			break;
		case SceneTag.REQUEST_CHALLENGE_LEVEL_UPDATE:// チャレンジリストの再取得をリクエスト
			SetSeqence(SEQ.SC_REQ_CHALLENGE_LEVEL_UPDATE);
			break;
		
		// 他Menuへの切り替え
		case SceneTag.BACK_TO_HOME:
			// Leaving the special menu ends this state machine with END. The home menu passes true
			// as its second argument, unlike the others.
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_FRONT, true, 20, null);
			SetSeqence(SEQ.END);
			break;
		case SceneTag.GO_TO_SHOP:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SHOP, false, 20, null);
			SetSeqence(SEQ.END);
			break;
		case SceneTag.GO_TO_POWER_UP:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_POWER, false, 20, null);
			SetSeqence(SEQ.END);
			break;
		case SceneTag.GO_TO_DIVER_VIEW:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_DIVER, false, 20, null);
			// The diver screen is told to open in sell mode.
			Menu.Instance.bDiversViewSellMode = true;
			SetSeqence(SEQ.END);
			break;
		case SceneTag.GO_TO_BRIEFING:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_BRIEFING, false, 20, null);
			SetSeqence(SEQ.END);
			break;
		case SceneTag.GO_TO_DREAM_MASTERS:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_DREAM_MASTERS_LIST, false, 20, null);
			SetSeqence(SEQ.END);
			break;
		default:
			break;
		}
	}

	void OpeningEventCheck(EventInfo info, StageType type, SEQ sequence, SUB_MENU menu, TermStageType termType = TermStageType.Normal) {
		// Plays the opening scenario the first time an event that has one is entered, recording
		// the id so it plays only once. Otherwise it opens the level screen normally.
		EventMasterData m = info.master;
		// Both conditions are needed: the id is not yet in the played list and the event has an
		// opening.
		if( SaveData.Data.playedOpeningList.Contains(m.id) == false && info.master.opening_flag ) {
			SaveData.AddPlayedOpeningList( m.id, OPENING_LOG_TIMING.Special);
			m_global.SetReturnTargetQuest( m.schedule_master_id, m.id, m.id, type, termType);	// シナリオ専用
			// The return target is stored first so the menu can come back to this quest after the
			// scenario, and the state machine then ends.
			EventManager.Instance.Start("dive_special", m.id, 0, 0, true, null);
			SetSeqence(SEQ.END);
		} else {
			// The sequence is set before the menu change, so the level init waits for the menu
			// through isScreen.
			SetSeqence(sequence);
			Menu.MenuSubRoot.ChangeMenu((int)menu, false, 20, null);
		}
	}

	/// <summary>
	/// 現在の画面ですか？
	/// </summary>
	bool isScreen(SceneTag tag) {
		// 常設
		switch (tag) {
		// Reports whether the sub-menu for the tag is the active task. The Init methods call this
		// to delay building until their menu is up.
		case SceneTag.SPECIAL_TOP:
			return Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SPECIAL_TOP);
		case SceneTag.TERM_MASTER_SELECT:
			return Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SPECIAL_MASTER);
		case SceneTag.TERM_LEVEL_SELECT:
			return Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SPECIAL_LEVEL);
		case SceneTag.TERM_RECOLLECTION:
			return Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SPECIAL_RECOLLECTION);
		case SceneTag.SUBSTORY_MASTER_SELECT:
			return Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SUBSTORY_MASTER);
		case SceneTag.SUBSTORY_LEVEL_SELECT:
			return Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SUBSTORY_LEVEL);
		// Any other tag checks the NONE menu.
		default:
			return Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.NONE);
		}
	}

	/// <summary>
	/// スペシャルクエストのリストの情報更新
	/// </summary>
	bool checkLevelTimeEvent(EventInfo einfo, BannerData sdata) {
		// イベント時間切れで消えたイベントがあるならtrueを返す
		bool isDisable = false;
		// Marks timed events as inactive once the current time passes their disable time; the base
		// is the day-of-month of RequestedTime. It hides the matching icon when the banner
		// recorded one and returns true if any event expired.
		for (int l = 0; l < einfo.levels.Count; l++) {
			DateTime reqTime = einfo.RequestedTime;
			EventStageLevelData stage = einfo.levels[l];
			foreach (KeyValuePair<int, TimeEventData> pair in stage.tevents) {
				TimeEventData t = pair.Value;
				// 判定
				DateTime local = ServerClient.Instance.GetTimeLocalTime(ServerClient.Instance.ServerTime);
				// Both times are packed as day*10000 + HHMM. For example, day 15 with disable_time
				// 1830 gives 151830, and 18:30 on day 15 gives 151830, so the difference is 0 and
				// the event expires.
				long dueFinal = (reqTime.Day * 10000) + t.disable_time;
				long currnet = (local.Day * 10000) + ( local.Hour * 100) + ( local.Minute);
				// Events already marked inactive are evaluated again and return true each time.
				if ((currnet - dueFinal) >= 0) {
					// 判定時間を超えた
					t.active = false;
					// The AP is reset only when the banner has an icon for the AP event.
					if (sdata.icon_list.Count > 0 && sdata.icon_list.ContainsKey(t.event_id)) {
						GameObject icon = sdata.icon_list[t.event_id];
						if( t.event_id == (int)TIME_EVENT.GOBBLE_UP_AP_DOWN ) {
							stage.use_ap = stage.use_ap_default;
						}
						MenuUtil.Active(icon, null, false);
					}
					isDisable = true;
				}
			}
		}
		return isDisable;
	}

	bool checkLevelTimeEvent(EventInfo einfo, List<BannerData> lists) {
		// イベント時間切れで消えたイベントがあるならtrueを返す
		bool isDisable = false;
		// This is the level-list version: row l's icons are found in lists[l], so the banner list
		// has to follow the level order.
		for (int l = 0; l < einfo.levels.Count; l++) {
			DateTime reqTime = einfo.RequestedTime;
			EventStageLevelData stage = einfo.levels[l];
			foreach (KeyValuePair<int, TimeEventData> pair in stage.tevents) {
				TimeEventData t = pair.Value;
				// 判定
				DateTime local = ServerClient.Instance.GetTimeLocalTime(ServerClient.Instance.ServerTime);
				long dueFinal = (reqTime.Day * 10000) + t.disable_time;
				long currnet = (local.Day * 10000) + ( local.Hour * 100) + ( local.Minute);
				if ((currnet - dueFinal) >= 0) {
					// 判定時間を超えた
					t.active = false;
					// The bounds check guards against a banner list shorter than the level list.
					if (l < lists.Count && lists[l].icon_list.Count > 0 && lists[l].icon_list.ContainsKey(t.event_id)) {
						GameObject icon = lists[l].icon_list[t.event_id];
						if( t.event_id == (int)TIME_EVENT.GOBBLE_UP_AP_DOWN ) {
							stage.use_ap = stage.use_ap_default;
							// The AP label is rewritten on currentLevelBannerList at the same
							// index, showing the default cost once the AP event ends.
							MenuUtil.LabelText( currentLevelBannerList[l].obj, "ap/ap_txt", string.Format(MessageData.Instance.Get("menu", "ss_cost_ap"), stage.use_ap));
						}
						MenuUtil.Active(icon, null, false);
					}
					isDisable = true;
				}
			}
		}
		return isDisable;
	}
}
