/*
 * Each instance is one enemy on the battle field. It tracks the enemy's hit points and score
 * value, works through the enemy's turns from a map action table, and schedules how each attack is
 * shown and then carried out. Each turn, SetActionInfo (or FirstAttack, or SkipActionInfo when
 * fast-forwarding) reads the current action block. It finds the turn entry, sets warnings and
 * target markers, and queues delayed field events. Those events are invoke_set_zoom,
 * invoke_set_cutin, invoke_set_lock and invoke_set_turn, and invoke_set_lock sends the attack to
 * the enemy attack manager. NextActionBlock handles block loops and uses the ConditionsAction
 * checks to pick jumps. The action block fields are shared and changed by SetActionInfo,
 * skipActionInfo, FirstAttack and Death.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Awake takes the managers and sets placeholder HP. Start resets the action state once, guarded by
/// bStarted. SkipActionInfo sets that flag too, so a fast-forwarded enemy keeps its advanced state
/// and its start voice is not played.
/// </summary>
public class EnemyObject : MonoBehaviour {
	
	/// <summary>
	/// Used as the key for removing markers, for looking up this enemy's index in the managers, and
	/// as the first argument of OnDamage.
	/// </summary>
	public int GUID { get; set; }
	public int EnemyID { get; set; }	// 敵ID
	public int ImageID { get; set; }	// 画像ID(同一敵カテゴリで色違い)
	public EnemiesData.CATEGORY Category { get; set; }
	/// <summary>
	/// A value of 0 means no action table; Init, SetActionInfo and skipActionInfo all treat 0 as
	/// "do not load".
	/// </summary>
	public int ActionTID { get; set; }			// 行動テーブルID

	public EnemyDisp enemy_disp;				// 表示オブジェクト
	public bool IsElementSpriteUpdate = true;   // エレメントスプライトをアップデートする/しない

	private EnemyManager enemy_manager;
	private EnemyAttackManager enemy_atk_manager;

	private ELEMENT element;

	/// <summary>
	/// Raised by subHitpoint with this GUID and the HP left after clamping, for every call whose
	/// point is zero or more.
	/// </summary>
	public System.Action<int,int> OnDamage;		// ダメージが入ったら呼ばれるイベント
	
	private int actionBlockIndex;				// 行動ブロックのインデックス
	/// <summary>
	/// Matched against MapData.Turn.id. It is 0 right after initActionBlock, 1 after
	/// NextActionBlock loops or moves, and it goes up by one on every processed turn.
	/// </summary>
	private int actionBlockTurn;				// 行動ブロックのターン
	private int actionBlockTurnTotal;			// 行動ブロックのターン合計数
	/// <summary>
	/// NextActionBlock decrements this first and repeats the block while the result is still above
	/// 0. For example, a loopCount of 3 repeats twice and moves on at the third call.
	/// </summary>
	private int actionBlockLoopCount;			// 行動ブロックのループ数

	private MapData.ActionBlock actionBlock;	// 行動ブロック
	private MapData.ActionTable actionTable;	// 行動テーブル

	/// <summary>
	/// Set in SetActionInfo but read later by the delayed cut-in and lock events, so it must not
	/// change between scheduling and firing.
	/// </summary>
	private int actionBlockAtkID;				// 発動する攻撃ID
	
	private string actionBlockAtkName;			// 発動する攻撃の名前
	private int actionBlockAtkParam;			
	private string actionBlockAtkParamStr;
	
	private ELEMENT actionBlockAtkElem = ELEMENT.NONE;	// 発動する属性
	
	public int ActionCount;									// 行動回数
	
	public int[] DefElement = new int[5];
	public int MaxHitpoint { get; set; }
	public int Hitpoint { get; set; }
	public int BaseAttack { get; set; }
	public int DustAttack { get; set; }
	public int PoisonAttack { get; set; }
	public int DustHeal { get; set; }
	public int ScorePoint { get; set; }
	public int SpecialTargetFlag { get; set; }
	public float HitpointEstimate { get; set; }
	public int DropID { get; set; }
	public float ImageOffsetY { get; set; }
	public float ImageOffsetX { get; set; }
	/// <summary>
	/// Holds the count most recently passed to dispNextTurn, even when no display object exists.
	/// </summary>
	public int DispAttackTurn { get; set; }

	[HideInInspector][SerializeField]
	public int blockMarkerGUID = -1;			// ターゲットマーカーに付けるGUID
	/// <summary>
	/// One frame countdown per WAIT_VOICE slot, sized in Awake; 0 means idle.
	/// </summary>
	public List<int> WaitVoice = new List<int>();
	public GameObject AttackTarget;

	private bool bStarted;

	// 毒
	public int poisonTurnLeft;	//毒が有効である残りターン数
	public int poisonDmg;		//毒の継続ダメージ値
	public int poisonRate;		//発動或いは継続の際に毒になる割合


	/// <summary>
	/// Returns the score lost through this hit. HP is clamped to [0, MaxHitpoint], so a negative
	/// point heals. Example: Hitpoint 100, ScorePoint 30, point 50 gives Hitpoint 50; the 50 HP
	/// lost takes ScorePoint to max(30-50, 0) = 0, and the method returns 30.
	/// </summary>
	public int subHitpoint(int point)
	{
		float hp_prev = Hitpoint;

		Hitpoint -= point;
		Hitpoint = Mathf.Clamp( Hitpoint, 0,MaxHitpoint);

		// While EnemyGuard is on outside scenario display, a killing hit leaves the enemy at 1 HP,
		// so no Die sound plays and isNoHp stays false.
		if( SingletonMonoBehaviour<GameSystem>.Instance.EnemyGuard && !SingletonMonoBehaviour<GlobalParamObject>.Instance.isShowScenario )
		{
			if( Hitpoint <= 0 )
			{
				Hitpoint = 1;
			}
		}

		// 体力がなくなったときに鳴らす
		if(hp_prev > 0f && Hitpoint <= 0){
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Die");
		}
		
		// ダメージが入ったのでイベント発行.
		if(point >= 0 && OnDamage != null) {
			OnDamage(GUID,Hitpoint);
		}

		int point_prev = ScorePoint;
		// Only HP actually removed costs score. A heal gives a negative difference, which is
		// floored to 0, so healing never raises ScorePoint.
		ScorePoint = Mathf.Max( ScorePoint - (int)Mathf.Max( (hp_prev - Hitpoint), 0f ),0 );
		return ( point_prev - ScorePoint ) ;
	}

	/// <summary>
	/// Unlike subHitpoint, this raises no OnDamage event and never changes ScorePoint.
	/// </summary>
	public void addHitpoint(int point)
	{
		Hitpoint += point;
		Hitpoint = Mathf.Clamp( Hitpoint, 0,MaxHitpoint);
	}

	public void resetHp()
	{
		Hitpoint = MaxHitpoint;
	}

	public float GetHitpointRate()
	{
		// Float division, so a MaxHitpoint of 0 yields NaN or infinity instead of throwing.
		return (float)Hitpoint / MaxHitpoint;
	}

	/// <summary>
	/// 体力が無くなったか
	/// </summary>
	/// <returns>体力が無ければtrue</returns>
	public bool isNoHp()
	{
		return Hitpoint <= 0;
	}

	// 通常モンスターのみ判定する場合はこっち
	private bool DeathFlag;
	public bool isDeath()
	{
		return DeathFlag;
	}

	public bool isBoss()
	{
		return Category == EnemiesData.CATEGORY.BOSS;
	}

	/// <summary>
	/// Values index WaitVoice; VO_COUNT sizes the list in Awake and bounds the loop in Update.
	/// </summary>
	public enum WAIT_VOICE 
	{
		VO_SHORT,
		VO_LONG,
		VO_COUNT	// イベント数カウント用
	};
	/// <summary>
	/// Frame counts that Update counts down before the long or short attack voice plays.
	/// </summary>
	private const int voiceLongWaitFrame = 22;
	private const int voiceShortWaitFrame = 14;
	
	// 攻撃予告演出遅延
	private int eventZoomDelayFrame = (int) ( 24f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() );

	private int eventCutinDelayFrame = (int) ( 12f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() );

	private int eventCutinWaitFrame = (int) ( 72f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() );

	private int eventCutinWaitFrame_Zoom = (int) ( 82f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() );

	private int eventNextTurnWaitFrame = (int) ( 150f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() );

	/// <summary>
	/// Receives the whole condition split on '_', with the keyword still at index 0.
	/// </summary>
	private delegate bool ConditionActionEvent(List<string> param);

	private Dictionary<string, ConditionActionEvent> _conditionsAction;
	
	/// <summary>
	/// Built lazily on first use. CheckCondition treats keywords that are not in this map as true.
	/// </summary>
	private Dictionary<string, ConditionActionEvent> ConditionsAction {
		get { 
			if (_conditionsAction == null) {
				_conditionsAction = new Dictionary<string, ConditionActionEvent>() {
					{ "tutorial", CheckCondition_Tutorial },
					{ "hp", CheckCondition_HPUnder },
					{ "hpsnd", CheckCondition_HPUnderAndBGM },
					{ "hpup", CheckCondition_HPUp },
					{ "hpperup", CheckCondition_HPPercentUp },
					{ "hpper", CheckCondition_HPPercentUnder },
					{ "playerhp", CheckCondition_PlayerHPUnder },
					{ "playerhpup", CheckCondition_PlayerHPUp },
					{ "percent", CheckCondition_Percent },
					{ "turn", CheckCondition_Turn },
					{ "totalturn", CheckCondition_TotalTurn },
					{ "gem", CheckCondition_GemCountUnder },
					{ "gemup", CheckCondition_GemCountUp },
					{ "buff", CheckCondition_Buff },
					{ "gimmickCount", CheckCondition_GimmickCount },
                    { "enemyCount", CheckCondition_EnemyCount }
				};
			}
			return _conditionsAction;
		}
	}
	
	private void Awake()
	{
		enemy_manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		enemy_atk_manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager;

		// Placeholder values until the spawner assigns real stats; this also keeps GetHitpointRate
		// from dividing by zero in the meantime.
		Hitpoint = MaxHitpoint = 10000;

		WaitVoice.Clear();
		for (int i = 0; i < (int)WAIT_VOICE.VO_COUNT; i++)
		{
			WaitVoice.Add(0);
		}
	}

	/// <summary>
	/// Shows a full gauge and, when the table exists, a countdown from the first block's totalTurn;
	/// otherwise it hides the countdown.
	/// </summary>
	public void Init() {
		enemy_disp.SetGaugeFill(1.0f);

		if (ActionTID != 0) {
			MapData.ActionTable at = SingletonMonoBehaviour<GameSystem>.Instance.mapData.ActionTables[ActionTID];
			if (at != null) {
				dispNextTurn(at.actionBlocks[0].totalTurn, true);
				return;
			}
		}
		dispNextTurn(0, false);
	}

	public void Release() {
		if (enemy_disp != null) {
			enemy_disp.Release();
		}
		enemy_disp = null;
	}

	/// <summary>
	/// The guard also stops Start from undoing state that SkipActionInfo has already built.
	/// </summary>
	private void Start()
	{
		if (bStarted == false)
		{
			bStarted = true;
			
			actionBlockIndex = 0;
			actionBlockTurn = 0;
			actionBlockTurnTotal = 0;
			actionBlockLoopCount = 0;

			actionBlock = null;
			actionTable = null;

			actionBlockAtkID = 0;
			actionBlockAtkParam = 0;
			actionBlockAtkParamStr = null;
			actionBlockAtkElem = ELEMENT.NONE;

			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(EnemyID, "voiceStart");
		}
	}

	/// <summary>
	/// The HP gauge is refreshed every frame, so HP changes show up without any call from the
	/// damage code.
	/// </summary>
	void Update()
	{
		// HP表示処理
		update_DispHitPoint();

		// 行動ボイス再生済みなら積んであるボイスがあれば再生する
		for (int i = 0; i < (int)WAIT_VOICE.VO_COUNT; i++)
		{
			if (WaitVoice[i] > 0)
			{
				// The voice plays on the frame its counter reaches 0, so a value of 14 plays 14
				// Update calls after it is set.
				if ((--WaitVoice[i]) == 0)
				{
					switch ((WAIT_VOICE)i)
					{
						case WAIT_VOICE.VO_SHORT:
							SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(EnemyID, "voiceAtk_short");
							break;
						case WAIT_VOICE.VO_LONG:
							SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(EnemyID, "voiceAtk_long");
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// 作戦ゲージ(HPゲージ)更新処理
	/// </summary>
	void update_DispHitPoint()
	{
		if (enemy_disp != null)
		{
			enemy_disp.SetGaugeCount(Hitpoint);
			enemy_disp.SetGaugeFill(GetHitpointRate());
		}
	}
	
	void invoke_set_zoom(int param)
	{
		SingletonMonoBehaviour<RootViewController>.Instance.ZoomEvent();
	}
	
	/// <summary>
	/// The cut-in text and optional image come from the attack data entry for actionBlockAtkName.
	/// With no entry, nothing is shown; when the entry has an image, the image variant is used.
	/// </summary>
	void invoke_set_cutin(int param)
	{
		string cutinName = null;
		string cutinImageName = null;
		if (SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks.ContainsKey(actionBlockAtkName))
		{
			cutinName = SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks[actionBlockAtkName].name;
			cutinImageName = SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks[actionBlockAtkName].cutinImage;
		}

		if (cutinName == null) return;
		
		if (string.IsNullOrEmpty(cutinImageName))
		{
			SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartEnemySkillCutIn(cutinName);
		}
		else
		{
			SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartEnemySkillWithImageCutIn(cutinName, cutinImageName);
		}
	}

	/// <summary>
	/// Carries out the attack queued by SetActionInfo. A direct attack hits the player's life.
	/// Otherwise a non-status guard skill that returns 1 for this attack takes its place and shows
	/// its own cut-in. Failing both, the attack is started, applied to each marked cell and ended.
	/// The marker group is released on every path.
	/// </summary>
	void invoke_set_lock(int param) {
		if (enemy_atk_manager.IsDirectAttack(actionBlockAtkID)) {
			SetDirectAttack();
		} else {
			var attack = SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.FirstOrDefaultWithProbability<GuardEnemyAttack_Base>(
				x => !(x is GuardEnemyAttack_StatusBase) && x.Invoke(actionBlockAtkID) == 1);

			if (attack != null) {
				SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartOverDiveSkillCutIn(attack.skill_name);
			} else {
				enemy_atk_manager.SetEnemyAttackStart(actionBlockAtkID, actionBlockAtkParam, actionBlockAtkParamStr, actionBlockAtkElem, GUID);

				List<int> list = new List<int>();
				// GetMarker fills the list with flat value pairs for this GUID, which is why the
				// loop steps by 2 and passes list[i] and list[i+1].
				enemy_manager.blockMarker.GetMarker(list, blockMarkerGUID);
				
				for (int i  = 0; i < list.Count; i += 2) {
					enemy_atk_manager.SetEnemyAttack(list[i],list[i+1], actionBlockAtkID, GUID);
				}
				enemy_atk_manager.SetEnemyAttackEnd(actionBlockAtkID);
				ActionParamString(actionBlockAtkParamStr);
			}
		}

		enemy_manager.blockMarker.RemoveMarkerGUID(blockMarkerGUID);
		blockMarkerGUID = -1;
	}

	/// <summary>
	/// Reads "rumbling_field" from the stored attack parameter string as "time[,delay]". Example:
	/// "0.5,0.2" shakes for 0.5 after a delay of 0.2, and a single value gives a delay of 0.
	/// float.Parse throws on malformed text.
	/// </summary>
	void ActionParamString(string actionParamString)
	{
		//揺れ判定
		string rumblingFile = StringParser.Parse(actionBlockAtkParamStr, "rumbling_field");
		if (!string.IsNullOrEmpty(rumblingFile))
		{
			string[] paramStrs = rumblingFile.Split(',');
			float time = float.Parse(paramStrs[0]);
			float delayTime = (paramStrs.Length >= 2) ? float.Parse(paramStrs[1]) : 0.0f;
			SingletonMonoBehaviour<GameSystem>.Instance.field.RumblingField(time, delayTime);
		}
	}

	/// <summary>
	/// Shows the full turn total of the block just entered; it runs as a delayed event after an
	/// attack.
	/// </summary>
	void invoke_set_turn(int param) {
			dispNextTurn(actionBlockTurnTotal, true);
	}

	/// <summary>
	/// Drops any held marker, rewinds to the start of the table and runs one turn with no cut-in
	/// and firstTurn set. actionBlockTurnTotal is not reset here, so the countdown shows what
	/// SetActionInfo left. It returns false in every case.
	/// </summary>
	public bool FirstAttack() {
		if (blockMarkerGUID != -1) {
			enemy_manager.blockMarker.RemoveMarkerGUID(blockMarkerGUID);
			blockMarkerGUID = -1;
		}

		actionTable = null;					// 行動テーブル
		actionBlock = null;					// 行動ブロック
		actionBlockIndex = 0;				// 行動ブロックのインデックス
		actionBlockTurn = 0;				// 行動ブロックのターン
		actionBlockLoopCount = 0;			// 行動ブロックのループ数

		SetActionInfo(false, true);
		dispNextTurn(actionBlockTurnTotal, (actionBlockTurnTotal > 0));

		return false;
	}

	/// <summary>
	/// Assumes at least one block; both callers check actionBlocks.Count &gt; 0 first.
	/// </summary>
	void initActionBlock(MapData.ActionTable actT) {
		actionTable = actT;

		actionBlockIndex = 0;
		actionBlockTurn = 0;

		actionBlock = actionTable.actionBlocks[ actionBlockIndex ];
		actionBlockTurnTotal = actionBlock.totalTurn;
		actionBlockLoopCount = actionBlock.loopCount;
	}

	/// <summary>
	/// Returns true while a block is still active, and false once the table has run out.
	/// </summary>
	bool NextActionBlock() {
		bool bValid = false;
		if ((--actionBlockLoopCount) > 0) {
			actionBlockTurn = 1;
			return true;
		}

		// The first condition that holds, or -1, picks the jump target through the table; a
		// negative jump simply moves to the next block.
		int trueCondition = GetTrueConditionIndex(actionBlockIndex);
		int jumpIndex = actionTable.GetJumpIndex(actionBlockIndex, trueCondition);

		if (jumpIndex >= 0) {
			actionBlockIndex = jumpIndex;
		} else {
			actionBlockIndex++;
		}

		if (actionBlockIndex < actionTable.actionBlocks.Count) {
			bValid = true;
		}

		if (bValid) {
			actionBlock = actionTable.actionBlocks[ actionBlockIndex ];
			actionBlockTurnTotal = actionBlock.totalTurn;
			actionBlockLoopCount = actionBlock.loopCount;
			actionBlockTurn = 1;

			return true;
		}

		// Clearing actionBlock makes the next SetActionInfo or skipActionInfo reload the table, so
		// the table restarts from block 0.
		actionTable = null;
		actionBlock = null;
		actionBlockIndex = 0;
		actionBlockTurn = 0;
		actionBlockLoopCount = 0;

		return false;
	}

	/// <summary>
	/// Conditions are checked lazily in order and stop at the first true one. Later checks,
	/// including the random "percent" roll and the BGM change in "hpsnd", do not run at all.
	/// </summary>
	int GetTrueConditionIndex(int actionBlock) {
		var trueCondition = actionTable.Condition(actionBlock)
			.Select((value, index) => new {value, index})
			 .Where(x => CheckCondition(x.value))
			 .FirstOrDefault();

		return trueCondition != null ? trueCondition.index : -1;
	}

	bool CheckCondition(string condition) {

		// Example: "hpper_30" becomes ["hpper", "30"]; the checks parse their arguments with
		// int.Parse, which throws on a missing or non-numeric part.
		string[] paramStr = condition.Split(new char[] { '_' });
		string mainStr = paramStr[0];
		if (ConditionsAction.ContainsKey(mainStr)) {
			return ConditionsAction[mainStr](paramStr.ToList());
		}
		return true;
	}

	bool CheckCondition_Tutorial(List<string> param) {
		if (!SaveData.Data.bTutorialEnd) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Inclusive: "hp_500" holds at exactly 500 HP.
	/// </summary>
	bool CheckCondition_HPUnder(List<string> param) {
		int tgtHp=int.Parse(param[1]);
		if (this.Hitpoint <= tgtHp) {
			return true;
		}
		return false;
	}

	bool CheckCondition_HPUp(List<string> param) {
		int tgtHp=int.Parse(param[1]);
		if (this.Hitpoint >= tgtHp) {
			return true;
		}
		return false;
	}


	bool CheckCondition_HPPercentUnder(List<string> param) {
		int tgtHp=int.Parse(param[1]);
		// The percentage is truncated, so 999 of 10000 HP counts as 9, not 10.
		int hpPercent = (int)(this.GetHitpointRate()*100f);
		
		if (hpPercent <= tgtHp) {
			return true;
		}
		return false;
	}
	bool CheckCondition_HPPercentUp(List<string> param) {
		int tgtHp=int.Parse(param[1]);
		int hpPercent = (int)(this.GetHitpointRate()*100f);
		
		if (hpPercent >= tgtHp) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Besides the HP check, this starts a BGM fade every time it holds and a track number is
	/// given.
	/// </summary>
	bool CheckCondition_HPUnderAndBGM(List<string> param) {
		if (CheckCondition_HPUnder(param)) {
			if (param.Count > 2) {
				int trackNo = int.Parse(param[2]);
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(trackNo, SoundManager.BGM_CONNECT.FADE);
			}
			return true;
		}
		return false;
	}

	bool CheckCondition_PlayerHPUnder(List<string> param) {
		int tgtHp = int.Parse(param[1]);
		var manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;

		// Same truncated percentage as the enemy checks, but taken from the player side's diver
		// manager.
		int diverHpPercent = (int)(((float)manager.Hitpoint / manager.MaxHitpoint) * 100);

		if (diverHpPercent <= tgtHp) {
			return true;
		}
		return false;
	}
	
	bool CheckCondition_PlayerHPUp(List<string> param) {
		int tgtHp=int.Parse(param[1]);
		var manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		
		int diverHpPercent = (int)(((float)manager.Hitpoint / manager.MaxHitpoint) * 100);
		
		if (diverHpPercent >= tgtHp) {
			return true;
		}
		return false;
	}

	bool CheckCondition_Percent(List<string> param) {
		int tgtPer=int.Parse(param[1]);
		// Range with int bounds gives 0..99, so "percent_30" holds on 30 of the 100 values. It is
		// rolled again on each evaluation.
		int per = UnityEngine.Random.Range(0,100);
		if (per < tgtPer) {
			return true;
		}
		return false;
	}

	bool CheckCondition_Turn(List<string> param) {
		int tgtTurn=int.Parse(param[1]);
		// Strictly greater: "turn_3" holds only once EnemyWaveCountLocal is 4 or more.
		if (tgtTurn < enemy_manager.EnemyWaveCountLocal) {
			return true;
		}
		return false;
	}

	bool CheckCondition_TotalTurn(List<string> param) {
		int tgtTurn=int.Parse(param[1]);
		if (tgtTurn < enemy_manager.EnemyTotalTurn) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Format "gem_&lt;color&gt;_&lt;count&gt;". Only blocks whose GetY() is below 8 are counted,
	/// and a count at or below the target holds.
	/// </summary>
	bool CheckCondition_GemCountUnder(List<string> param) {
		string colorStr = param[1];
		int tgtNo=int.Parse(param[2]);
		ELEMENT color = ElementUtil.element(colorStr);
		
		var byColor = SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks.Cast<BlockObject>().Count(
			x => x.element == color && x.GetY() < 8);

		if (byColor <= tgtNo) {
			return true;
		}
		return false;
	}

	bool CheckCondition_GemCountUp(List<string> param) {
		string colorStr = param[1];
		int tgtNo=int.Parse(param[2]);
		ELEMENT color = ElementUtil.element(colorStr);
		
		var byColor = SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks.Cast<BlockObject>().Count(
			x => x.element == color && x.GetY() < 8);

		if (byColor >= tgtNo) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// "buff_on" holds if any matching diver has an active buff skill; any other second part holds
	/// when none do. An optional third part limits the check to skills with that ProgID.
	/// </summary>
	bool CheckCondition_Buff(List<string> param) {
		var onOff = param[1];
		var manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		var onCount = manager.GetDivers()
			.Where(x => param.Count >= 3? x.skill.ProgID == param[2] : true)
			.Select(x => x.skill)
			.Count( x => x.IsBuffSkillActivate() );
		if (onOff == "on") {
			if (onCount > 0) {
				return true;
			}
		} else {
			if (onCount <= 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Joins the parts after the count back with '_'. For example, "gimmickCount_2_chain_lock"
	/// gives num 2 and typeStr "chain_lock". With no type parts, typeStr stays empty and Remove(0,
	/// 1) throws.
	/// </summary>
	bool CheckCondition_GimmickCount(List<string> param) {
		var num = StringParser.String2Int(param[1]);
		var paramsCond = param.GetRange(2, param.Count - 2);
		var typeStr = string.Empty;
		foreach (var p in paramsCond) {
			typeStr = typeStr + "_" + p;
		}
		typeStr = typeStr.Remove(0, 1);

		Func<BlockObject, bool> cond = b => {
			switch (typeStr) {
				case "chain_lock":
					return b.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK);
				case "fire_bomb":
					return ElementUtil.IsWitchBreathe(b.element);
				case "bomb":
				case "big_bomb":
					// Both bomb kinds ask the attack registered under the same name, cast to the
					// bomb attack type, whether the block is one of its bombs.
					return ((EnemyAttackBlockBomb)enemy_atk_manager.GetEnemyAttack(typeStr)).IsBomb(b);
				case "poison":
				case "poison_le":
					return b.Test(BlockObject.BLOCK_STATUS.BLOCK_POISON);
				case "heavy":
					return ElementUtil.IsHeavy(b.element);
				case "meteo":
					return ElementUtil.IsMeteo(b.element);
				case "guard": //ガードボム
					return b.Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD);
				case "power_up":
					return b.Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP);
				case "randomBox":
					return ElementUtil.IsRandomBox(b.element);
			}
			return false;
		};


		// The same y-below-8 filter as the gem checks; an unknown type matches no block, so only
		// num <= 0 can hold.
		int count = SingletonMonoBehaviour<GameFieldObject>.Instance.GemManager.fieldBlocks.Cast<BlockObject>()
			.Where(b => b.GetY() < 8 && cond(b)).Count();

		if (count >= num) {
			return true;
		}
		return false;
	}

	bool CheckCondition_EnemyCount(List<string> param) {
		var num = StringParser.String2Int(param[1]);
		// Exact match on the living enemy count, not a threshold.
		if (SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyAliveList().Count == num) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// 行動情報を読み飛ばす
	/// </summary>
	void skipActionInfo(bool bLastUpdate)
	{
		ActionCount++;
		
		if (actionBlock == null) {
			MapData.ActionTable ActT = null;
			if (ActionTID != 0) {
				ActT = SingletonMonoBehaviour<GameSystem>.Instance.mapData.ActionTables[ActionTID];
			}
			if (ActT != null && ActT.actionBlocks.Count > 0) {
				initActionBlock(ActT);
			}
		}
		
		if (actionBlock != null) {
			if (actionBlockTurnTotal > 0) {
				if (bLastUpdate) {
					dispNextTurn(actionBlockTurnTotal - actionBlockTurn, true);
				}
			}
			
			MapData.Turn t = actionBlock.turn.Find(x => x.id == actionBlockTurn);
			
			if (t != null) {
				actionBlockTurn++;

				if (bLastUpdate) {
					enemy_manager.attackInfo.SetWarning(t.warning, EnemyID, GUID);
					enemy_manager.attackInfo.SetBalloon(t.balloon, t.BalloonType, EnemyID);
				}
				
				// A non-negative id from AttackID ends the block here too, keeping skipped turns
				// on the same block sequence as played ones.
				int attackId = enemy_atk_manager.AttackID(getActionID( (t.actionName != null) ? t.actionName : t.action ));
				// 次ブロックへ
				if (attackId >= 0) {
					if (NextActionBlock()) {
				  		if (actionBlockTurnTotal == 0) {
							if (bLastUpdate) {
					  			dispNextTurn(0,false);
							}
				  		} else {
							if (bLastUpdate) {
					  			dispNextTurn(actionBlockTurnTotal, true);
							}
				  		}
					}
				}
			} else {
				actionBlockTurn++;
				
				if (bLastUpdate) {
					enemy_manager.attackInfo.SetWarning(null, EnemyID, GUID);
					enemy_manager.attackInfo.SetBalloon(null, MapData.BalloonType.Invalid, EnemyID);
				}
			}
		}
	}

	/// <summary>
	/// Fast-forwards count turns; only the final iteration updates the display. With count 0
	/// nothing advances, but the started flag is still set.
	/// </summary>
	public void SkipActionInfo(int count)
	{
		bStarted = true;
		for (int i = 0; i < count; i++)
		{
			skipActionInfo( (i == count - 1) );
		}

		// An enemy that is already out of HP after skipping has its display object hidden.
		if (isNoHp())
		{
			enemy_disp.enemy_object.SetActive(false);
		}
	}

	/// <summary>
	/// "none" passes through unchanged, and names not in the attack data give null; the result is
	/// fed to AttackID.
	/// </summary>
	string getActionID(string name) {
		if (name == null) {
			return null;
		}
		if (name == "none") {
			return "none";
		}
		if (SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks.ContainsKey(name)) {
			return SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks[name].prog_id;
		}
		return null;
	}

	// 行動ブロック読み込みここまで ---------------------------------------------

	public bool SetActionInfo(bool bCutin, bool firstTurn) {

		bool bAttack = false;
		if (isNoHp()) {
			return bAttack;
		}

		if (SingletonMonoBehaviour<GameSystem>.Instance.mapData.ActionTables.Count <= 0) {
			return bAttack;
		}
		
		ActionCount++;
		
		if (actionBlock == null) {
			
			MapData.ActionTable ActT = null;
			if (ActionTID != 0) {
				ActT = SingletonMonoBehaviour<GameSystem>.Instance.mapData.ActionTables[ActionTID];
			}
			if (ActT != null && ActT.actionBlocks.Count > 0) {
				initActionBlock(ActT);
			}
		}
		
		if (actionBlock != null) {

			// Shows the turns left in this block before the current entry is consumed.
			if (actionBlockTurnTotal > 0) {
				dispNextTurn(actionBlockTurnTotal - actionBlockTurn, true);
			}
			
			MapData.Turn t = actionBlock.turn.Find(x => x.id == actionBlockTurn);
			
			if (t != null) {
				actionBlockTurn++;

				enemy_manager.attackInfo.SetWarning(t.warning, EnemyID, GUID);
				enemy_manager.attackInfo.SetBalloon(t.balloon, t.BalloonType, EnemyID);
				
				// bgmの切り替え
				if(t.bgm >= 0) {
					
					// bgmの登録
					var gameFieldObj = SingletonMonoBehaviour<GameFieldObject>.Instance;
					gameFieldObj.playBgmID_Prev = gameFieldObj.playBgmID_Now;
					gameFieldObj.playBgmID_Now = t.bgm;

					// bgmを再生
					SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(t.bgm, SoundManager.BGM_CONNECT.FADE,
						_ =>{/* nop */});
				}
				
				string actionName = (t.actionName != null) ? t.actionName : t.action;
				int attackId = enemy_atk_manager.AttackID(getActionID( actionName ));
				// A "myturn" entry on the first turn forces the cut-in path, even when the caller
				// passed false.
				if (firstTurn && actionName == "myturn") {
					bCutin = true;
				}

				bool lockOnVoice = false;				// すぐカットインする場合のみtrue

				if (t.lockOn >= 0) {						// ターゲットあり

					// 最初のターンはボイス予約しない
					if (actionBlockIndex != 0 || actionBlockTurn != 1) {
						WaitVoice[(int)WAIT_VOICE.VO_LONG] = voiceLongWaitFrame;
						lockOnVoice = true;
					}

					// ターゲット設定IDチェック
					if (SingletonMonoBehaviour<GameSystem>.Instance.mapData.TargetSets.ContainsKey(t.lockOn)) {
						
						// ターゲット位置マーカーGUIDを取得
						blockMarkerGUID = enemy_manager.blockMarker.GetMarkerGUID();

						MapData.TargetSet ts = SingletonMonoBehaviour<GameSystem>.Instance.mapData.TargetSets[t.lockOn];
						// A lock-on with no attack this turn shows visible markers, but
						// StartMarker runs only on the cut-in path.
						bool bMarker = (attackId >= 0 ? false : true);	// 攻撃するかしないか

						// 攻撃しない場合はマーカーを出す
						if (bMarker && bCutin) {
							enemy_manager.blockMarker.StartMarker();
						}

						// ターゲット情報をtypeで分割する
						string[] typeArr = ts.type.Split(',');

						// 数を分配する
						var distributed = Distribute(ts.num, typeArr.ToList());

						foreach(var type in typeArr) {

							int num = distributed[type];
							// typeごとに処理
							if(type == "position") {
								// 座標指定の場合
								foreach(MapData.Position pos in ts.positions) {
									// 有効範囲より上のブロックは無視
									if(pos.y < SingletonMonoBehaviour<GameSystem>.Instance.field.GetValidBottomIndex()) {
										continue;
									}
									if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[pos.x, pos.y]
										.Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK)) {
										continue;
									}

									// fieldBlocksに登録せず決め打ちで場所を指定する
									enemy_manager.blockMarker.SetMarkerStaticPos(pos.x, pos.y, blockMarkerGUID, bMarker);
								}

							} else if (type == "position_f") {
								// 座標指定(位置固定ver)の場合、毒ガスブロック出現以外ではpositionと同じ(ブロック出現系はボード排他チェックする)

								foreach(MapData.Position pos in ts.positions) {
									// fieldBlocksに登録せず決め打ちで場所を指定する
									enemy_manager.blockMarker.SetMarkerStaticPos(pos.x, pos.y, blockMarkerGUID, bMarker);
								}
							} else if (type.Contains("_d")) {
								var key = type.Substring(0, type.Length - 2);
								if (key.Contains("link")) {
									enemy_manager.blockMarker.SetMarkerLink(blockMarkerGUID, bMarker, num, true);
								} else {
									enemy_manager.blockMarker.SetMarker(key, num, ts.order, blockMarkerGUID, true, bMarker, true);
								}
							} else if (type == "link") {
								enemy_manager.blockMarker.SetMarkerLink(blockMarkerGUID, bMarker, num, false);

							} else if (type.Contains("_fo")) {
								string key = type.Substring(0, type.Length - 3);
								enemy_manager.blockMarker.SetMarkerForce(key, num, blockMarkerGUID, true, bMarker);
							} else if (type.Contains("_upper")) {
								string key = type.Substring(0, type.Length - 6);
								enemy_manager.blockMarker.SetMarkerUpper(key, num, blockMarkerGUID, true, bMarker);
							} else if (type == "chain") {
								var blockMarker = enemy_manager.blockMarker;
								switch (ts.order) {
									case "max":
										blockMarker.SetMakerForChainOnly(true, num, blockMarkerGUID, bMarker);
										break;
									case "min":
										blockMarker.SetMakerForChainOnly(false, num, blockMarkerGUID, bMarker);
										break;
									default:
										blockMarker.SetMarker("multi", num, ts.order, blockMarkerGUID, true, bMarker, false);
										break;
								}
							} else {
								enemy_manager.blockMarker.SetMarker(type, num, ts.order, blockMarkerGUID, true, bMarker, false);
							}
						}
						// The lock-on sound plays for a marker-only turn (negative id) and for id
						// 0, but not for real attacks.
						if (attackId <= 0)
						{
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneLockOn");
						}
					}
				}

				// 攻撃
				if (attackId >= 0) {
					// A zoom is used only when the attack data allows a cut-in and gives no cut-in
					// image; unknown names keep the zoom.
					bool bZoomTurn = true;
					if (SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks.ContainsKey(actionName))
					{
						if (!SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks[actionName].cutin) {
							bZoomTurn = false;
						}

						if (!String.IsNullOrEmpty(SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks[actionName].cutinImage)) {
							bZoomTurn = false;
						}
					}

					// Id 0 schedules nothing and leaves bAttack false, but the block still
					// advances and the zoom state is still recorded below.
					if (attackId != 0) {	// attackがゼロねたばれなボブ対応
						// 最初のターンはボイス予約しない
						if (actionBlockIndex != 0 || actionBlockTurn != 1) {
							if (lockOnVoice) {
  								// The immediate cut-in makes the long lock-on voice redundant, so
  								// its countdown is cleared before the short one is set.
  								WaitVoice[(int)WAIT_VOICE.VO_LONG] = 0;		// すぐカットインする場合はvoice_long来ないので上書き
  							}
  							WaitVoice[(int)WAIT_VOICE.VO_SHORT] = voiceShortWaitFrame;
						}

						dispNextTurn(0, true);
						
						actionBlockAtkID = attackId;
						actionBlockAtkName = actionName;
						// Keys on the raw action and not on actionName, replacing the executed
						// attack while the cut-in still uses actionName.
						switch( t.action )
						{
							case "mofu":
								actionBlockAtkID = enemy_atk_manager.AttackID( "direct_atk");
								break;
							case "break_point":
								actionBlockAtkID = enemy_atk_manager.AttackID( "break" );	// break(対象遠)
								break;
							case "allbreak":
								actionBlockAtkID = enemy_atk_manager.AttackID( "break" );	// allbreak(対象近)
								break;

						}
						actionBlockAtkParam = t.actionParam;
						actionBlockAtkParamStr = t.actionParamString;
						actionBlockAtkElem = ElementUtil.Element(t.actionColorParam);

						// With a multiplier of 1 and a zoom after a zoomed attack, the events fire
						// at 24 (zoom), 36 (cut-in) and 106 (lock) frames. Without a zoom turn
						// they fire at 12 and 72.
						if (bCutin) {
							int zoomEventDelay = 0;
							
							if (bZoomTurn) {
								if (enemy_manager.IsPrevAttackZoom()) {
									zoomEventDelay += eventZoomDelayFrame;
									SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(invoke_set_zoom, 0, zoomEventDelay, true);
								}
								else {
									SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(invoke_set_zoom, 0, 0, false);	// ズーム中止
								}
							}

							SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(invoke_set_cutin, actionBlockAtkID, eventCutinDelayFrame + zoomEventDelay, true);

							int eventCW = bZoomTurn ? eventCutinWaitFrame_Zoom : eventCutinWaitFrame;
							SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(invoke_set_lock, 0, eventCW + zoomEventDelay, true);

						} else {
							// With no cut-in, the attack resolves on the next event with no delay.
							SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(invoke_set_lock, 0, 0, false);			// 途中スキップによるカットイン抑止
						}

						bAttack = true;
					}

					// Stored on the manager so the next attacker can decide whether to delay its
					// zoom.
					enemy_manager.SetPrevAttackZoom(bZoomTurn);
					// 次ブロックへ
					if (NextActionBlock()) {

						if (actionBlockTurnTotal == 0) {
							dispNextTurn(0,false);
						} else if (!firstTurn){

							// ターン更新直後などでイベントIDが乱れるため、調整．
							int waitTurn = enemy_atk_manager.ExtraTurn <= 0 ? eventNextTurnWaitFrame : 0;

							SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(invoke_set_turn, 0, waitTurn, false);
							
						}
					}

					enemy_manager.SetActionBlockAtkID_Last(attackId);
				}
			} else {
				actionBlockTurn++;

				enemy_manager.attackInfo.SetWarning(null, EnemyID, GUID);
				enemy_manager.attackInfo.SetBalloon(null, MapData.BalloonType.Invalid, EnemyID);
			}
		}

		return bAttack;
	}

	/// <summary>
	/// Uses attackPoint or BaseAttack, multiplied by this enemy slot's power-up rate and truncated.
	/// Example: 100 × 1.5 gives 150.
	/// </summary>
	public void SetDirectAttack(int? attackPoint=null) {
		if (enemy_disp != null) {
			enemy_disp.StartAttackEffect();		// 攻撃アニメ開放
		}
		int index = enemy_manager.GetEnemyIndex(GUID);

		var attackPower = attackPoint ?? BaseAttack;
		var powRate = enemy_atk_manager.GetPowerUpRate(index);
		attackPower = (int)(attackPower * powRate);

		SingletonMonoBehaviour<GameSystem>.Instance.field.CreateEffectToLife(index, attackPower, this.Element);
	}

	/// <summary>
	/// Always records the count in DispAttackTurn, so the value stays current even with no display
	/// object.
	/// </summary>
	private void dispNextTurn(int count, bool sw) {
		if (enemy_disp != null) {
			enemy_disp.SetNextAttackCount(count, sw);
		}
		DispAttackTurn = count;
	}

	/// <summary>
	/// Releases the marker group and pending attack blocks and rewinds the action state, so a later
	/// SetActionInfo would start again from block 0.
	/// </summary>
	public void Death() {
		if (blockMarkerGUID != -1) {
			enemy_manager.blockMarker.RemoveMarkerGUID(blockMarkerGUID);
			blockMarkerGUID = -1;
		}
		enemy_atk_manager.ClearEnemyAttackBlock(enemy_manager.GetEnemyIndex(GUID));
		actionTable = null;					// 行動テーブル
		actionBlock = null;					// 行動ブロック
		actionBlockIndex = 0;				// 行動ブロックのインデックス
		actionBlockTurn = 0;				// 行動ブロックのターン
		actionBlockLoopCount = 0;			// 行動ブロックのループ数

		DeathFlag = true;

		enemy_manager.attackInfo.SetWarning(null, EnemyID, GUID);
		enemy_manager.attackInfo.SetBalloon(null,MapData.BalloonType.Invalid, EnemyID);
	}

	/// <summary>
	/// True on the turn where the counter equals the block total, for example turn 3 of a 3-turn
	/// block.
	/// </summary>
	public bool IsActionTurn() {
		return actionBlockTurnTotal - actionBlockTurn == 0;
	}

	public int GetActionBlockTurnTotal() {
		return actionBlockTurnTotal;
	}

	/// <summary>
	/// Returns null when "Enemy_Connecters" is missing. A normal enemy at index 0 uses
	/// "Enemy_Connect_01"; a boss uses the pane under "Boss_Connecters".
	/// </summary>
	public IBuffPane GetBuffPane(){
		var enemyManager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		var connecters = GameObject.Find("Enemy_Connecters");
		if (connecters) {
			var index = enemyManager.GetEnemyIndex(this.GUID);
	
			var bossCheck = enemyManager.IsBoss(this.GUID);
			if (!(bossCheck)) {
				var connecterFindStr = string.Format("ip4_offset/Enemy_Connect_{0:D2}", index + 1);
				var connecter3DObject = connecters.transform.Find(connecterFindStr);

				return connecter3DObject.GetComponentInChildren<EnemyBuffPane>();
			}

			var bossConnecters = GameObject.Find("Boss_Connecters");
			return bossConnecters.GetComponentInChildren<BossBuffPane>();
		}
		
		return null;
	}

	/// <summary>
	/// Draws Count-1 random cut points in [0, max), sorts them and brackets them with 0 and max,
	/// then gives each type the gap that follows it. Example: max 5, types [a, b], cut 2 gives a=2
	/// and b=3. A repeated type name makes ToDictionary throw.
	/// </summary>
	Dictionary<string, int> Distribute(int max, List<string> paramList)
	{
		var randomTable = Enumerable.Range(0, paramList.Count - 1)
			.Select(_ => UnityEngine.Random.Range(0, max))
			.OrderBy(x => x).ToList();
		randomTable.Insert(0, 0);
		randomTable.Add(max);

		var result = paramList.Select((param, index) => new { param, index })
			.ToDictionary(p => p.param, p => randomTable[p.index + 1] - randomTable[p.index]);

		return result;
	}

	public ELEMENT Element
	{
		get
		{
			return element;
		}
		
		// The sprite follows the element only when IsElementSpriteUpdate is set and a display
		// object exists; the stored value changes either way.
		set {
			element = value;
			if (IsElementSpriteUpdate && enemy_disp != null)
			{
				enemy_disp.SetElement(value);
			}
		}
	}
}
