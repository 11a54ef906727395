/*
 * Holds the battle's shared objects and settings in one singleton that survives scene loads: field
 * managers, master data, display parents, per-battle switches that Reset puts back, and the play
 * record. Result builds the server score, picks the result request from the special stage type,
 * and waits in a coroutine for the reply. Only a RESULT_OK reply clears the play data and moves to
 * the result scene. Exit clears the play data and goes to the menu without contacting the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// パズルバトル(MpStage)の共通窓口。GameFieldObject.Initialize が盤面・データ・敵の管理を結び付け、
/// GameFieldObject.Start がパネルを探して入れる。プレイ記録(playData, playScore)はシーンをまたいで持つ。
/// </summary>
public class GameSystem : SingletonMonoBehaviour<GameSystem>
{
	// バトルの構成物
	public GameFieldObject		field;
	public GameFieldParam		param;
	public EnemyManager			enemy_manager;
	public EnemyAttackManager	enemy_atk_manager;

	// マスターデータ
	public MapData				mapData;
	public DiversData			diverData;
	public SkillsData			skillData;
	public EnemiesData			enemyData;

	// プレイ記録
	public PlayData				playData	= new PlayData();
	public PlayScore			playScore	= new PlayScore();

	// 表示の親
	public GameObject RootGameObject;
	public GameObject Panel_Top;
	public GameObject Panel_TopBottom;
	public GameObject Panel_Bottom;
	public GameObject Panel_BottomLeft;
	public GameObject Panel_Center_Center;
	public GameObject Panel_OverMask;
	public GameObject PanelGemTop;
	public GameObject PanelGemBottom;
	public GameObject Anchor_Top;
	public GameObject Anchor_Center;
	public GameObject Anchor_Bottom;

	// バトルの設定(Reset で戻す)
	public bool		InGameEvent;			// バトル内イベント(チュートリアル)中
	public bool		GemTouch = true;		// 宝石に触れる
	public bool		EnemyGuard;				// 敵が攻撃を受けない
	public bool		NoHeal;					// 回復なし
	public int		GemDeleteNum = 3;		// 消すのに必要な連結数
	public float	DamageRateWeak;
	public float	DamageRateResist;
	public float	DamageRatePurpleWhite;

	// スキルチャージチケットの残り使用回数
	public int		skill_charge_ticket_limit_count;
	public int		skill_all_charge_ticket_limit_count;

	// タイトルやデバッグ画面もプレイ記録を使うので、シーンをまたいで残す
	void Awake()
	{
		// A second copy, such as one in a reloaded scene, destroys itself so the first keeps its
		// play record.
		if (this != Instance) {
			Destroy(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject);
	}

	public void Reset()
	{
		InGameEvent = false;
		GemTouch = true;
		EnemyGuard = false;
		NoHeal = false;
		GemDeleteNum = 3;
		// Damage rates return to zero here, not to one.
		DamageRateWeak = 0.0f;
		DamageRateResist = 0.0f;
		DamageRatePurpleWhite = 0.0f;
	}

	// 一時停止中でなければ動く
	public bool IsActive()
	{
		MenuSystem menu = SingletonMonoBehaviour<MenuSystem>.Instance;
		// With no menu system present, the battle counts as running.
		return menu == null || !menu.IsPause();
	}

	// シナリオイベント中
	public bool IsEvent()
	{
		EventManager eventManager = SingletonMonoBehaviour<EventManager>.Instance;
		return eventManager != null && eventManager.IsActive();
	}

	/// <summary>
	/// クリア: スコアを送り、リザルトへ
	/// </summary>
	public void Result()
	{
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;

		playScore.MakeSrvScore();
		// A ranking stage's score is masked with the key of its own start.
		if (gp.SpecialStageType == (int)StageType.Ranking) {
			SCAPI_GameResultRanking.MakeScoreString(playScore.SRV_SCORE);
		} else {
			SCAPI_GameResult.MakeScoreString(playScore.SRV_SCORE);
		}
		SCAPI_GameResult.MakeAggregateData(SingletonMonoBehaviour<GameFieldDataAggregationManager>.Instance.GetAggregateData());

		ServerClient.SEQ seq = ServerClient.SEQ.GAME_RESULT;
		// Normal, week, term and substory results send the play log id from the normal game start;
		// only a ranking stage uses the ranking start's id.
		long playLogID = SCAPI_GameStart.Data.PLAY_LOG_ID;
		switch ((StageType)gp.SpecialStageType) {
		case StageType.Week:
			seq = ServerClient.SEQ.GAME_RESULT_WEEK;
			break;
		case StageType.Term:
			seq = ServerClient.SEQ.GAME_RESULT_TERM;
			break;
		case StageType.Ranking:
			seq = ServerClient.SEQ.GAME_RESULT_RANKING;
			playLogID = SCAPI_GameStartRanking.Data.PLAY_LOG_ID;
			break;
		case StageType.Substory:
			seq = ServerClient.SEQ.GAME_RESULT_SUBSTORY;
			break;
		}

		ServerClient sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.Request(seq, playLogID, 1, gp.GameContinueCount);
		StartCoroutine(WaitResult(sc));
	}

	// 送信が終わり、受け付けられたらリザルトへ
	IEnumerator WaitResult(ServerClient sc)
	{
		while (sc.IsBusy()) {
			yield return null;
		}
		// A reply other than RESULT_OK leaves the play data and the scene unchanged.
		if (SCAPI_GameResult.Data.RESULT == SCAPI_Base.RESULT_OK) {
			playData.ClearData(true);
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene(Scene.RESULT);
		}
	}

	/// <summary>
	/// 中断・ゲームオーバー: メニューへ戻る
	/// </summary>
	public void Exit()
	{
		playData.ClearData(true);
		SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene(Scene.MENU);
	}
}
