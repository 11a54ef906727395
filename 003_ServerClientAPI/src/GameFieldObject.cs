/*
 * Holds the shared state of the puzzle battle field as a scene singleton, and prepares that state
 * when the scene loads. Its fields hold scene objects, combo-gauge widgets, selection lists and
 * many frame-count waits. Each wait is scaled once by the TimeScaleController multiplier when the
 * component is created. Awake looks up cameras, the gem line, UI panels and gauge widgets by name,
 * and stores them for later use. Start first restores any interrupted event from save data, then
 * calls Initialize(false), and may offer a tutorial skip. The manager properties forward to other
 * singleton managers on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Gallerex.Sdk.Util;
using UnityEngine.Events;

//---------------------------------------------------------------
// マッチした数などに応じて、コンボゲージからアビリティ解放
//---------------------------------------------------------------

public partial class GameFieldObject : SingletonMonoBehaviour<GameFieldObject>
{
	// BlockPanel
	private GameObject[] blockPanel = new GameObject[1];
	// WaveObj
	private GameObject battleNum;
	/// <summary>
	/// Awake reads waveRoot, waveTurnRoot, pauseButton, diagram and gemRate, so these inspector
	/// references must be assigned before the scene runs.
	/// </summary>
	[SerializeField]
	private GameObject waveRoot;
	[SerializeField]
	private GameObject waveTurnRoot;
	[SerializeField]
	private GameObject pauseButton;
	private BlockPanelObject blockPanelObj;
	private int blockPanelCounter = 0;
	private bool blockPanelEnable = false;
	private const int c_blockPanelCount = 16;
	private UISprite m_imageSprite;     // コンボ数のイラスト用スプライト
	private GameObject m_imageText;     // コンボ数
	private bool canContinueRec = false;

	// ブロックカメラ
	private Camera cam;
	private Camera camNGUI;

	// コンボ用ブロック数
	public int comboBlockNum;

	private GameFieldParam gp;

	// 敵管理
	public EnemyManager enemy_manager;

	// 敵攻撃管理
	public EnemyAttackManager enemy_atk_manager;

	// 盤面の状態
	[SerializeField]
	private GAME_STATUS m_GameStatus;
	private GAME_STATUS GameStatusNext;
	private int GameWaitCount = 0;

	// ブロックが落ちて止まってから攻撃するまで
	private int GameBlockFallWaitCount = (int)(8f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

	// 攻撃の準備
	private int GameWait_BlockToPlayer = (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	/// <summary>
	/// Each wait is a frame count multiplied by getMulTime and cut down to an int. It is computed
	/// once, in a field initializer before Awake, so later changes to the multiplier have no
	/// effect. Example: 30 × 0.5 gives 15, and 10 × 0.75 = 7.5 becomes 7.
	/// </summary>
	private int GameWait_PlayerChargeEff = (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

	private int GameWait_PlayerChargeNon = (int)(10f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int GameWait_ComboCharge = (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int GameWait_PlayerToEnemyPre = (int)(12f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int GameWait_PlayerToEnemy = (int)(16f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int GameWait_PlayerToEnemyDirect = (int)(90f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int GameWait_PlayerToEnemyDirectCombo = (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

	// 攻撃終了からゲージアニメまで
	private int GameWait_EneAtkEndToEneAtkPre = (int)(10f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	// 攻撃終了から待機まで
	private int GameWait_EneAtkEndToTurnEnd;
	/// <summary>
	/// GameWait_EneAtkEndToTurnEnd, GameWait_BlkChkToInputPre and GameWait_BlkChkToTurnAdd have no
	/// initializer, so they stay 0 until other code assigns them.
	/// </summary>
	private int GameWait_EneAtkEndToWaveEnd = (int)(60f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	
	// ブロックチェックが終了し、InputPreまで
	private int GameWait_BlkChkToInputPre;
	
	// ブロックチェックが終了し、TurnAddまで
	private int GameWait_BlkChkToTurnAdd;

	// スキルが実行されてから魔法スキルにスキルを渡すまで
	private int GameWait_AutoExecSkill = (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	
	// カウントアップのための待ち
	private int GameWait_CountUp = (int)(20f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	
	// 敵が死んだ時の待ち
	private int GameWait_EnemyDead = (int)(60f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	
	// 勝利演出が始まる待ち時間
	private int GameWait_WinWait = (int)(40f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	public float BlockTouchDistL = 45.0f;	// 縦長16:12
	public float BlockTouchDistC = 0.9f;	// 正方形
	public float BlockTouchDistS = 30.0f;	// 5:8以外横長
	public int BlockTouchCancelNum = 3;

	private BlockObject touchObjectOld = null;

	private GemLine gemLine;
	private GemLineMask gemLineMask;

	private bool skillFieldUpdate;

	[SerializeField]
	public BgGrid bgGrid;
	[SerializeField]
	public BgMask bgMask;
	[SerializeField]
	public BgBloom bgBloom;
	[SerializeField]
	public BgRange bgRange;
	[SerializeField]
	public BgImage bgImage;

	private bool isBreakMode;

	/// <summary>
	/// MULTI stands for every element at once, and selListElement below also starts with this
	/// value.
	/// </summary>
	private const ELEMENT GODDESS_ALL_ELEMENT = ELEMENT.MULTI;

	// 各ボス魔法スキル発動演出開始までの時間　プレイヤー側
	private int c_cutInStartTime_Diver = (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	/// <summary>
	/// These cut-in and goddess waits use the same one-time scaling as the battle waits above, so
	/// they are fixed once the component exists.
	/// </summary>
	private int c_cutInStartTime_Enemy = (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

	private int c_cutInGoddessTime = (int)(80f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

	// 敵がいるとき  残りHP　0になったとき、女神スキルが発動するまでの待ち時間
	private int c_goddessAfterWait_EnemyDie = (int)(2f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

	// 敵が生きてる　女神スキルのあと残りHP > 0　プレイヤーのターンが始まるまでの待ち時間
	private int c_goddessDiverAfterWait_EnemyAlive = (int)(13f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

	// 敵が生きてる　女神スキルのあと残りHP > 0　敵のターンが始まるまでの待ち時間
	private int c_goddessEnemyAfterWait_EnemyAlive = (int)(18f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

	// ゲームでおきる様々なイベントをここにまとめる
	public List<GameFieldEvent> gameEvent = new List<GameFieldEvent>();

	/// <summary>
	/// These public lists are shared working state that other code fills and reads. Nothing in
	/// Awake or Start resets them except the breath lists further down.
	/// </summary>
	public List<int> HilightBlocks = new List<int>();

	private int wave_event_start = -1;
	private int wave_event_start_l = -1;
	private int wave_event_end = -1;
	public ComboInfoLists ComboCtx = new ComboInfoLists();
	public List<BlockObject> selList = new List<BlockObject>();
	public List<BlockObject> enemyAttackBlockselList = new List<BlockObject>();

	// すでに選ばれているブロックリスト
	public List<BlockObject> selectedBlocks = new List<BlockObject>();

	private ELEMENT selListElement = ELEMENT.MULTI;
	private List<ELEMENT> ignoreElemList = new List<ELEMENT>();
	private List<DiverObject> maneuverGearEffectUsedDiver = new List<DiverObject>();

	public List<GameObject> numberList = new List<GameObject>();

	private GameObject popup_dcshop;

	private bool b_wave_event;
	private int wave_event_id;
	public bool b_calc_damage_any;	// ライフを含め防御を無視選択　ボム、ロック

	private int lifeGemCount;

	private List<UIWidget> frame_gauge_w = new List<UIWidget>();

	private GameObject count_connect;  // combo_connectに数字を表示する為のemptyオブジェクトです
	private int count_connect_num;
	private Animator m_AnimatorCountConnect;

	private GameObject frame_gauge;
	private Animator m_AnimatorFrameGauge;

	/// <summary>
	/// スキルシャッフル行数（シャッフル消去処理のインデックスに使用）
	/// </summary>
	private int shuffle_row_index;
	/// <summary>
	/// スキルシャッフル消せる個数のトータル
	/// </summary>
	private const int c_shuffle_total_count = 34;
	/// <summary>
	/// スキルシャッフル消せる行数の五行目から上
	/// </summary>
	private const int c_shuffle_row_count = 4;
	public bool b_skill_shuffle;

	// スキルシャッフル盤面（二種類あるので用意）
	private const int c_default_valid_bottom = 0;
	/// <summary>
	/// The two bottom-row constants are the values valid_bottom_index selects between, because the
	/// shuffle board comes in two kinds.
	/// </summary>
	private const int c_goddess_valid_bottom = 1;
	private int valid_bottom_index;

	private bool StartReady = true;
	private int FirstDrawCount = 3;

	// '15/09/07 シャッフルスキル中のタップ対策処理
	/// <summary>
	/// ニードル花津里のようなブロック消去と盤面シャッフルを同時に行うスキルを起動したかどうか。
	/// そのようなスキルを起動した場合、起動後の入力はスキル終了まで受けない様にする必要がある。
	/// そののためのフラグ。
	/// </summary>
	private bool b_used_skill;
	//
	// '16/04/06 ダイバースキルを切り替えたかどうかのフラグです
	//			 ダイバーのターン終了時に、ダイバーのターン開始方法を決定します
	//			 スキルを切り替えた場合は直接女神到着イベントに飛びます
	//
	private bool isDiverSkillCounter;                // ダイバースキルを切り替えたか？

	[HideInInspector]
	public int playBgmID_Now;		// 現在再生しているBGMID
	[HideInInspector]
	public int playBgmID_Prev;		// ストップメッセージを出したときに再生していたBGMID
	[HideInInspector]
	public int playBgmID_Req;		// ストップメッセージを出したときに再生中だったBGM

	private int waitBGM_Count;
	/// <summary>
	/// waitBGM_Count counts up against this 180 limit, and WaitBGM_NextGameStatus holds the state
	/// to use once the BGM wait ends.
	/// </summary>
	private int waitBGM_CountMax = 180;

	private GAME_STATUS WaitBGM_NextGameStatus;

	[SerializeField]
	private GameObject diagram;
	[SerializeField]
	private GameObject gemRate;
	private GameObject wave_turn_num;
	private GameObject wave_turn_count;

	private int lifeChargeDelegateCount;

	/// <summary>
	/// Play data saving starts enabled; savedInCurrentTurn starts false, so the first turn has not
	/// been saved yet.
	/// </summary>
	private bool savePlayData = true;
	private bool savedInCurrentTurn = false;

	// ダイバーのスキルが終了したときの処理
	public System.Action OnDiverSkillEnded;
	public System.Action OnDiverDamaged;

	/// <summary>
	/// These two lists are cleared in Awake, so each time the scene loads it starts without
	/// leftover breath callbacks or parameters.
	/// </summary>
	public List<Action<EnemyAttackMeteo.CreateWitchBreatheParam>> CWBCBList   = new List<Action<EnemyAttackMeteo.CreateWitchBreatheParam>>();
	public List<EnemyAttackMeteo.CreateWitchBreatheParam> CWBPList            = new List<EnemyAttackMeteo.CreateWitchBreatheParam>();

	/// <summary>
	/// A new empty log is made with each instance, and the PlayLog setter can replace it
	/// completely.
	/// </summary>
	private SYVERIO.Log.PlayLog playLog = new SYVERIO.Log.PlayLog();

	private bool isFirstSetup = true;

	private float _deltaTime;
	public bool MoveBlockTest;
	public int posX;
	public int posY;

	private GameResourceManager grm;

	//
	//
	// ここから外部からアクセスされる関数
	//
	//
	public Camera Cam
	{
		// This is null until Awake finds the CameraCalc object.
		get { return this.cam; }
	}

	public Camera CamNGUI
	{
		get { return this.camNGUI; }
	}

	/// <summary>
	/// The setter stores the value directly and performs no transition check, so any caller can
	/// jump to any state.
	/// </summary>
	public GAME_STATUS GameStatus
	{
		set
		{
			m_GameStatus = value;
		}

		get
		{
			return m_GameStatus;
		}
	}

	//
	// 女神スキル応用関数
	//
	public int goddessContinueCount
	{
		// This property keeps no value of its own; reads and writes go straight to
		// goddessManager.continuityCount.
		set
		{
			goddessManager.continuityCount = value;
		}
		get
		{
			return goddessManager.continuityCount;
		}
	}

	public GoddessSkill GoddessSkill
	{
		get { return goddessManager.goddessSkill; }
	}

	public bool GoddessSkillExecuted
	{
		// This is true only when lastTurn is positive; a lastTurn of 0 or below reads as not
		// executed.
		get { return goddessManager.lastTurn > 0; }
	}

	public bool isWaveUpdate { get; set; }

	public SYVERIO.Log.Turn CurrentTurnLog
	{
		// Reading this property can change the log. If turnLog is empty, it calls AddTurn and
		// returns the new turn; otherwise it returns the last turn, so two reads in a row on an
		// empty log add only one entry.
		get { return PlayLog.turnLog.Count == 0 ? PlayLog.AddTurn() : PlayLog.turnLog.Last(); }
	}

	public GameFieldGemManager GemManager
	{
		// Each manager property looks up its singleton Instance on every access instead of caching
		// it.
		get { return SingletonMonoBehaviour<GameFieldGemManager>.Instance; }
	}

	public GameFieldInputManager InputManager
	{
		get { return SingletonMonoBehaviour<GameFieldInputManager>.Instance; }
	}

	public GameFieldEffectManager EffectManager
	{
		get { return SingletonMonoBehaviour<GameFieldEffectManager>.Instance; }
	}

	private GameFieldTreasureManager treasureManager
	{
		get { return SingletonMonoBehaviour<GameFieldTreasureManager>.Instance; }
	}

	public GameFieldGoddessManager goddessManager
	{
		get { return SingletonMonoBehaviour<GameFieldGoddessManager>.Instance; }
	}

	private GameFieldBackgroundManager backgroundManager
	{
		get { return SingletonMonoBehaviour<GameFieldBackgroundManager>.Instance; }
	}

	private GameFieldCutInManager cutinManager
	{
		get { return SingletonMonoBehaviour<GameFieldCutInManager>.Instance; }
	}

	public GameFieldDiverManager diverManager
	{
		get { return SingletonMonoBehaviour<GameFieldDiverManager>.Instance; }
	}

	private GameFieldStageGimmickManager stageGimmickManager
	{
		get { return SingletonMonoBehaviour<GameFieldStageGimmickManager>.Instance; }
	}

	private GameFieldUIManager uiManager
	{
		get { return SingletonMonoBehaviour<GameFieldUIManager>.Instance; }
	}

	public GameFieldDebugManager debugManager
	{
		get { return SingletonMonoBehaviour<GameFieldDebugManager>.Instance; }
	}

	public GameFieldOverDiveSkillManager odSkillManager
	{
		get { return SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance; }
	}

	public GameFieldBattleTextManager battleTextManager
	{
		get { return SingletonMonoBehaviour<GameFieldBattleTextManager>.Instance; }
	}

	public GameFieldDataAggregationManager dataAggregationManager
	{
		get { return SingletonMonoBehaviour<GameFieldDataAggregationManager>.Instance; }
	}

	public GameFieldFieldBuffManager BuffManager
	{
		get { return SingletonMonoBehaviour<GameFieldFieldBuffManager>.Instance; }
	}

	public GameFieldDamageManager damageManager
	{
		get { return SingletonMonoBehaviour<GameFieldDamageManager>.Instance; }
	}

	public SYVERIO.Log.PlayLog PlayLog
	{
		get { return playLog; }
		set { playLog = value; }
	}

	void Awake()
	{
		// 画面のフレームレートを60に固定する。
		Application.targetFrameRate = 60;

		// The order matters here: parameters and gem setup come first, then the cameras and scene
		// objects that the later steps need.
		grm = UnitySingleton<GameResourceManager>.Instance;
		// パラメーター
		gp = SingletonMonoBehaviour<GameFieldParam>.Instance;
		// The vertical grid offset is reset to the puzzle constant whenever the field wakes.
		gp.offset_ly = GameFieldParam.PUZZLE_GRID_ADJUST_OFS_Y;

		// gem
		GemManager.Initialize();

		// カメラ
		cam = GameObject.Find("CameraCalc").GetComponent<Camera>();
		// GameObject.Find only matches active objects by exact name. If either camera object is
		// absent, GetComponent is called on null and Awake throws.
		camNGUI = GameObject.Find("NGUICamera").GetComponent<Camera>();

		// GemLine
		gemLine = GameObject.Find("GemLine").GetComponent<GemLine>();
		// The mask is searched for as a direct child of the GemLine object, not across the whole
		// scene.
		gemLineMask = gemLine.transform.Find("Mask").GetComponent<GemLineMask>();

		battleNum = waveRoot.transform.Find("battle_num").gameObject;
		wave_turn_num = waveTurnRoot.transform.Find("turn_num").gameObject;
		// wave_turn_count holds the loaded prefab asset itself and is not an instance in the
		// scene.
		wave_turn_count = Resources.Load("INGame/turn_count") as GameObject;


		// エフェクト初期化
		EffectManager.Load();

		// PvAnd共通用GameObject取得
		SingletonMonoBehaviour<GameSystem>.Instance.Reset();
		// Each panel and anchor is passed to GameSystem after its Reset call. A name that is not
		// found is stored as null.
		SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft = GameObject.Find("Panel_BottomLeft");
		SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center = GameObject.Find("Panel_Center_Center");
		SingletonMonoBehaviour<GameSystem>.Instance.Panel_Top = GameObject.Find("Panel_Top");
		SingletonMonoBehaviour<GameSystem>.Instance.Panel_TopBottom = GameObject.Find("Panel_TopBottom");
		SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom = GameObject.Find("Panel_Bottom");
		SingletonMonoBehaviour<GameSystem>.Instance.Panel_OverMask = GameObject.Find("Panel_Over_Mask");
		SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject = GameObject.Find("RootGameObject");
		SingletonMonoBehaviour<GameSystem>.Instance.Anchor_Top = GameObject.Find("Anchor_Top");
		SingletonMonoBehaviour<GameSystem>.Instance.Anchor_Center = GameObject.Find("Anchor_Center");
		SingletonMonoBehaviour<GameSystem>.Instance.Anchor_Bottom = GameObject.Find("Anchor_Bottom");
		SingletonMonoBehaviour<GameSystem>.Instance.PanelGemTop = GameObject.Find("PanelGemTop");
		SingletonMonoBehaviour<GameSystem>.Instance.PanelGemBottom = GameObject.Find("PanelGemBottom");

		// コンボゲージUI
		count_connect = GameObject.Find("count_connect");
		m_AnimatorCountConnect = count_connect.GetComponent<Animator>();
		frame_gauge = GameObject.Find("BG_Flame_Gauge");
		m_AnimatorFrameGauge = frame_gauge.GetComponent<Animator>();

		// The loop runs i from 1 up to and including MAX_FRAME_GAUGE_CONNECT_NUM. Each i is
		// formatted as a two-digit child name: 1 becomes "01" and 12 stays "12". Every widget
		// under each segment is appended in order, so frame_gauge_w lists segment 01's children
		// first, then 02's, and so on. A missing segment name makes trans null and throws.
		for (int i = 1; i <= MAX_FRAME_GAUGE_CONNECT_NUM; ++i)
		{
			Transform trans = frame_gauge.transform.Find(string.Format("{0:D2}", i));
			for (int j = 0; j < trans.childCount; ++j)
			{
				frame_gauge_w.Add(trans.GetChild(j).GetComponent<UIWidget>());
			}
		}

		// blockPanel has a single slot, and slot 0 holds the trap popup prefab.
		blockPanel[0] = Resources.Load("INGame/popup_window_trap_root") as GameObject;

		UpdateDiagram();
		UpdateGemRate();

		// These adjustments run only on the 5:8 layout. The gauge is scaled by 1.06 × fr. The
		// left-side items move by lx and the right-side items by -lx.
		if (RootViewController.aspect5x8)
		{
			MenuUtil.Scale(frame_gauge, null, 1.06f * RootViewController.fr, 1.06f * RootViewController.fr);
			MenuUtil.Position(waveRoot, null, RootViewController.lx, 0);
			MenuUtil.Position(waveTurnRoot, null, -RootViewController.lx, 0);
			MenuUtil.WidgetSize(GameObject.Find("Stage_Mask"), null, RootViewController.fw, 40);
			MenuUtil.WidgetSize(GameObject.Find("FirstMask"), null, RootViewController.fw, RootViewController.fh);
			MenuUtil.Position(diagram, null, RootViewController.lx, 0);
			MenuUtil.Position(gemRate, null, RootViewController.lx, 0);
			MenuUtil.Position(pauseButton, null, -RootViewController.lx, 0);
		}

		// This overwrites any value set on the public field in the inspector with the value from
		// the game system data.
		comboBlockNum = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.ComboBlockNum;

		CWBCBList.Clear();
		CWBPList.Clear();
	}

	public Vector2 MoveBlockPosition = Vector2.zero;

	// Use this for initialization
	void Start()
	{
		// 旅立ったと、スキルが途中で中断して再開したとき、eventResumeData が存在するので setup event 実行前に復帰する
		if (!string.IsNullOrEmpty(SaveData.Data.resumeEvent))
		{
			// Resume runs only when a resume event is stored. RestoreEventResumeData runs only if
			// Resume returns true, and ClearData(true) runs either way, so the saved resume data
			// is cleared before the field is initialized.
			bool res = SingletonMonoBehaviour<GameSystem>.Instance.playData.Resume();
			if (res)
			{
				SingletonMonoBehaviour<GameSystem>.Instance.playData.RestoreEventResumeData();
			}
			SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData(true);		// ここで playDataとclear  再復帰の場合あるから
		}
		// Initialize runs after the resume step, so any event data restored above is already in
		// place when setup begins.
		Initialize(false);

		// チュートリアルスキップ選択
		if (SaveData.Data.bTutorialEnd == false
			&& SingletonMonoBehaviour<GlobalParamObject>.Instance.isTutorialSkip == null)
		{
			uiManager.OpenPopupTutorialSkip(() => {
				SingletonMonoBehaviour<GlobalParamObject>.Instance.isTutorialSkip = true;
			}, () => {
				SingletonMonoBehaviour<GlobalParamObject>.Instance.isTutorialSkip = false;
			});
		}
	}
}
