/*
 * Drives one stage marker on the railmap. Awake builds lookup tables from battle category and
 * stage element to the serialized sprites. Initialize then stores the stage data and shows the
 * open or closed look based on the stage's save record, so it must run after Awake. An open stage
 * turns on its colored sprite and accepts taps and drags, while a closed one shows the closed
 * sprite and disables both. StartUnlockEvent plays the unlock effect before opening, and taps are
 * reported through OnClickCallback with the symbol itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class RailmapStageSymbol : MonoBehaviour
{
	/// <summary>
	/// ステージ番号ラベル
	/// </summary>
	[SerializeField]
	UILabel stageNoLabel;

	/// <summary>
	/// ステージアイコンのスプライト
	/// </summary>
	[SerializeField]
	UISprite stageIconCloseLSizeSprite;
	/// <summary>
	/// Awake maps the L sprites to BOSS, the M sprites to NORMAL and the S sprites to SMALL, for
	/// the closed look and for each color.
	/// </summary>
	[SerializeField]
	UISprite stageIconCloseMSizeSprite;
	[SerializeField]
	UISprite stageIconCloseSSizeSprite;
	[SerializeField]
	UISprite stageIconWhiteLSizeSprite;
	[SerializeField]
	UISprite stageIconWhiteMSizeSprite;
	[SerializeField]
	UISprite stageIconWhiteSSizeSprite;
	[SerializeField]
	UISprite stageIconRedLSizeSprite;
	[SerializeField]
	UISprite stageIconRedMSizeSprite;
	[SerializeField]
	UISprite stageIconRedSSizeSprite;
	[SerializeField]
	UISprite stageIconBlueLSizeSprite;
	[SerializeField]
	UISprite stageIconBlueMSizeSprite;
	[SerializeField]
	UISprite stageIconBlueSSizeSprite;
	[SerializeField]
	UISprite stageIconGreenLSizeSprite;
	[SerializeField]
	UISprite stageIconGreenMSizeSprite;
	[SerializeField]
	UISprite stageIconGreenSSizeSprite;
	[SerializeField]
	UISprite stageIconPurpleLSizeSprite;
	[SerializeField]
	UISprite stageIconPurpleMSizeSprite;
	[SerializeField]
	UISprite stageIconPurpleSSizeSprite;
	[SerializeField]
	UISprite stageIconAllLSizeSprite;
	[SerializeField]
	UISprite stageIconAllMSizeSprite;
	[SerializeField]
	UISprite stageIconAllSSizeSprite;

	/// <summary>
	/// ステージランキングアイコン
	/// </summary>
	[SerializeField]
	private UISprite laurelSprite;

	/// <summary>
	/// ステージ解放エフェクト
	/// </summary>
	[SerializeField]
	private ParticleSystem stageUnlockParticle;

	/// <summary>
	/// ボックスコライダー
	/// </summary>
	[SerializeField]
	private BoxCollider boxCollider;

	/// <summary>
	/// ドラッグ用スクロール
	/// </summary>
	[SerializeField]
	private UIDragScrollView uiDragScrollView;

	/// <summary>
	/// ステージクローズアイコンディクショナリ
	/// </summary>
	private Dictionary<int, UISprite> stageIconCloseSpriteDictionary = new Dictionary<int, UISprite>();

	/// <summary>
	/// ステージアイコンディクショナリ
	/// </summary>
	private Dictionary<int, Dictionary<ELEMENT, UISprite>> stageIconColorSpriteDictionary = new Dictionary<int, Dictionary<ELEMENT, UISprite>>();

	/// <summary>
	/// ステージデータ
	/// </summary>
	public AreaData.StageData StageData { get; set; }

	/// <summary>
	/// タップコールバック
	/// </summary>
	public System.Action<RailmapStageSymbol> OnClickCallback { get; set; }

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// The closed sprite depends only on battle category: SMALL uses the S sprite, NORMAL the M
		// sprite and BOSS the L sprite.
		stageIconCloseSpriteDictionary.Add((int)StageBattleCategory.SMALL, stageIconCloseSSizeSprite);
		stageIconCloseSpriteDictionary.Add((int)StageBattleCategory.NORMAL, stageIconCloseMSizeSprite);
		stageIconCloseSpriteDictionary.Add((int)StageBattleCategory.BOSS, stageIconCloseLSizeSprite);

		// In each category every element maps to the sprite of that color and size, and LIFE and
		// ANY share the All sprite. An element or category not registered here throws
		// KeyNotFoundException in OpenStage and CloseStage.
		stageIconColorSpriteDictionary.Add((int)StageBattleCategory.SMALL, new Dictionary<ELEMENT, UISprite>());
		stageIconColorSpriteDictionary[(int)StageBattleCategory.SMALL].Add(ELEMENT.WHITE, stageIconWhiteSSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.SMALL].Add(ELEMENT.RED, stageIconRedSSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.SMALL].Add(ELEMENT.BLUE, stageIconBlueSSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.SMALL].Add(ELEMENT.GREEN, stageIconGreenSSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.SMALL].Add(ELEMENT.PURPLE, stageIconPurpleSSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.SMALL].Add(ELEMENT.LIFE, stageIconAllSSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.SMALL].Add(ELEMENT.ANY, stageIconAllSSizeSprite);
		stageIconColorSpriteDictionary.Add((int)StageBattleCategory.NORMAL, new Dictionary<ELEMENT, UISprite>());
		stageIconColorSpriteDictionary[(int)StageBattleCategory.NORMAL].Add(ELEMENT.WHITE, stageIconWhiteMSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.NORMAL].Add(ELEMENT.RED, stageIconRedMSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.NORMAL].Add(ELEMENT.BLUE, stageIconBlueMSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.NORMAL].Add(ELEMENT.GREEN, stageIconGreenMSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.NORMAL].Add(ELEMENT.PURPLE, stageIconPurpleMSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.NORMAL].Add(ELEMENT.LIFE, stageIconAllMSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.NORMAL].Add(ELEMENT.ANY, stageIconAllMSizeSprite);
		stageIconColorSpriteDictionary.Add((int)StageBattleCategory.BOSS, new Dictionary<ELEMENT, UISprite>());
		stageIconColorSpriteDictionary[(int)StageBattleCategory.BOSS].Add(ELEMENT.WHITE, stageIconWhiteLSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.BOSS].Add(ELEMENT.RED, stageIconRedLSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.BOSS].Add(ELEMENT.BLUE, stageIconBlueLSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.BOSS].Add(ELEMENT.GREEN, stageIconGreenLSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.BOSS].Add(ELEMENT.PURPLE, stageIconPurpleLSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.BOSS].Add(ELEMENT.LIFE, stageIconAllLSizeSprite);
		stageIconColorSpriteDictionary[(int)StageBattleCategory.BOSS].Add(ELEMENT.ANY, stageIconAllLSizeSprite);
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="stageData"></param>
	public void Initialize(AreaData.StageData stageData)
	{
		// StageData must be set before OpenStage or CloseStage, since both read battle_category
		// from it.
		StageData = stageData;
		stageNoLabel.text = StageData.stageInfo.stage_map_id.ToString();

		// The save record is looked up by stageInfo.id, while the label shows stage_map_id.
		var save = SaveData.Stage(stageData.stageInfo.id);
		if (SaveData.IsOpenStage(save))
		{
			OpenStage();
		}
		else
		{
			CloseStage();
		}
	}

	/// <summary>
	/// 親スクロールのセット
	/// </summary>
	/// <param name="scrollView"></param>
	public void SetScrollView(UIScrollView scrollView)
	{
		// Drags that start on the symbol then scroll this parent view.
		uiDragScrollView.scrollView = scrollView;
	}

	/// <summary>
	/// ステージ開放状態
	/// </summary>
	private void OpenStage()
	{
		var battleCategory = StageData.stageInfo.battle_category;
		var stageAttribution = StageData.stageInfo.stage_attribution;
		// Only the sprite for this category and element is switched on; sprites for other elements
		// are not touched here.
		stageIconColorSpriteDictionary[battleCategory][stageAttribution].gameObject.SetActive(true);
		// The stage number label is set to opaque white.
		stageNoLabel.color = new Color(1, 1, 1, 1);
		stageIconCloseSpriteDictionary[battleCategory].gameObject.SetActive(false);
		// The collider and drag scroll are enabled only on opening, so a closed symbol neither
		// takes taps nor starts drags.
		boxCollider.enabled = true;
		uiDragScrollView.enabled = true;
	}

	/// <summary>
	/// ステージ未開放状態
	/// </summary>
	public void CloseStage()
	{
		var battleCategory = StageData.stageInfo.battle_category;
		// Every colored sprite of this category is hidden, whatever element the stage has.
		foreach (var item in stageIconColorSpriteDictionary[battleCategory])
		{
			item.Value.gameObject.SetActive(false);
		}

		stageIconCloseSpriteDictionary[battleCategory].gameObject.SetActive(true);
		boxCollider.enabled = false;
		uiDragScrollView.enabled = false;
	}

	/// <summary>
	/// ステージランキング情報セット
	/// </summary>
	/// <param name="rankingData"></param>
	public void SetRankingData(SCAPI_StageInfo._FRIEND_HIGH_SCORE_RANKING_DATA rankingData)
	{
		// The laurel is shown only once ranking data has been set.
		laurelSprite.spriteName = GetLaurelIconName(rankingData);
		laurelSprite.gameObject.SetActive(true);
	}

	/// <summary>
	/// ステージランキングアイコン名取得
	/// </summary>
	/// <param name="rankingData"></param>
	/// <returns></returns>
	private string GetLaurelIconName(SCAPI_StageInfo._FRIEND_HIGH_SCORE_RANKING_DATA rankingData)
	{
		// For example, ranking 2 gives "Laurel_2".
		return string.Format("Laurel_{0}", rankingData.ranking);
	}

	/// <summary>
	/// ステージ解放イベント実施
	/// </summary>
	public void StartUnlockEvent()
	{
		// The coroutine runs on this MonoBehaviour, so disabling the object stops the sequence,
		// possibly before OpenStage runs.
		StartCoroutine(UnlockEvent());
	}

	/// <summary>
	/// ステージ解放イベント
	/// </summary>
	/// <returns></returns>
	private IEnumerator UnlockEvent()
	{
		stageUnlockParticle.gameObject.SetActive(true);
		stageUnlockParticle.Play();
		SoundManager.Instance.PlaySE("stage_open", true);
		// The stage opens half a second into the effect. The second wait only keeps the coroutine
		// alive for another half second, with nothing after it.
		yield return new WaitForSeconds(0.5f);
		OpenStage();
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// ステージシンボルタップ時
	/// </summary>
	public void OnClickStageSymbol()
	{
		if (OnClickCallback != null)
		{
			// The symbol passes itself so the listener can read its StageData.
			OnClickCallback(this);
		}
	}

}
