/*
 * Refreshes the header from SaveData every frame (rank, experience and AP gauges, AP recovery
 * countdown, currencies, grade icon and mission badge) and routes header button taps to Menu or
 * MenuSubRoot. Each button handler returns early while IsLock is set.
 */
using UnityEngine;

/// <summary>
/// ゲーム内のヘッダー
/// </summary>
public class HeaderRoot : MonoBehaviour
{
	[SerializeField]
	Animator SlideRight;
	[SerializeField]
	Animator SlideLeft;
	[SerializeField]
	GameObject BgImg;

	[SerializeField]
	UISprite rankGauge;

	[SerializeField]
	UILabel rankLabel;

	[SerializeField]
	UISprite apGauge;
	[SerializeField]
	UILabel apTimeLabel;
	[SerializeField]
	UILabel apNumLabel;

	[SerializeField]
	UILabel coinLabel;

	[SerializeField]
	UILabel dcLabel;

	[SerializeField]
	UISprite gradeSprite;

	[SerializeField]
	UILabel nameLabel;

	[SerializeField]
	GameObject goHasUnrecieveMissionReward;// ミッション報酬受け取り可能

	[SerializeField]
	GameObject communityButton;

	FooterRoot.TAB_ID oldTab;

	[HideInInspector]
	public bool IsLock;

	void Update()
	{
		UpdatePlayerProfile();
	}

	/// <summary>
	/// プレイヤー情報の更新
	/// </summary>
	void UpdatePlayerProfile()
	{
		int rank;
		rank = SaveData.Data.playerRank;
		rankLabel.text = rank.ToString();

		if (SaveData.Data.rankupNowExp < SaveData.Data.rankupNextExp)
		{
			// Fraction of the current rank's experience span: Exp 150 with rankupNowExp 100 and
			// rankupNextExp 300 gives 50/200 = 0.25. When the span is empty or negative the gauge
			// is shown full, which also avoids dividing by zero.
			rankGauge.fillAmount = (float)(SaveData.Data.Exp - SaveData.Data.rankupNowExp) /
				(SaveData.Data.rankupNextExp - SaveData.Data.rankupNowExp);
		}
		else
		{
			rankGauge.fillAmount = 1.0f;
		}

		nameLabel.text = SaveData.Data.UserName;

		if (SaveData.Data.ap < SaveData.Data.apMax)
		{
			// Values are divided by 1000 to get seconds: with a 300000 interval and 120000 elapsed
			// since ap_recovery_at, 300 − 120 = 180 seconds remain. The clamp keeps the result
			// between 0 and the full interval, and the cast truncates; the countdown is shown only
			// while AP is below its maximum.
			int sec = (int)Mathf.Clamp((
				((float)SaveData.Data.ap_recovery_interval / 1000.0f) -
				(float)(SaveData.Data.playTimeNow - SaveData.Data.ap_recovery_at) / 1000.0f
				),0.0f,
				(float)SaveData.Data.ap_recovery_interval / 1000.0f
			);
			apTimeLabel.text = MenuSystem.TimeToString(sec);
		}
		else
		{
			apTimeLabel.text = string.Empty;
		}

		apNumLabel.text = SaveData.Data.ap.ToString() + "/" + SaveData.Data.apMax.ToString();
		apGauge.fillAmount = (float)SaveData.Data.ap / SaveData.Data.apMax;

		// 有料＋無料ポイント表示
		dcLabel.text = (SaveData.Data.BuyPoint + SaveData.Data.GiftPoint).ToString();

		coinLabel.text = SaveData.Data.Money.ToString();

		// GradeLevel 3 gives "grade_03"; the sprite is reassigned only when the name changes, not
		// every frame.
		string gradeStr = string.Format("grade_{0:00}", SaveData.Data.GradeLevel);
		if (gradeSprite.spriteName != gradeStr)
		{
			gradeSprite.spriteName = gradeStr;
		}

		// ミッション報酬
		var isShowBadgeNormal = SCAPI_MissionList_Normal.IsShowBadge();
		var isShowBadgeTerm = SCAPI_MissionList_Term.IsShowBadge();
		bool isShowBadge = isShowBadgeNormal || isShowBadgeTerm;
		goHasUnrecieveMissionReward.SetActive(isShowBadge);
	}

	/// <summary>
	/// ヘッダ表示
	/// </summary>
	public void ActiveParts(bool flag)
	{
		this.SlideRight.SetBool("switch", flag);
		this.SlideLeft.SetBool("switch", flag);
		// The background fades to 0.8 alpha or fully out over 0.2 seconds, alongside the slide
		// animations.
		TweenAlpha.Begin(this.BgImg, 0.2f, flag ? 0.8f : 0);
	}

	/// <summary>
	/// ボタン（購入）
	/// </summary>
	public void OnClickButtonDc()
	{
		if (IsLock)
		{
			return;
		}

		// ショップ画面へ飛ばす
		Menu.Instance.ChangeMenu(Menu.MENU_ID.SHOP);
		// Set only after the ChangeMenu call returns.
		Menu.Instance.bShopDCMode = true;

		// SEを鳴らす
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// ボタン（メニュー）
	/// </summary>
	public void OnClickButtonMenu()
	{
		if (IsLock)
		{
			return;
		}
		// メニュー呼ぶ
		MenuMenuSelect.InitOptions(true);
		Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
		// SEを鳴らす
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// ボタン（グレード）
	/// </summary>
	public void OnClickButtonGrade()
	{
		if (IsLock)
		{
			return;
		}

		Menu.Instance.OpenPlayerUserInfoPopup();
		// SEを鳴らす
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// 王冠報酬を開く
	/// </summary>
	public void OnClickButtonCrown()
	{
		if (IsLock)
		{
			return;
		}

		Menu.MenuSubRoot.OpenPopup((int)MenuSubRoot.TAB.POPUP_STAR_CROWN, SCAPI_Config.Data.GAME_CONFIG.webview_url_stars_reward + "?num=" + SaveData.Data.TotalStars, true);
		// Looks up the object named webview(Clone) by this path from the popup's transform and
		// hands it MenuHomeRoot's callback; this handler plays no sound.
		GameObject gowebview = MenuSubRoot.MPopup.Object.transform.Find("../webview(Clone)").gameObject;
		if (gowebview)
		{
			WebViewController wvController = gowebview.GetComponentInChildren<WebViewController>();
			wvController.callback = MenuHomeRoot.webViewCallback;
		}
	}

	/// <summary>
	/// トロフィーボタン（ミッション）
	/// </summary>
	public void OnClickButtonMission()
	{
		if (IsLock)
		{
			return;
		}
		// The header is hidden before switching to trophy select.
		ActiveParts(false);
		Menu.MenuSubRoot.ChangeMenu((int)MenuSubRoot.TAB.MENU_TROPHY_SELECT, false, 20);

		// SEを鳴らす
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// ゲストボタン（コミュニティ）
	/// </summary>
	public void OnClickButtonCommunity()
	{
		if (IsLock)
		{
			return;
		}

		// SEを鳴らす
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
}
