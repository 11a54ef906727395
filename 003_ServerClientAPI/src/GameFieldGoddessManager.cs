/*
 * Runs the lifecycle of a summoned goddess on the game field. Initialize creates a skill-effect
 * object and a banner from prefabs under the center panel. Appear adds turns and steps
 * continuityCount, which indexes the GODDESS_CONTINUE_RATE damage multipliers. Disappear and
 * SealGoddess restore the bottom field row and reset the counter. While the goddess is present,
 * the seven cells of row 0 are cleared and marked no-block, and their earlier statuses are kept in
 * GameFieldGemManager.bottomBlockStatus. OnWriteData and OnRestoreData carry this state across a
 * resume, and Initialize must run before any other call because the others use the objects and the
 * goddessSkill it creates.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// 女神も呼んでいただける機能.
/// </summary>
public class GameFieldGoddessManager : GameFieldManager<GameFieldGoddessManager>
{
	#region members

	/// <summary>
	/// Instantiated by Initialize; its goddess_skill_root component plays the appear animation for
	/// the current continuity count.
	/// </summary>
	[SerializeField] private GameObject goddessSkillRootPrefab = null;										//!< 女神スキルペーストのプレファブ
	/// <summary>
	/// Instantiated by Initialize; its goddes_advent component shows the turn count, the goddess
	/// message and the rate on the banner.
	/// </summary>
	[SerializeField] private GameObject goddessAppearPrefab = null;										//!< 女神が現れる確率の表示部分のプレファブ

	/// <summary>
	/// These four references are set by Initialize; the banner and skill-root calls elsewhere
	/// assume they are already assigned.
	/// </summary>
	private GameObject createdGoddessAppearEffectGameObject = null;										//!< 生成した女神が現れたときの女神スキル
	private GameObject createdGoddessBannerGameObject = null;												//!< 生成した女神が現れる確率の表示部分のゲームオブジェクト
	private goddess_skill_root createdGoddessSkillRoot = null;												//!< 生成した女神スキルペーストゲームオブジェクト（キャッシュ用）
	private goddes_advent createdGoddesAppear = null;															//!< 生成した女神が現れる確率の表示部分（キャッシュ用）

	/// <summary>
	/// Supplies the id, image_id and both dialogue arrays used by the message getters.
	/// </summary>
	private GoddessesData.GoddessData goddessData;																//!< 女神情報データベース
	
	/// <summary>
	/// Value meaning no goddess is active; the first Appear raises it to 0, the first index of the
	/// rate table.
	/// </summary>
	public const int INVALID_GODDESS_CONTINUE_COUNT = -1;													//!< 女神連打の無効値

	/// <summary>
	/// Next index into dialogue_atk; it cycles with each action message.
	/// </summary>
	private int actionMessage = 0;																				//!< アクションメッセージ
	/// <summary>
	/// Next index into dialogue_def for wait messages; it starts at NORMAL_START.
	/// </summary>
	private int waitMessage = 0;																					//!< ウェイトメッセージ表示

	/// <summary>
	/// Indexed by continuityCount (0 to 17). Appear stops incrementing at Length - 1, so the index
	/// stays in range: count 0 gives 1.1x and count 17 gives 3.0x.
	/// </summary>
	public static readonly float[] GODDESS_CONTINUE_RATE = new float[] { 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2.0f, 2.1f, 2.2f, 2.3f, 2.4f, 2.5f, 2.6f, 2.7f, 3.0f };		//!< 女神連打の倍率
			
	/// <summary>
	/// Fixed positions in dialogue_def: index 0 is the first-appearance line, 1 is the extension
	/// line, and 2 onward are wait lines.
	/// </summary>
	private enum DIALOGUE
	{
		START = 0,
		EXTEND = 1,
		NORMAL_START = 2,
	}

	/// <summary>
	/// Turns added by each Appear, including one made while the goddess is already present: a
	/// lastTurn of 1 becomes 4.
	/// </summary>
	private const int GoddessAppearAddTurn = 3;
	#endregion

	#region variable
	/// <summary>
	/// Gets the goddess identifier.
	/// </summary>
	/// <value>The goddess identifier.</value>
	public int goddessId
	{
		get
		{
			return this.goddessData.id;
		}
	}

	/// <summary>
	/// 女神が去るまでのターン数.
	/// </summary>
	public int lastTurn
	{
		// Appear raises it and Countdown lowers it; IsGoddessExist treats any value above 0 as
		// present.
		get;
		set;
	}

	/// <summary>
	/// 連打数.
	/// </summary>
	public int continuityCount
	{
		// -1 when no goddess is active, 0 on the first appearance, then +1 per further Appear up
		// to 17. Leaving resets it to -1.
		get;
		set;
	}

	/// <summary>
	/// 敵の攻撃をスキップする要求を出しているかどうか.
	/// </summary>
	public bool skipEnemyAttackReq
	{
		// This class only sets it true or restores it from resume data.
		get;
		set;
	}

	/// <summary>
	/// 女神攻撃をもう一回行う要求を出しているかどうか.
	/// </summary>
	public bool addAttackReq
	{
		// This class only sets it true or restores it from resume data.
		get;
		set;
	}

	/// <summary>
	/// 女神連打カウント.
	/// </summary>
	public int totalCount
	{
		// Incremented by every Appear with no cap, and not reset when the goddess leaves.
		get;
		set;
	}

	/// <summary>
	/// 女神能力.
	/// </summary>
	public GoddessSkill goddessSkill
	{
		get;
		set;
	}

	/// <summary>
	/// 女神が存在しているかどうか.
	/// </summary>
	public bool goddessExist
	{
		// True from Appear until the leave or seal coroutine's callback runs.
		get;
		set;
	}

	/// <summary>
	/// ゲーム開始時の女神出現演出の状態か.
	/// </summary>
	public bool goddessStart
	{
		// True from Appear until the end of DoAppear; InGameGoddess reports false while it is set.
		get;
		set;
	}

	/// <summary>
	/// 処理を止めているかどうか
	/// </summary>
	public bool isSequenceStop
	{
		// Set true at the start of Appear, Disappear and SealGoddess. Appear clears it 5 seconds
		// in; the leave paths clear it in their final callbacks.
		get;
		set;
	}
	#endregion

	#region Unity functions
	//! 開始時に呼ばれる.
	void Start()
	{
	}

	//! 更新時に呼ばれる.
	void Update()
	{
	}
	#endregion

	#region implements GameFieldParam virtual functions.
	/// <summary>
	///	データの復元.
	/// </summary>
	/// <param name="data">プレイデータ.</param>
	public override void OnRestoreData(PlayData data)
	{
		// goddessCount holds lastTurn; OnWriteData writes it under the same field.
		this.lastTurn = data.RESUME_INFO.GODDESS_INFO.goddessCount;
		this.goddessExist = data.RESUME_INFO.GODDESS_INFO.goddessExist;
		this.goddessStart = data.RESUME_INFO.GODDESS_INFO.goddessStart;
		this.continuityCount = data.RESUME_INFO.GODDESS_INFO.continueCount;
		this.skipEnemyAttackReq = data.RESUME_INFO.GODDESS_INFO.skipEnemyAttackReq;
		this.addAttackReq = data.RESUME_INFO.GODDESS_INFO.addAttackReq;
		// Restoring the saved bottom-row statuses lets a later Disappear put the row back as it
		// was before the goddess appeared.
		SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus = data.RESUME_INFO.GODDESS_INFO.bottomBlockStatus;
		// goddessSkill must already exist, so Initialize has to run before restoring.
		this.goddessSkill.Restore(data.RESUME_INFO.GODDESS_INFO);
		this.totalCount = data.RESUME_INFO.GODDESS_INFO.totalCount;

		// Visuals are reapplied only for a goddess that finished appearing and still has turns,
		// without replaying the appear sequence.
		if (this.InGameGoddess() == true)
		{
			if (goddessSkill.Skill == GoddessSkill.SKILL.DAMAGE_CUT)
			{
				// The barrier visual for DAMAGE_CUT is re-shown because the restored skill state
				// alone does not display it.
				goddessSkill.ToBehave<DamageCut>().BarrierEffect();
			}
			this.UpdateLastTurn();
			this.UpdateActionMessage();
			this.UpdateBottomBannerText();
			createdGoddesAppear.StartInAnimation();
			SingletonMonoBehaviour<GameFieldObject>.Instance.SetGoddessValidBottomIndex();
			// Clears the seven bottom cells at once, with no delay. Statuses are not re-saved here
			// because bottomBlockStatus was restored from the save data above.
			for (int i = 0; i < 7; i++)
			{
				SingletonMonoBehaviour<GameFieldGemManager>.Instance.BreakGem(i, 0, true);
				SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
				SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].Clear(BlockObject.FIELD_STATUS.RANGE);
			}
		}
	}

	/// <summary>
	/// Called when [write data].
	/// </summary>
	/// <param name="data">Data.</param>
	public override void OnWriteData(PlayData data)
	{
		// A fresh info object replaces any previous one, and each field mirrors what OnRestoreData
		// reads back.
		data.RESUME_INFO.GODDESS_INFO = new PlayData._GODDESS_INFO();
		data.RESUME_INFO.GODDESS_INFO.goddessCount = lastTurn;
		data.RESUME_INFO.GODDESS_INFO.goddessExist = this.goddessExist;
		data.RESUME_INFO.GODDESS_INFO.goddessStart = this.goddessStart;
		data.RESUME_INFO.GODDESS_INFO.skipEnemyAttackReq = this.skipEnemyAttackReq;
		data.RESUME_INFO.GODDESS_INFO.addAttackReq = this.addAttackReq;
		data.RESUME_INFO.GODDESS_INFO.bottomBlockStatus = SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus;
		data.RESUME_INFO.GODDESS_INFO.continueCount = this.continuityCount;
		this.goddessSkill.Write(data.RESUME_INFO.GODDESS_INFO);
		data.RESUME_INFO.GODDESS_INFO.totalCount = this.totalCount;
	}
	#endregion

	#region interface
	/// <summary>
	/// 初期化（同じインスタンスを使いまわすため）.
	/// </summary>
	/// <param name="goddessData">女神情報データベース</param>
	public void Initialize(GoddessesData.GoddessData goddessData)
	{
		// The same instance is reused across games, so every per-game field is reset here.
		this.isSequenceStop = false;
		this.goddessData = goddessData;

		// 生成する
		createdGoddessAppearEffectGameObject = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, goddessSkillRootPrefab);
		MenuUtil.SetLayer(createdGoddessAppearEffectGameObject, goddessSkillRootPrefab);
		createdGoddessSkillRoot = createdGoddessAppearEffectGameObject.GetComponent<goddess_skill_root>();
		// The skill root is set up with the goddess's image_id.
		createdGoddessSkillRoot.Setup(this.goddessData.image_id);

		// 女神が現れる確率を生成する
		createdGoddessBannerGameObject = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, goddessAppearPrefab);
		createdGoddesAppear = createdGoddessBannerGameObject.GetComponent<goddes_advent>();
		// The banner receives the whole goddess data record.
		createdGoddesAppear.Setup(this.goddessData);

		actionMessage = 0;
		// Wait messages start after the fixed start and extend entries.
		waitMessage = (int)DIALOGUE.NORMAL_START;

		// 連打カウントを初期化
		continuityCount = INVALID_GODDESS_CONTINUE_COUNT;

		// スキルを作成
		goddessSkill = GoddessSkill.Create();
	}

	/// <summary>
	/// ボイスデータをアタッチ.
	/// </summary>
	public void SetupVoice()
	{
		goddessSkill.SetupVoice();
	}

	/// <summary>
	/// 女神を出現させる.
	/// </summary>
	/// <param name="callback">コールバック.</param>
	public void Appear(UnityAction callback)
	{
		// Turns stack: calling Appear while the goddess is present extends her stay.
		this.lastTurn += GoddessAppearAddTurn;

		// Stops advancing at index 17. Only an Appear that advances the counter is reported to the
		// aggregation manager; -1 becomes 0 on the first call.
		if (continuityCount < GODDESS_CONTINUE_RATE.Length - 1)
		{
			continuityCount++;
			SingletonMonoBehaviour<GameFieldDataAggregationManager>.Instance.AddGoddessAppearCount();
		}

		// Counts every Appear, including those made after the cap.
		totalCount++;
		goddessStart = true;
		// Set before the coroutine starts and cleared 5 seconds into DoAppear.
		isSequenceStop = true;
		goddessExist = true;

		SingletonMonoBehaviour<GameSystem>.Instance.playScore.Add18();
		SingletonMonoBehaviour<GameSystem>.Instance.playScore.Enable18(true);

		// The callback runs only after the whole DoAppear sequence finishes.
		StartCoroutine(DoAppear(() =>
		{
			callback();
		}));
	}

	/// <summary>
	/// 女神を出現させる（コルーチン）.
	/// </summary>
	/// <param name="callback">コールバック.</param>
	private IEnumerator DoAppear(UnityAction callback)
	{
		// スキル
		createdGoddessSkillRoot.StartAnimation(continuityCount);

		// バナー
		createdGoddesAppear.SetTurnCount(lastTurn);
		// The start line is shown immediately, even for an extension; after the row clears it is
		// replaced by the extend line.
		createdGoddesAppear.SetGoddessMessage(this.GetMessageStart());
		// Reads GODDESS_CONTINUE_RATE[continuityCount], which is safe because Appear has already
		// raised the count to at least 0.
		this.UpdateBottomBannerText();

		// 女神出現中のレート表示（生やす＝女神BUFF中のレート表示）
		if (continuityCount > 0)
		{
			// The rate-up animation plays only for extensions (count 1 or more).
			createdGoddesAppear.StartRateUpAnimation();
		}

		// Timeline: the sequence stop is released after 5 seconds and the banner slides in after 1
		// more second. The first appearance takes about 5 + 1 + 7 × 0.02 + 0.8 ≈ 6.94 seconds.
		yield return new WaitForSeconds(5.0f);
		isSequenceStop = false;
		yield return new WaitForSeconds(1.0f);

		// 上部テキスト移動
		createdGoddesAppear.StartInAnimation();

		// ここで最下段のブロックの解放
		SingletonMonoBehaviour<GameFieldObject>.Instance.SetGoddessValidBottomIndex();
		// Only the first appearance clears the row; on an extension the row is already cleared.
		if (continuityCount == 0)
		{
			// 初めて無効化される場合のみ保持
			for (int i = 0; i < 7; i++)
			{
				// A status is saved only when its slot is ZERO (unsaved), so earlier saved values
				// are not overwritten. Disappear resets the slots to ZERO.
				if (SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus[i] == BlockObject.BLOCK_STATUS.ZERO)
				{
					SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus[i] = SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].getStatus();
				}
			}
			// Cells are cleared right to left, 0.02 seconds apart.
			for (int i = 6; i >= 0; i--)
			{
				SingletonMonoBehaviour<GameFieldGemManager>.Instance.BreakGem(i, 0, true);
				SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
				SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].Clear(BlockObject.FIELD_STATUS.RANGE);
				yield return new WaitForSeconds(0.02f);
			}
		}

		// ブロック解放中に表示するメッセージ
		if (continuityCount == 0)
		{
			// Count 0 plays the first-appearance voice and line; any higher count plays the
			// extension pair.
			this.PlayVoiceStart();
			this.UpdateStartMessage();
		} else {
			this.PlayVoiceExtend();
			this.UpdateExtendMessage();
		}

		yield return new WaitForSeconds(0.8f);
		// Once this is cleared, InGameGoddess can return true.
		goddessStart = false;
		callback();
	}

	/// <summary>
	/// 女神を去らせる.
	/// </summary>
	/// <param name="callback">コールバック.</param>
	public void Disappear(UnityAction callback)
	{
		// Bottom-row restore: a cell saved as anything but BLOCK_NOBLOCK (including the unsaved
		// ZERO) becomes BLOCK_NONE, and a saved BLOCK_NOBLOCK stays no-block. Each cell's element
		// is cleared and its slot is reset to ZERO so the next first appearance saves afresh.
		this.isSequenceStop = true;

		// 表示ブロック解放、ブロックステータスクリア
		for (int i = 0; i < 7; i++)
		{
			if (SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus[i] != BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK)
			{
				SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NONE);
			}
			else
			{
				SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
			}
			SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].setElement(ELEMENT.NONE);
			SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus[i] = BlockObject.BLOCK_STATUS.ZERO;
		}
		// Called after every row status has changed.
		SingletonMonoBehaviour<GameFieldObject>.Instance.CreateBgMesh();

		this.PlayVoiceBye();
		// The skill is deactivated before the exit animation starts.
		goddessSkill.InActivate();

		SingletonMonoBehaviour<GameSystem>.Instance.playScore.Enable18(false);
		// After the 1-second exit, state returns to no goddess; continuityCount back at -1 makes
		// the next Appear start at rate index 0.
		StartCoroutine(DoDisappear(() => {
			goddessExist = false;
			isSequenceStop = false;
			continuityCount = INVALID_GODDESS_CONTINUE_COUNT;
			callback();
		}));
	}

	/// <summary>
	/// 女神を去らせる（コルーチン）.
	/// </summary>
	/// <param name="callback">コールバック.</param>
	private IEnumerator DoDisappear(UnityAction callback)
	{
		createdGoddesAppear.StartOutAnimation();

		yield return new WaitForSeconds(1.0f);
		callback();
	}

	/// <summary>
	/// 邪神カースの呪いにより召喚を中断する.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SealGoddess(UnityAction callback)
	{
		// Clears the bottom row the same way as Disappear, but also shows the fxNGSign aura, moves
		// the banner to layer 25 and plays no farewell voice.
		this.isSequenceStop = true;

		// SEARCHの文字まわりにオーラを生成
		createdGoddesAppear.fxNGSign.SetActive(true);
		GameObjectExtension.SetLayer(createdGoddesAppear.gameObject, 25, true);

		// 表示ブロック解放、ブロックステータスクリア
		for (int i = 0; i < 7; i++)
		{
			if (SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus[i] != BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK)
			{
				SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NONE);
			}
			else
			{
				SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
			}
			SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].setElement(ELEMENT.NONE);
			SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus[i] = BlockObject.BLOCK_STATUS.ZERO;
		}
		SingletonMonoBehaviour<GameFieldObject>.Instance.CreateBgMesh();

		//女神のボイスなし
		goddessSkill.InActivate();

		SingletonMonoBehaviour<GameSystem>.Instance.playScore.Enable18(false);
		// The state reset matches Disappear, but the callback fires after about 2.0 seconds
		// instead of 1.0.
		StartCoroutine(this.SealDisappear(() =>
		{
			goddessExist = false;
			isSequenceStop = false;
			continuityCount = INVALID_GODDESS_CONTINUE_COUNT;
			callback();
		}));
	}

	/// <summary>
	/// 女神を突然去らせる（コルーチン）.
	/// </summary>
	/// <param name="callback">コールバック.</param>
	private IEnumerator SealDisappear(UnityAction callback)
	{
		yield return new WaitForSeconds(1.2f);

		// オーラエフェクトの終了処理
		createdGoddesAppear.fxNGSign.SetActive(false);
		// Tweens are rewound so the aura starts from its initial scale the next time it is shown.
		foreach (TweenScale scale in createdGoddesAppear.fxNGSign.GetComponentsInChildren<TweenScale>())
		{
			scale.ResetToBeginning();
		}

		// 通常の去り際を表示
		createdGoddesAppear.DisappearAnimation();

		yield return new WaitForSeconds(0.8f);
		callback();
	}

	/// <summary>
	/// ゲーム中に女神が現れていることが確認して設定する
	/// </summary>
	/// <returns>女神戦中</returns>
	public bool InGameGoddess()
	{
		//女神の開始時間でないとき、
		//かつ女神のドロップが残っていたら
		if (goddessStart == false && lastTurn > 0)
		{
			// True only when the appear sequence has finished and turns remain. During DoAppear
			// goddessStart is true, so this returns false.
			return true;
		}
		return false;
	}

	public bool IsGoddessExist()
	{
		// Unlike InGameGoddess, this ignores goddessStart, so it is already true while the appear
		// sequence is running.
		return (lastTurn > 0);
	}

	/// <summary>
	/// アクションメッセージの取得.
	/// </summary>
	/// <returns>アクションメッセージ</returns>
	private string GetMessageAction()
	{
		int ret = actionMessage;
		// Returns the current index, then advances it modulo DIALOGUE_ATK_NUM. With 3 lines the
		// order is 0, 1, 2, 0.
		actionMessage = (actionMessage + 1) % GoddessesData.GoddessData.DIALOGUE_ATK_NUM;
		return goddessData.dialogue_atk[ret];
	}

	/// <summary>
	/// スタートメッセージの取得.
	/// </summary>
	/// <returns>スタートメッセージ</returns>
	private string GetMessageStart()
	{
		return goddessData.dialogue_def[(int)DIALOGUE.START];
	}

	/// <summary>
	/// エクステンドメッセージの取得.
	/// </summary>
	/// <returns>エクステンドメッセージ</returns>
	private string GetMessageExtend()
	{
		return goddessData.dialogue_def[(int)DIALOGUE.EXTEND];
	}

	/// <summary>
	/// ウェイトメッセージの取得.
	/// </summary>
	/// <returns>ウェイトメッセージ</returns>
	private string GetMessageWait()
	{
		int ret = waitMessage;
		// Advances with wraparound, but a wrap to START jumps to NORMAL_START. With
		// DIALOGUE_DEF_NUM 5 the order is 2, 3, 4, 2, and entries 0 and 1 are skipped whenever the
		// count exceeds 2.
		waitMessage = (waitMessage + 1) % GoddessesData.GoddessData.DIALOGUE_DEF_NUM;
		if (waitMessage == (int)DIALOGUE.START)
		{
			waitMessage = (int)DIALOGUE.NORMAL_START;
		}
		return goddessData.dialogue_def[ret];
	}

	/// <summary>
	/// 女神カットインのディレイを取得.
	/// </summary>
	/// <returns>女神カットインのディレイ</returns>
	public int GetGoddessCutInDelay()
	{
		int ret = 0;
		// The base value drops by 24 per continuation, from 240 at count 0 to 144 at count 4, and
		// is 120 for higher counts and for -1. It is scaled by getMulTime(), halved and truncated;
		// count 2 at multiplier 1 gives 96.
		switch (continuityCount)
		{
			case 0:
				ret = (int)(240.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() / 2.0);
				break;

			case 1:
				ret = (int)(216.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() / 2.0);
				break;

			case 2:
				ret = (int)(192.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() / 2.0);
				break;

			case 3:
				ret = (int)(168.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() / 2.0);
				break;

			case 4:
				ret = (int)(144.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() / 2.0);
				break;

			default:
				ret = (int)(120.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() / 2.0);
				break;
		}
		return ret;
	}

	/// <summary>
	/// 女神力アップのダメージを取得する.
	/// </summary>
	/// <param name="damage">ダメージ</param>
	/// <returns>女神力アップのダメージ</returns>
	public CheckedLong GetEighteenPowerUpDamage(CheckedLong damage)
	{
		// With no active goddess, the bonus damage is 0.
		if (continuityCount == INVALID_GODDESS_CONTINUE_COUNT)
		{
			return (CheckedLong)0L;
		}

		// When setGoddess is 0, the damage is returned unscaled.
		if (SaveData.Data.setGoddess == 0)
		{
				return damage;
		}

		// Otherwise the damage is scaled by the current rate: 1000 at count 0 becomes 1000 × 1.1.
		return damage * GODDESS_CONTINUE_RATE[continuityCount];
	}

	/// <summary>
	/// 女神の現在のBUFFのレートを取得する.
	/// </summary>
	/// <returns>女神の現在のBUFFのレート</returns>
	public float GetGoddessBuffRate()
	{
		// Returns 0 when no goddess is active or setGoddess is 0, otherwise the table rate for the
		// current count.
		if (continuityCount == INVALID_GODDESS_CONTINUE_COUNT)
		{
			return 0;
		}

		if (SaveData.Data.setGoddess == 0)
		{
			return 0;
		}

		return GODDESS_CONTINUE_RATE[continuityCount];
	}

	/// <summary>
	/// 女神の位置を取得する.
	/// </summary>
	/// <returns>女神の位置</returns>
	public Vector3 GetGoddessPosition()
	{
		// Returns the zero vector before Initialize has created the banner.
		if (null != createdGoddesAppear)
		{
			return createdGoddesAppear.imageUITexture.transform.position;
		}
		return Vector3.zero;
	}

	/// <summary>
	/// 女神の残りのドロップ数カウントダウン.
	/// </summary>
	public void Countdown()
	{
		// The decrement is unconditional, so calling this at 0 makes lastTurn negative.
		lastTurn--;
		if (lastTurn <= 0)
		{
		}

		UpdateLastTurn();
	}

	/// <summary>
	/// 残りのターン数を更新する.
	/// </summary>
	public void UpdateLastTurn()
	{
		// Only the display is clamped: -1 shows 0 and 120 shows 99, while lastTurn itself keeps
		// its value.
		createdGoddesAppear.SetTurnCount(Mathf.Clamp(lastTurn, 0, 99));
	}
	#endregion

	#region actions
	/// <summary>
	/// 才能後スキル発動.
	/// </summary>
	/// <param name="callback">コールバック.</param>
	public void UseDiverAfterSkill(UnityAction callback)
	{
		// The callback fires after the cut-in, a 1-second pause and the diver-after skill
		// coroutine, which ends one frame plus 1 second later.
		StartCoroutine(this.ActivateIEnumerator(() =>
		{
			callback();
		}, this.SkillActivateDiverAfterIEnumerator()));
	}

	/// <summary>
	/// Same sequence as UseDiverAfterSkill, but it runs the enemy-after activation instead.
	/// </summary>
	public void UseEnemyAfterSkill(UnityAction callback)
	{
		StartCoroutine(this.ActivateIEnumerator(() =>
		{
			callback();
		}, this.SkillActivateEnemyAfterIEnumerator()));
	}

	/// <summary>
	/// スキル発動のコルーチン.
	/// </summary>
	/// <param name="callback">コールバック.</param>
	/// <param name="activateIEnumerator">スキル発動のコルーチン.</param>
	private IEnumerator ActivateIEnumerator(UnityAction callback, IEnumerator activateIEnumerator)
	{
		// Plays the cut-in, the battle voice and the next action line. Then it waits 1 second and
		// runs the given coroutine to completion before calling back.
		goddessSkill.CutIn_Attack();
		this.PlayVoiceBattle();
		this.UpdateActionMessage();
		yield return new WaitForSeconds(1.0f);
		yield return StartCoroutine(activateIEnumerator);
		callback();
	}

	/// <summary>
	/// 才能後スキル発動のコルーチン.
	/// </summary>
	private IEnumerator SkillActivateDiverAfterIEnumerator()
	{
		// The activation waits for the end of the current frame before it fires.
		yield return new WaitForEndOfFrame();
		goddessSkill.ActivateDiverAfter();
		yield return new WaitForSeconds(1.0f);
	}

	/// <summary>
	/// 敵行動後スキル発動のコルーチン.
	/// </summary>
	private IEnumerator SkillActivateEnemyAfterIEnumerator()
	{
		yield return new WaitForEndOfFrame();
		goddessSkill.ActivateEnemyAfter();
		yield return new WaitForSeconds(1.0f);
	}

	/// <summary>
	/// カットイン無しの女神のターンスキル発動.
	/// </summary>
	public void NotCutinTurnActivate()
	{
		goddessSkill.NotCutinTurnActivate();
	}

	/// <summary>
	/// 追加攻撃要求.
	/// </summary>
	public void AdditionalAttackReq()
	{
		this.addAttackReq = true;
	}

	/// <summary>
	/// 敵の攻撃をスキップする要求.
	/// </summary>
	public void SkipEnemyAttackReq()
	{
		this.skipEnemyAttackReq = true;
	}
	#endregion

	#region voice
	/// <summary>
	/// 開始ボイスの再生.
	/// </summary>
	private void PlayVoiceStart()
	{
		goddessSkill.PlayVoiceStart();
	}

	/// <summary>
	/// エクステンドボイスの再生.
	/// </summary>
	private void PlayVoiceExtend()
	{
		goddessSkill.PlayVoiceExtend();
	}

	/// <summary>
	/// バトルボイスの再生.
	/// </summary>
	private void PlayVoiceBattle()
	{
		goddessSkill.PlayVoiceBattle();
	}

	/// <summary>
	/// バイバイボイスの再生.
	/// </summary>
	private void PlayVoiceBye()
	{
		goddessSkill.PlayVoiceBye();
	}
	#endregion

	#region effect
	/// <summary>
	/// 女神のメッセージを更新する（ドロップ中に表示するメッセージ）.
	/// </summary>
	private void UpdateStartMessage()
	{
		createdGoddesAppear.SetGoddessMessage(this.GetMessageStart());
	}

	/// <summary>
	/// 女神のメッセージを更新する（ドロップ終了時間を延長するメッセージ）.
	/// </summary>
	private void UpdateExtendMessage()
	{
		createdGoddesAppear.SetGoddessMessage(this.GetMessageExtend());
	}

	/// <summary>
	/// 女神のメッセージを更新する（滞在ターン待ちメッセージ）.
	/// </summary>
	public void UpdateWaitMessage()
	{
		createdGoddesAppear.SetGoddessMessage(this.GetMessageWait());
	}

	/// <summary>
	/// 女神のメッセージを更新する（女神能力発動時のメッセージ）.
	/// </summary>
	private void UpdateActionMessage()
	{
		// Each call advances the action-message cycle.
		createdGoddesAppear.SetGoddessMessage(this.GetMessageAction());
	}

	/// <summary>
	/// 下部バナーを更新する.
	/// </summary>
	private void UpdateBottomBannerText()
	{
		// Splits the rate as text in InvariantCulture so the separator is '.': 1.1 gives (1, 1),
		// 2.5 gives (2, 5) and 3.0 prints as "3", giving (3, 0). continuityCount must be 0 to 17
		// here.
		string[] rate = GODDESS_CONTINUE_RATE[continuityCount].ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
		createdGoddesAppear.SetElementRate(int.Parse(rate[0]), rate.Length == 1 ? 0 : int.Parse(rate[1]));
		// Unlike UpdateLastTurn, this shows lastTurn unclamped.
		createdGoddesAppear.SetTurnCount(lastTurn);
	}
	#endregion
}
