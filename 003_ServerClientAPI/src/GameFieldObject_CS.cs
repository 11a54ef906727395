/*
 * Sets up a puzzle battle and launches the moving particle effects that carry damage, charge and
 * life points between grid cells, divers, enemies and the life gauge. Initialize runs first: it
 * resets status, tries to resume saved play, styles the wave label, loads the stage map, and
 * publishes shared references into GameSystem. It then decides drop boxes and their icons, loads
 * voices, sets scenario flags and starts score and gimmick managers. CreateField later seeds the
 * random generator, applies battle-start skills and builds gems, fixed cells and meshes. Each
 * effect method spawns a particle whose arrival callback applies the result: attackEnemyDelegate
 * for damage, the charge delegates for diver counters, and lifeChargeDelegate for the life gauge.
 */
using System;
using System.Linq;
using UnityEngine;

public partial class GameFieldObject : SingletonMonoBehaviour<GameFieldObject>
{
	/// <summary>
	/// Reload true skips the resume attempt and gem data loading, and is passed on to
	/// diverManager.Initialize. Later steps read the map through GameSystem, so the stage load must
	/// come before the shared references are assigned and before battleTextManager reads
	/// mapData.Info.
	/// </summary>
	public void Initialize(bool Reload = false)
	{
		var globalParam = SingletonMonoBehaviour<GlobalParamObject>.Instance;

		// 初期化
		this.GameStatus = GAME_STATUS.NONE;
		// Both statuses reset before the resume check, so GameStatus stays NONE unless Resume
		// succeeds; the puzzle-start tracking near the end fires only while it is NONE, which
		// keeps a resumed game from reporting a new start.
		this.GameStatusNext = GAME_STATUS.NONE;

		// 初期最初作成
		SingletonMonoBehaviour<GameSystem>.Instance.playData.WriteDataFirst();

		// セーブデータの存在チェック
		if ((string.IsNullOrEmpty(SaveData.Data.resumeEvent) &&
            SingletonMonoBehaviour<GameSystem>.Instance.playData.IsExistData(false)) &&
            !Reload)
		{
			// Resume is attempted only when no resume event is pending, saved play data exists and
			// this is not a reload; if Resume returns false the game starts fresh with status
			// NONE.
			if (SingletonMonoBehaviour<GameSystem>.Instance.playData.Resume())
			{
				this.GameStatus = GAME_STATUS.RESUME;
			}
		}

		// Null means no ranking-specific colour was chosen; the default colour is filled in after
		// the switch.
		Color? waveLabelColor = null;

		// Special stage type 3 is the same type that selects ranking start data for drop icons and
		// score coefficients further down.
		if (globalParam.SpecialStageType == 3)
		{

			switch (globalParam.SpecialRankingType)
			{
				// 全国ランキング.
				case RankingType.EIGHTEEN:
					// MakePixelPerfect resizes the widget to the swapped sprite's own size, so the
					// label is not stretched to the old sprite's dimensions.
					UISprite topLabel = waveRoot.transform.Find("wave_label").GetComponent<UISprite>();
					topLabel.spriteName = "label_02";
					UIWidget topAdjust = topLabel.GetComponent<UIWidget>();
					topAdjust.MakePixelPerfect();
					break;

				case RankingType.ELEMENT:
				{
					// The same SpecialRankingAttribution integer picks both the colour (cast to
					// ELEMENT) and this suffix, so it must lie within 0..4 or the array index
					// below throws.
					string[] ELEMENT_NAME = new string[]
					                            {
						                            "w", "r", "b", "g", "p"
					                            };
					// An attribution matching none of the cases leaves waveLabelColor null, so the
					// default colour is used.
					switch ((ELEMENT)globalParam.SpecialRankingAttribution)
					{
						case ELEMENT.WHITE:
							waveLabelColor = new Color(0.4392157f, 0.4392157f, 0.4392157f); // 112/255
							break;

						case ELEMENT.RED:
							waveLabelColor = new Color(1f, 0.21960784f, 0.21960784f); // 56/255
							break;

						case ELEMENT.BLUE:
							waveLabelColor = new Color(0.13333334f, 0.30588236f, 0.9490196f); // 34/255,78/255,242/255
							break;

						case ELEMENT.GREEN:
							waveLabelColor = new Color(0.18431373f, 0.75686276f, 0.19215687f); // 47/255,193/255,49/255
							break;

						case ELEMENT.PURPLE:
							waveLabelColor = new Color(0.7882353f, 0.06666667f, 0.83137256f); // 201/255,17/255,212/255
							break;
					}

					// 属性別別.
					Transform waveLabelLeftRoot = waveRoot.transform.Find("wave_label");
					Transform waveLabelLeft = waveLabelLeftRoot.transform;
					// The base label moves to x = -285 while keeping its y and z, leaving room for
					// the element sprite activated below.
					waveLabelLeft.localPosition = new Vector3(-285f, waveLabelLeft.localPosition.y, waveLabelLeft.localPosition.z);

					UISprite leftLabel = waveLabelLeftRoot.GetComponent<UISprite>();
					leftLabel.spriteName = "label_03_base";
					UIWidget leftAdjust = leftLabel.GetComponent<UIWidget>();
					leftAdjust.MakePixelPerfect();

					UISprite rightLabel = waveRoot.transform.Find("wave_label_element").GetComponent<UISprite>();
					// Both the GameObject and the sprite component are switched on; with
					// attribution 1 the sprite name becomes "label_03_r".
					rightLabel.gameObject.SetActive(true);
					rightLabel.enabled = true;
					rightLabel.spriteName = "label_03_" + ELEMENT_NAME[globalParam.SpecialRankingAttribution];
					UIWidget rightAdjust = rightLabel.GetComponent<UIWidget>();
					rightAdjust.MakePixelPerfect();
				}
					break;
			}
		}

		if (waveLabelColor == null)
		{
			// Applies whenever no element colour was set, including every non-ranking stage.
			waveLabelColor = new Color(0.9254902f, 0, 0.36078432f); // 236/255 0 / 92/255
		}

        // The wave root and the turn root receive the same colour, so both stage number plates
        // always match.
        waveRoot.transform.Find("stageNum_mat").GetComponent<UIWidget>().color = waveLabelColor.Value;
        waveTurnRoot.transform.Find("stageNum_mat").GetComponent<UIWidget>().color = waveLabelColor.Value;


        // ステージロード.
        if (globalParam.SpecialStageType != 0)
        {
            // Type 4 loads with a "substory_stage_" prefix and any other non-zero type with
            // "stage_"; an EventStageName of "abc" with type 4 loads "substory_stage_abc".
            if (globalParam.SpecialStageType == 4)
            {
                // サブストーリー.
                SingletonMonoBehaviour<RootController>.Instance.mapData.LoadFromNameSubstory("substory_stage_" + globalParam.EventStageName);
            }
            else
            {
                // イベントステージ.
                SingletonMonoBehaviour<RootController>.Instance.mapData.LoadFromNameSp("stage_" + globalParam.EventStageName);
            }
        }
        else
        {
		// A normal stage cannot load without stageInfo, so StartReady is cleared and the scene
		// switches to "MpStage", returning before any of the setup below.
		if (globalParam.stageInfo == null)
		{
			StartReady = false;
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpStage", false);
			return;
		}

		SingletonMonoBehaviour<RootController>.Instance.mapData.LoadFromName(globalParam.stageInfo.set);

		// A stageId of 0 resets both the selected stage number and id to 0.
		if (globalParam.stageInfo.stageId == 0)
		{
			SaveData.SelectStageNo = 0;
			SaveData.SelectStageId = 0;
		}
        }
		// オブジェクト割り当て
		this.enemy_manager = GameObject.Find("EnemyManager").GetComponent<EnemyManager>();
		// Both managers are found by GameObject name; if either object is missing, Find returns
		// null and GetComponent throws.
		this.enemy_atk_manager = GameObject.Find("EnemyAttackManager").GetComponent<EnemyAttackManager>();

		// ゲームシステムと共有.
		SingletonMonoBehaviour<GameSystem>.Instance.field = this;
		// GameSystem receives references to this field and the RootController data sets; code
		// after this reads the map through GameSystem.
		SingletonMonoBehaviour<GameSystem>.Instance.param = gp;

		SingletonMonoBehaviour<GameSystem>.Instance.diverData = SingletonMonoBehaviour<RootController>.Instance.diverData;
		SingletonMonoBehaviour<GameSystem>.Instance.skillData = SingletonMonoBehaviour<RootController>.Instance.skillData;
		SingletonMonoBehaviour<GameSystem>.Instance.enemyData = SingletonMonoBehaviour<RootController>.Instance.enemyData;
		SingletonMonoBehaviour<GameSystem>.Instance.mapData = SingletonMonoBehaviour<RootController>.Instance.mapData;

		SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager = enemy_manager;
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager = enemy_atk_manager;


		// バトルテキスト呼び出し.
		battleTextManager.Initialize(SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info);


		// ジェム生成データ
		if (!Reload)
		{
			// Gem generation data is loaded only on a first entry, not on reload.
			GemManager.gemLoad();
		}

		// ドロップボックスの個数決定.
        if (!SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
        {
		// Only when not connected: each of four boxes is rolled independently. Random.Range(0,
		// 100) with ints returns 0..99, and a box index is added when its rate is at least the
		// roll, so a rate of 30 adds it with a 31% chance, a rate of 0 still with 1%, and 99 or
		// more always. When connected the list is left unchanged here.
		globalParam.dropBoxs.Clear();
		if (globalParam.stageInfo != null)
		{
			MapData.StageReward stageReward = globalParam.stageInfo.reward;
			if (stageReward != null)
			{
				if (stageReward.treasure_box1_drop_rate >= UnityEngine.Random.Range(0, 100))
		            globalParam.dropBoxs.Add(0);
				if (stageReward.treasure_box2_drop_rate >= UnityEngine.Random.Range(0, 100))
					globalParam.dropBoxs.Add(1);
				if (stageReward.treasure_box3_drop_rate >= UnityEngine.Random.Range(0, 100))
					globalParam.dropBoxs.Add(2);
				if (stageReward.treasure_box4_drop_rate >= UnityEngine.Random.Range(0, 100))
					globalParam.dropBoxs.Add(3);
			}
		}
        }

		// ドロップボックスのイメージを決定.
		if (globalParam.stageInfo != null)
		{
			MapData.StageReward stageReward = globalParam.stageInfo.reward;
			if (stageReward != null)
			{
				// Icons are rebuilt only when a reward exists; each entry of 10 or more maps to
				// icon 10, and any other entry is passed to treasureBoxIcon as a box index.
				globalParam.dropBoxsImage.Clear();
				foreach (int cnt in globalParam.dropBoxs)
				{
					if (cnt >= 10)
					{
						globalParam.dropBoxsImage.Add(10/* 全開封モード */);
						continue;
					}
					globalParam.dropBoxsImage.Add(stageReward.treasureBoxIcon(cnt));
				}
			}
		}

		// ドロップボックスのイメージを決定(SP用).
		if (globalParam.SpecialStageType != 0)
		{
			// For any special stage the icons built above are discarded and rebuilt from server
			// start data, ranking data for type 3 and event data otherwise, adding one icon per
			// box flagged as dropped in order 1 to 4.
			globalParam.dropBoxsImage.Clear();
			//SP時のみ追加.
			if (globalParam.SpecialStageType == 3)
			{
				//ランキング用.
				if (SCAPI_GameStartRanking.Data.TREASURE_BOX1_DROP)
					globalParam.dropBoxsImage.Add(SCAPI_GameStartRanking.Data.REWARD_ITEM_DATAS.treasurebox1Reward.treasurebox_icon);
				if (SCAPI_GameStartRanking.Data.TREASURE_BOX2_DROP)
					globalParam.dropBoxsImage.Add(SCAPI_GameStartRanking.Data.REWARD_ITEM_DATAS.treasurebox2Reward.treasurebox_icon);
				if (SCAPI_GameStartRanking.Data.TREASURE_BOX3_DROP)
					globalParam.dropBoxsImage.Add(SCAPI_GameStartRanking.Data.REWARD_ITEM_DATAS.treasurebox3Reward.treasurebox_icon);
				if (SCAPI_GameStartRanking.Data.TREASURE_BOX4_DROP)
					globalParam.dropBoxsImage.Add(SCAPI_GameStartRanking.Data.REWARD_ITEM_DATAS.treasurebox4Reward.treasurebox_icon);
			}
			else
			{
				//イベント用.
				if (SCAPI_GameStart.Data.TREASURE_BOX1_DROP)
					globalParam.dropBoxsImage.Add(SCAPI_GameStart.Data.REWARD_ITEM_DATAS.treasurebox1Reward.treasurebox_icon);
				if (SCAPI_GameStart.Data.TREASURE_BOX2_DROP)
					globalParam.dropBoxsImage.Add(SCAPI_GameStart.Data.REWARD_ITEM_DATAS.treasurebox2Reward.treasurebox_icon);
				if (SCAPI_GameStart.Data.TREASURE_BOX3_DROP)
					globalParam.dropBoxsImage.Add(SCAPI_GameStart.Data.REWARD_ITEM_DATAS.treasurebox3Reward.treasurebox_icon);
				if (SCAPI_GameStart.Data.TREASURE_BOX4_DROP)
					globalParam.dropBoxsImage.Add(SCAPI_GameStart.Data.REWARD_ITEM_DATAS.treasurebox4Reward.treasurebox_icon);
			}
		}

		// 箱Drop確認
		this.enemy_manager.DropEnemyCheck(globalParam.dropBoxsImage);


		// 各Divers情報取得.
        if (!SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
        {
		    // Diver information is fetched from the local database only when not connected.
		    SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo();
        }

		// 探索者初期化
		this.diverManager.Initialize(Reload);

		// 女神初期化
		GoddessesData.GoddessData goddessData = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[(SaveData.Data.setGoddess == 0) ? 99 : SaveData.Data.setGoddess];
		this.goddessManager.Initialize(goddessData);

		// 敵のボイスをロード.
		globalParam.getElement.Clear();
		// Walks every enemy of every wave, skipping ids absent from EnemySets; the start, win and
		// lose voices load only when set, and each entry of the damage and attack lists loads
		// separately. An enemy appearing in several waves is loaded again for each appearance.
		foreach (MapData.WaveSet w in SingletonMonoBehaviour<RootController>.Instance.mapData.WaveSets)
		{
			foreach (MapData.Enemy e in w.enemies)
			{
				int enemyId = e.enemyID;
				if ( SingletonMonoBehaviour<RootController>.Instance.enemyData.EnemySets.ContainsKey(enemyId))
				{
					EnemiesData.EnemyData ed = SingletonMonoBehaviour<RootController>.Instance.enemyData.EnemySets[enemyId];
					if (ed.voiceStart != null)
						SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(enemyId, "voiceStart", ed.voiceStart);
					if (ed.voiceWin != null)
						SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(enemyId, "voiceWin", ed.voiceWin);
					if (ed.voiceLose != null)
						SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(enemyId, "voiceLose", ed.voiceLose);
					foreach (string voice in ed.voiceDmg)
					{
						SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(enemyId, "voiceDmg", voice);
					}
					foreach (string voice in ed.voiceAtk_long)
					{
						SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(enemyId, "voiceAtk_long", voice);
					}
					foreach (string voice in ed.voiceAtk_short)
					{
						SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(enemyId, "voiceAtk_short", voice);
					}
				}
			}
		}

		// Goddess voices are prepared after enemy voices, once the goddess was initialized above.
		goddessManager.SetupVoice();

		// 演出.
		if (globalParam.SpecialStageType == 0)
		{
			// 演出あり.
			if (!SaveData.IsClearStage(SaveData.SelectStageNo))
			{
				// On a normal stage the wave event plays only while the selected stage is not
				// cleared, keyed by SelectStageNo.
				this.b_wave_event = true;
				this.wave_event_id = SaveData.SelectStageNo;
			}
		}
		else
		{
			// 演出あり.
			bool notCleared = globalParam.EventClearCount <= 0;

			// Special stages play the event only when EventClearCount is 0 or less, keyed by
			// EventStageID.
			if (notCleared)
			{
				this.b_wave_event = true;
				this.wave_event_id = globalParam.EventStageID;
			}
		}

		// The scenario flag forces the event on whatever the clear state; for normal stages the
		// key switches to SelectStageId instead of SelectStageNo.
		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.isShowScenario)
		{
			if (globalParam.SpecialStageType == 0)
			{
				wave_event_id = SaveData.SelectStageId;
			}
			else
			{
				wave_event_id = globalParam.EventStageID;
			}
			b_wave_event = true;
		}

		// ステージギミックを生成
		this.stageGimmickManager.Initialize();


		// Tapjoy：ゲーム開始イベント
		if (SCAPI_Analystycs.enable)
		{
			// Sent only when analytics is enabled, and it logs SelectStageNo even on special
			// stages.
			TapjoyUnity.Tapjoy.TrackEvent("Play", "Start", SaveData.SelectStageNo);
		}

		// アジャスト.
		if (this.GameStatus == GAME_STATUS.NONE)
		{
			// パズル開始時に通知.
			AdjustSDKManager.TrackEvent_StartPuzzle((StageType)SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType);
		}


		// コンティニューカウント.
		globalParam.GameContinueCount = 0;


		// スコア.
		SingletonMonoBehaviour<GameSystem>.Instance.playScore.InitScore();

		// パズルスコア.
        SCAPI_GameStart._CLIENT_COEFFICIENT cc = (globalParam.SpecialStageType == 3) ?
                                                    SCAPI_GameStartRanking.Data.CLIENT_COEFFICIENT :
                                                    SCAPI_GameStart.Data.CLIENT_COEFFICIENT;
        // Type 3 takes the coefficients from ranking start data; every other type, normal stages
        // included, takes them from event start data.
        SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.Initialize(cc);


        // Gem status data comes from the trap data of the map that was just loaded.
        SingletonMonoBehaviour<RootController>.Instance.gemStatusData.Load(SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info.trapdata);


        // データ集計.
        dataAggregationManager.Initialize();


        // 探索者情報を記録しておく.
        PlayLog.SetDiverInfo(diverManager.diver_manager.GetDivers());


        // ジェムスケール調整
        GemManager.AdjustGemScale(RootViewController.screenHeight);

        // フィールドエフェクト調整
        AdjustFieldEffect(RootViewController.screenHeight);
	}
	/// <summary>
	/// Rebuilds the visible state after a resume: drop rate pane, BGM played immediately, wave
	/// display and background, pause button and the movable field.
	/// </summary>
	private void ResumeInitialize()
	{
		//ドロップレート表示
		SingletonMonoBehaviour<FieldBuffPane>.Instance.GetBuffPane<DropRatePane>().SetDropRateUI(this.GemManager.ColorDropRateIsUp, false);

		// BGM再生
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(playBgmID_Now, SoundManager.BGM_CONNECT.IMMIDIATE);

		// EnemyWaveCount indexes WaveSets directly, while the display count is shown plus one, so
		// EnemyWaveCountDisp 2 shows wave 3; the wave counts as a boss wave only when its type is
		// exactly "boss".
		MapData.WaveSet curr = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[this.enemy_manager.EnemyWaveCount];
		SetWave(this.enemy_manager.EnemyWaveCountDisp + 1 , this.enemy_manager.EnemyWaveCountMaxDisp, curr.type == "boss" , curr.extra );
		backgroundManager.SetWaveBg(this.enemy_manager.EnemyWaveCount, true);

		// ポーズ
		uiManager.ResetPauseButton(PauseButtonCallback);

		stageGimmickManager.VisibleMoveField();
	}

	/// <summary>
	/// True only while GameStatus is RESUME, which Initialize sets after a successful Resume.
	/// </summary>
	public bool IsResumeStart()
	{
		return this.GameStatus == GAME_STATUS.RESUME;
	}

	/// <summary>
	/// Order matters here: rates are reset before skills modify them, and both happen before gems
	/// are generated.
	/// </summary>
	private void CreateField()
	{
		isFirstSetup = false;

		// シードの設定
		if (SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gemRandom > 0
			&& !SaveData.IsClearStage(SaveData.SelectStageNo))
		{
			// gemRandom seeds only uncleared stages, but gemSeed is applied afterward regardless
			// of clear state and wins, so gemRandom 5 with gemSeed 7 leaves the seed at 7; if
			// neither is positive the generator is left as it was.
			UnityEngine.Random.seed = SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gemRandom;
		}
		if (SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gemSeed > 0)
		{
			UnityEngine.Random.seed = SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gemSeed;
		}

		// 各エレメント確率をデフォルトの値に戻しておく
		GemManager.SetDefaultRates();

		// バトル開始時に発動する効果を実行
		odSkillManager.Invoke<GemProbabilityUp_Base>(0);
		// These start-of-battle effects run after SetDefaultRates and before
		// GemManager.CreateField, so probability changes act on the default rates and affect the
		// first generated field.
		odSkillManager.Invoke<PowerGemProbabilityUp_Base>(0);
		odSkillManager.Invoke<DiverStatusUp_FixedValue_Base_ForDiver>(0);
		odSkillManager.Invoke<DiverStatusUp_PercentageValue_Base>(0);
		odSkillManager.Invoke<DiverSkillCharge_All>(0);

		// ヒールスキルのカウンターをリセット
		var healingDivers = diverManager.diver_manager.GetDivers().Where(x => x.skill != null && x.skill.ProgID.Contains("healDiver"));
		// Only divers whose skill ProgID contains "healDiver" are reset, and their skill is cast
		// to SkillHeal; the reset value is Healpoint / 100 times p_heal, so Healpoint 150 and
		// p_heal 20 give 30.
		foreach (var it in healingDivers)
		{
			var heal = (SkillHeal)it.skill;
			heal.ResetHealPoint(it.Healpoint / 100f * SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[it.SkillID].p_heal);
		}

		// ジェムの生成
		GemManager.CreateField();

		// マップに固定されている属性を適用
		int initSetCount = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets.Count;
		// Fixed map cells are applied after the gems exist, each as an enemy attack at (x, y) with
		// its status.
		for (int j = 0; j < initSetCount; j++)
		{
			int x = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[j].x;
			int y = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[j].y;
			int status = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[j].status;
			this.enemy_atk_manager.SetEnemyAttack(x, y, status, 0);
		}

		// メッシュを生成
		MapData.FieldInfo info = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info;
		// The background mesh is built from the freshly generated field blocks at the FIELD_W by
		// FIELD_H2 size.
		bgGrid.CreateMesh(ref GemManager.fieldBlocks, global.FIELD_W, global.FIELD_H2);
        bgGrid.SetImage(SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info.FrontImageName);
		bgGrid.SetImage(info.FrontImageName);

		// 背景を生成
		backgroundManager.SetBackImage();
        backgroundManager.SetPitFallImage();
		// The background starts at wave 0.
		backgroundManager.SetWaveBg(0, true);
	}

	/// <summary>
	/// Clears the connect state of every selected block, empties the selection, resets its element
	/// to MULTI, forgets the last touched object and recalculates the combo from the empty
	/// selection.
	/// </summary>
	private void ResetBlockList()
	{
		for (int i = 0; i < this.selList.Count; i++)
		{
			this.selList[i].Clear(BlockObject.BLOCK_STATUS.BLOCK_CONNECT);
		}
		this.selList.Clear();
		this.selListElement = ELEMENT.MULTI;
		this.touchObjectOld = null;
		CalcBlockCombo();
	}

	/// <summary>
	/// Rebuilds the background mesh from the current field blocks, for use after the field changes.
	/// </summary>
	public void CreateBgMesh()
	{
		bgGrid.CreateMesh(ref GemManager.fieldBlocks, global.FIELD_W, global.FIELD_H2);
		bgGrid.ReBuild();
	}
	/// <summary>
	/// Launches from the diver's face toward an enemy; an excluded diver produces no effect. The
	/// target position is captured at launch, and on arrival attackEnemyDelegate receives it along
	/// with the diver index.
	/// </summary>
	public void CreateEffectToEnemy(int diverIndex, int enemyIndex, CheckedLong point,
		GameFieldEffectManager.EFFECT_ID effectId, ELEMENT effectElement)
	{
            DiverObject diver = diverManager.diver_manager.Diver(diverIndex);
		if (diver.Status == DiverObject.STATUS.EXCLUDE)
		{
			return;
		}
		Vector3 diverPos = diver.GetFacePosition();

		Vector3 destPos = enemy_manager.GetEnemyTargetPos(enemyIndex);

		this.EffectManager.CreateEffectToTarget(effectId,
		                                        diverPos,
		                                        destPos,
		                                        effectElement,
			                                    () =>
			this.attackEnemyDelegate(enemyIndex,
			                         destPos,
			                         point, enemyIndex, diverIndex));
	}

	/// <summary>
	/// Starts from a grid cell instead of a diver, passing -1 as diverIndex to attackEnemyDelegate.
	/// </summary>
	public void CreateEffectToEnemy(int x, int y, int enemyIndex, CheckedLong point,
		GameFieldEffectManager.EFFECT_ID effectId, ELEMENT effectElement)
	{
		Vector3 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);

		Vector3 destPos = enemy_manager.GetEnemyTargetPos(enemyIndex);
		this.EffectManager.CreateEffectToTarget(effectId,
		                                        pos,
		                                        destPos,
		                                        effectElement,
		                                        () =>
			this.attackEnemyDelegate(enemyIndex,
			                         destPos, point,
			                         enemyIndex, -1));
	}

	/// <summary>
	/// Applies the hit, passing the enemy index twice. When isDiverSkillCounter is set, one turn is
	/// added and the flag cleared, so it counts once for the first hit; each hit decrements the
	/// one-turn kill counter.
	/// </summary>
	public void attackEnemyDelegate(int EnemyIndex, Vector3 TargetPos, CheckedLong Point, int enemyIndex, int diverIndex)
	{
			enemy_manager.SetHitDamage(EnemyIndex, TargetPos, Point, enemyIndex, diverIndex);


		if (isDiverSkillCounter)
		{
			SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddTurn();
		}
		isDiverSkillCounter = false;

		SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.CalcOneTurnKillCountCount--;
	}

	/// <summary>
	/// ブロックから探求者へのエフェクト
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <param name="diverIndex"></param>
	/// <param name="point"></param>
	/// <param name="Type"></param>
	private void CreateEffectToDiver(int x, int y, int diverIndex, CheckedLong point,
                                   DiverObject.ELEMENT_TYPE Type = DiverObject.ELEMENT_TYPE.MAIN)
	{

		// Positions and element are computed before the excluded check, so an excluded diver still
		// needs a valid face position. Type decides whether arrival updates the main or the sub
		// charge counter.
		DiverObject diver = diverManager.diver_manager.Diver(diverIndex);
		GameFieldEffectManager.EFFECT_ID id = GameFieldEffectManager.EFFECT_ID.BLOCK_TO_DIVER;
		Vector3 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);
		Vector3 target_pos = diver.GetFacePosition();
		ELEMENT effectElement = diver.GetElement(Type);
		if (diver.Status == DiverObject.STATUS.EXCLUDE)
		{
			return;
		}

		SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffectToTarget(id, pos, target_pos, effectElement,
			() =>
			{
		if(Type == DiverObject.ELEMENT_TYPE.MAIN)
		{
			this.attackChargeDiverDelegate(target_pos, point, diverIndex);
		}else 
		{
			this.attackChargeDiverDelegateSub(target_pos, point, diverIndex);
		}
			});
	}

	/// <summary>
	/// ブロック消化->Divers
	/// </summary>
	/// <param name="pos"></param>
	/// <param name="point"></param>
	/// <param name="param"></param>
	private void attackChargeDiverDelegate(Vector3 pos, CheckedLong point, int param)
	{
		// Only positive points update the counter. The displayed start is ChargePoint minus point,
		// clamped at zero, so ChargePoint 120 and point 50 give 70; the label is coloured by the
		// diver's main element.
		if (point > CheckedLong.Zero)
		{
            DiverObject diver = diverManager.diver_manager.Diver(param);

			GameObject chargeValue = diver.ChargeNumber;
			CheckedLong point_old = diver.ChargePoint - point;
			CheckedLong point_value = (CheckedLong.Zero < point_old) ? point_old : CheckedLong.Zero;
            UILabel ul = MenuUtil.LabelNumber(chargeValue, "pos/charge_value", point_value, point, GameWait_CountUp);
			ul.color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[(int)diverManager.diver_manager.Diver(param).Element];

			Animator myAnimator = chargeValue.GetComponent<Animator>();
			// When the counter animation is idle or ended the "combo" trigger is set, otherwise
			// "start".
			if (myAnimator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.charge_idle") ||
			    myAnimator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.charge_end"))
			{
				MenuUtil.SetTrigger(chargeValue, null, "combo");
			}
			else
			{
				MenuUtil.SetTrigger(chargeValue, null, "start");
			}
			diverManager.diver_manager.Diver(param).FaceIcon.Attack(true);
		}
	}

	private void attackChargeDiverDelegateSub(Vector3 pos, CheckedLong point, int param)
	{
		if (point > CheckedLong.Zero)
		{
			DiverObject diver = diverManager.diver_manager.Diver(param);

			GameObject chargeValue = diver.ChargeNumberSub;
			// The sub counter sits at its origin when any selected block matches the diver's main
			// element, and 60 units higher otherwise.
			if (this.selectedBlocks.Any(b => b.element == diver.Element))
            {
                chargeValue.transform.localPosition = Vector3.zero;
            }
            else
            {
                chargeValue.transform.localPosition = Vector3.up * 60f;
            }
           	CheckedLong pointOld = diver.ChargePointSub - point;
			CheckedLong point_value = (CheckedLong.Zero < pointOld) ? pointOld : CheckedLong.Zero;
            UILabel ul = MenuUtil.LabelNumber(chargeValue, "pos/charge_value", point_value, point, GameWait_CountUp);
			ul.color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[(int)diverManager.diver_manager.Diver(param).ElementSub];

			Animator myAnimator = chargeValue.GetComponent<Animator>();
			if (myAnimator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.charge_idle") ||
			    myAnimator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.charge_end"))
			{
				MenuUtil.SetTrigger(chargeValue, null, "combo");
			}
			else
			{
				MenuUtil.SetTrigger(chargeValue, null, "start");
			}
			diverManager.diver_manager.Diver(param).FaceIcon.Attack(true);
		}
	}


	/// <summary>
	/// ブロック->ライフゲージへのエフェクト
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <param name="point"></param>
	/// <param name="element"></param>
	public void CreateEffectToLife(int x, int y, CheckedLong point, ELEMENT element,
			GameFieldEffectManager.EFFECT_ID effectId = GameFieldEffectManager.EFFECT_ID.PTCL_A,
			Action playDamageSE = null)
	{
		// The effect is created with an empty callback and the real one is set afterwards,
		// carrying point and element to lifeChargeDelegate; lifeChargeDelegateCount is incremented
		// once for each effect launched this way.
		GameFieldEffectManager.EFFECT_ID id = effectId;
		Vector3 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);
		Vector3 target_pos = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject.transform.position;

		var effect = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffectToTarget(id, pos, target_pos, element, () => { });
		effect.random_circle = 0f;
		effect.AttackPoint = point;
		effect.callBackParam = (int)element;
		effect.callBack = (vPos, vPoint, vParam) =>
			{
                lifeChargeDelegate(vPos, vPoint.ToInt(), vParam);
			};
		lifeChargeDelegateCount++;
	}

	/// <summary>
	/// 特定のEnemyIndexからライフゲージへのEffectを作る
	/// </summary>
	/// <param name="enemyIndex"></param>
	/// <param name="point"></param>
	/// <param name="element"></param>
	public void CreateEffectToLife(int enemyIndex, CheckedLong point, ELEMENT element)
	{
		// Same as the grid version but starting at the enemy and with the point negated, so 40
		// arrives as -40.
		GameFieldEffectManager.EFFECT_ID id = GameFieldEffectManager.EFFECT_ID.ENEMY_TO_LIFE;
		Vector3 pos = this.enemy_manager.GetEnemyTargetPos(enemyIndex);
		Vector3 target_pos = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject.transform.position;

		var effect = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffectToTarget(id, pos, target_pos, element, () => { });
		effect.random_circle = 0f;
		effect.AttackPoint = -point;
		effect.callBackParam = (int)element;
		effect.callBack = (vPos, vPoint, vParam) =>
			{
                lifeChargeDelegate(vPos, vPoint.ToInt(), vParam);
			};
		lifeChargeDelegateCount++;
	}

	/// <summary>
	/// 敵->ライフゲージへのエフェクト
	/// </summary>
	/// <param name="enemyIndex"></param>
	/// <param name="point"></param>
	/// <param name="elem"></param>
	public void CreateEffectToLifeForRatio(int enemyIndex, CheckedLong point, ELEMENT elem)
	{

		// 1発目
		GameObject effect1 = (GameObject)Instantiate(EffectManager.EffectEtoLForBlock, Vector3.zero, Quaternion.identity);
		// Positions are mapped from the NGUI camera to screen and then to the main camera at z -4.
		// Three particles fly from the enemy to the gauge, but only the first carries the point,
		// element and callback, and the counter is incremented once.
		Vector3 target_pos1 = this.enemy_manager.GetEnemyTargetPos(enemyIndex);
		PtclMoveTarget ptcl1 = effect1.GetComponent<PtclMoveTarget>();
		target_pos1 = this.camNGUI.WorldToScreenPoint(target_pos1);
		effect1.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
		effect1.transform.position = this.cam.ScreenToWorldPoint(new Vector3(target_pos1.x, target_pos1.y, -4));
		Vector3 pos1 = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject.transform.position;
		pos1 = this.camNGUI.WorldToScreenPoint(pos1);
		ptcl1.TargetPos = this.cam.ScreenToWorldPoint(new Vector3(pos1.x, pos1.y, -4));
		ptcl1.random_circle = 0.0f;
		ptcl1.AttackPoint = -point;
		ptcl1.callBackParam = (int)elem;
		ptcl1.callBack = (vPos, vPoint, vParam) =>
			{
                lifeChargeDelegate(vPos, vPoint.ToInt(), vParam);
			};
		lifeChargeDelegateCount++;

		// 2発目
		effect1 = (GameObject)Instantiate(EffectManager.EffectEtoLForBlock, Vector3.zero, Quaternion.identity);
		ptcl1 = effect1.GetComponent<PtclMoveTarget>();
		effect1.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
		effect1.transform.position = this.cam.ScreenToWorldPoint(new Vector3(target_pos1.x, target_pos1.y, -4));
		ptcl1.TargetPos = this.cam.ScreenToWorldPoint(new Vector3(pos1.x, pos1.y, -4));
		// The second and third particles are delayed by 0.1 and 0.2 and carry no callback.
		ptcl1.delay = 0.1f;

		// 3発目
		effect1 = (GameObject)Instantiate(EffectManager.EffectEtoLForBlock, Vector3.zero, Quaternion.identity);
		ptcl1 = effect1.GetComponent<PtclMoveTarget>();
		effect1.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
		effect1.transform.position = this.cam.ScreenToWorldPoint(new Vector3(target_pos1.x, target_pos1.y, -4));
		ptcl1.TargetPos = this.cam.ScreenToWorldPoint(new Vector3(pos1.x, pos1.y, -4));
		ptcl1.delay = 0.2f;

	}

	/// <summary>
	/// スターのエフェクト用.
	/// </summary>
	/// <param name="enemyIndex"></param>
	/// <param name="diverIndex"></param>
	public void CreateEffectToDiverForStar(int enemyIndex, int diverIndex, PtclMoveTarget.callbackHit callback = null)
	{
		// Plays a sound and sends three particles from the enemy to the diver's face; only the
		// first gets the diver index and the optional callback, the others trail by 0.1 and 0.2,
		// and no life counter is touched.
		SoundManager.Instance.PlaySE("EneSkill_dustheel_move");

		// 1発目
		GameObject effect1 = (GameObject)Instantiate(EffectManager.EffectEtoLForStar, Vector3.zero, Quaternion.identity);
		Vector3 target_pos1 = this.enemy_manager.GetEnemyTargetPos(enemyIndex);
		PtclMoveTarget ptcl1 = effect1.GetComponent<PtclMoveTarget>();
		target_pos1 = this.camNGUI.WorldToScreenPoint(target_pos1);
		effect1.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
		effect1.transform.position = this.cam.ScreenToWorldPoint(new Vector3(target_pos1.x, target_pos1.y, -4));
		Vector3 pos1 = this.diverManager.diver_manager.Diver(diverIndex).GetFacePosition();
        pos1 = this.camNGUI.WorldToScreenPoint(pos1);
		ptcl1.TargetPos = this.cam.ScreenToWorldPoint(new Vector3(pos1.x, pos1.y, -4));
		ptcl1.callBackParam = diverIndex;
		if (callback != null)
			ptcl1.callBack = callback;

		// 2発目
		effect1 = (GameObject)Instantiate(EffectManager.EffectEtoLForStar, Vector3.zero, Quaternion.identity);
		ptcl1 = effect1.GetComponent<PtclMoveTarget>();
		effect1.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
		effect1.transform.position = this.cam.ScreenToWorldPoint(new Vector3(target_pos1.x, target_pos1.y, -4));
		ptcl1.TargetPos = this.cam.ScreenToWorldPoint(new Vector3(pos1.x, pos1.y, -4));
		ptcl1.delay = 0.1f;

		// 3発目
		effect1 = (GameObject)Instantiate(EffectManager.EffectEtoLForStar, Vector3.zero, Quaternion.identity);
		ptcl1 = effect1.GetComponent<PtclMoveTarget>();
		effect1.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
		effect1.transform.position = this.cam.ScreenToWorldPoint(new Vector3(target_pos1.x, target_pos1.y, -4));
		ptcl1.TargetPos = this.cam.ScreenToWorldPoint(new Vector3(pos1.x, pos1.y, -4));
		ptcl1.delay = 0.2f;
	}
}
