/*
 * Sets up the railmap screen's header controls from save data during Awake. The crown counter is
 * shown only in NORMAL grade mode. The special-mission and dream-masters buttons load their
 * textures asynchronously, and their visibility depends on whether the tutorial has ended and
 * whether masters is unlocked. Start clears the animator's hideMenu flag. The click handlers, each
 * ignored while Menu is locked, either set that flag again before switching sub menus or open the
 * star-reward web view popup.
 */
using UnityEngine;
using Gallerex.Sdk.Util;

public class RailmapRoot_UI : MonoBehaviour
{
	/// <summary>
	/// レイルマップ画面制御のアニメーター
	/// </summary>
	[SerializeField] Animator animator;

	/// <summary>
	/// グレードモードオブジェクト
	/// </summary>
	[SerializeField] GameObject gradeModeObject;

	/// <summary>
	/// 現在の王冠数
	/// </summary>
	[SerializeField] CrownCount currentCrownCount;

	/// <summary>
	/// 特別ミッションボタンオブジェクト
	/// </summary>
	[SerializeField] GameObject specialButtonObject;

	/// <summary>
	/// 特別ミッションボタンのテクスチャ
	/// </summary>
	[SerializeField] UITexture specialButtonTexture;

	/// <summary>
	/// 特別ミッション通知のバッジ
	/// </summary>
	[SerializeField] GameObject specialButtonBadgeObject;

	/// <summary>
	/// ドリームマスターズボタンオブジェクト
	/// </summary>
	[SerializeField] GameObject dreamMastersButtonObject;

	/// <summary>
	/// ドリームマスターズボタンのテクスチャ
	/// </summary>
	[SerializeField] UITexture dreamMastersButtonTexture;

	/// <summary>
	/// ドリームマスターズの解放条件オブジェクト
	/// </summary>
	[SerializeField] GameObject dreamMastersLock;

	/// <summary>
	/// ドリームマスターズの解放条件ラベル
	/// </summary>
	[SerializeField] UILabel dreamMastersLockLabel;

	/// <summary>
	/// スターを全て獲得
	/// </summary>
	const int COMPLETE_STAR_COUNT = 3;

	private void Awake()
	{
		// グレードモード
		currentCrownCount.gameObject.gameObject.SetActive(SaveData.Data.showGradeMode == GradeMode.NORMAL);
		// The label shows collected stars over a maximum equal to the NORMAL-mode stage count of
		// the shown episode times COMPLETE_STAR_COUNT, so 40 stages and 75 stars give "75/120".
		currentCrownCount.Setup(string.Format("{0}/{1}", SaveData.Data.TotalStars2, SaveData.GetStageMax(SaveData.Data.showEpisodeId, GradeMode.NORMAL) * COMPLETE_STAR_COUNT));
		{
			// 特別ステージリソース
			var textureName = "button_special_railmap";
			// The texture is assigned only in the load callback, so the button keeps whatever
			// texture it had until loading completes.
			UnitySingleton<GameResourceManager>.Instance.LoadTexture(textureName, () =>
			{
				specialButtonTexture.mainTexture = UnitySingleton<GameResourceManager>.Instance.Texture(textureName);
			});
		}

		if (!SaveData.Data.bTutorialEnd)
		{
			// チュートリアルクリア前
			specialButtonObject.SetActive(false);
		}
		else
		{
			specialButtonObject.SetActive(true);
			// The exclamation is created on the badge object first, and the badge is then shown
			// only when the summary reports an updated special stage.
			Menu.Instance.CreateExclamation(specialButtonBadgeObject);
			specialButtonBadgeObject.SetActive(SCAPI_SummaryInfomation.IsUpdateSpecialStage());
		}

		{
			// ドリームマスターズリソース
			var textureName = "button_dreammasters_railmap";
			UnitySingleton<GameResourceManager>.Instance.LoadTexture(textureName, () =>
			{
				dreamMastersButtonTexture.mainTexture = UnitySingleton<GameResourceManager>.Instance.Texture(textureName); ;
			});
		}

		// The dream-masters button has three states: hidden before the tutorial ends, shown
		// without the lock when unlocked, or shown with the lock overlay whose label is formatted
		// with rankingStageUnlockUesrRank.
		if (!SaveData.Data.bTutorialEnd)
		{
			// チュートリアルクリア前
			dreamMastersButtonObject.SetActive(false);
		}
		else if (SaveData.Data.isUnlockMasters)
		{
			dreamMastersButtonObject.SetActive(true);
			dreamMastersLock.SetActive(false);
		}
		else
		{
			dreamMastersButtonObject.SetActive(true);
			dreamMastersLock.SetActive(true);
			dreamMastersLockLabel.text = string.Format(MessageData.Instance.Get("menu", "masters_button_lock"), SaveData.Data.rankingStageUnlockUesrRank);
		}
	}

	/// <summary>
	/// Start clears hideMenu, and each handler that leaves this screen sets it back to true before
	/// changing the sub menu.
	/// </summary>
	private void Start()
	{
		// 移動を有効化
		animator.SetBool("hideMenu", false);
	}

	/// <summary>
	/// 累計星取得数獲得報酬ボタン
	/// </summary>
	public void OnClickTotalStarButton()
	{
		// All three click handlers return here, with no sound and no action, while the menu is
		// locked.
		if (Menu.Instance.IsLock)
		{
			return;
		}

		// SE
		SoundManager.Instance.PlaySE_ButtonSysOK();
		// 累計星取得数獲得報酬
		Menu.MenuSubRoot.OpenPopup(15, SCAPI_Config.Data.GAME_CONFIG.webview_url_stars_reward2 + "?num=" + SaveData.Data.TotalStars2, true);
		// The web view is found relative to the popup object by its clone name, and its callback
		// is pointed at MenuHomeRoot.webViewCallback.
		var webview = MenuSubRoot.MPopup.Object.transform.Find("../webview(Clone)").gameObject;
		if (webview)
		{
			var webViewController = webview.GetComponentInChildren<WebViewController>();
			webViewController.callback = MenuHomeRoot.webViewCallback;
		}
	}

	/// <summary>
	/// 特別ミッションボタン
	/// </summary>
	public void OnClickSpecialButton()
	{
		if (Menu.Instance.IsLock)
		{
			return;
		}

		// The globally held stage info is cleared before the special screen opens.
		GlobalParamObject.Instance.ClearStageInfo();
		// 移動を無効化
		animator.SetBool("hideMenu", true);
		//　特別プレイ画面
		Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_SPECIAL_ROOT, false);
		SoundManager.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// ドリームマスターズボタン
	/// </summary>
	public void OnClickDreamMastersButton()
	{
		if (Menu.Instance.IsLock)
		{
			return;
		}

		// While masters is still locked the tap does nothing, not even the button sound.
		if (SaveData.Data.isUnlockMasters)
		{
			// 移動を無効化
			animator.SetBool("hideMenu", true);
			// ドリームマスターズ
			Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_DREAM_MASTERS_LIST, false);
			SoundManager.Instance.PlaySE_ButtonSysOK();
		}
	}
}
