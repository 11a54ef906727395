/*
 * Builds the in-game popups from prefabs loaded through Resources, attaches them to the center
 * panel, and wires in the caller's callbacks. Every popup opener except the lose animation stores
 * its result in the single popup field. isBusy reads that field, so opening a popup marks the UI
 * busy. The continue popup also records which continue mode it offered, for use when the choice is
 * confirmed later. The pause button is shown or hidden according to stage type and tutorial
 * progress.
 */
using UnityEngine;

public class GameFieldUIManager : GameFieldManager<GameFieldUIManager>
{
	[SerializeField]
	private UIButton buttonPause;

	// 表示中のポップアップ
	private PopupInGame2Btn popup;

	// 選択された継続方法 ( 継続確認の再ポップアップで使う
	public ContinueMode selectedMode;

	// 継続の仕方
	public enum ContinueMode
	{
		Undefined, // 未定義
		BuyDrop, // ドロップを購入して継続
		UseDrop, // 所持ドロップを使って継続
		UseItem, // 継続アイテムを使って継続
	}

	static GameSystem gameSystem { get { return SingletonMonoBehaviour<GameSystem>.Instance; } }
	static MessageData messageData { get { return SingletonMonoBehaviour<MessageData>.Instance; } }

	//
	// ポーズ
	//

	// いまビジー（ポップアップ表示中
	public bool isBusy { get { return popup != null; } }

	// ポーズできるか
	public bool enablePause
	{
		get
		{
			var g = SingletonMonoBehaviour<GlobalParamObject>.Instance;
			// Any positive special stage type allows pausing. Type 0 allows it only after the
			// tutorial ends. Negative types never allow it.
			return g.SpecialStageType > 0 || ( g.SpecialStageType == 0 && SaveData.Data.bTutorialEnd );
		}
	}

	// ポーズボタンのセットアップ
	public void ResetPauseButton( EventDelegate.Callback onPause )
	{
		bool enable = enablePause;

		// When pausing is disabled the button is only hidden; its onClick and ButtonObject
		// callback keep whatever they held before.
		buttonPause.gameObject.SetActive( enable );
		if ( enable )
		{
			EventDelegate.Set( buttonPause.onClick, onPause );

			ButtonObject button = buttonPause.GetComponent<ButtonObject>();
			// Input that arrives through ButtonObject runs the same onClick delegates as a direct
			// click, so onPause handles both.
			button.callBack = (index,param) =>
			{
				EventDelegate.Execute( buttonPause.onClick );
			};
			button.enableBack();
		}
	}

	//
	// 共通
	//

	PopupInGame2Btn Create( string path, GameObject parent )
	{
		var res = Resources.Load( path ) as GameObject;
		var ret = NGUITools.AddChild( parent, res ).GetComponent<PopupInGame2Btn>();

		// Every transform, including inactive ones, is moved onto the prefab root's layer, so the
		// whole popup shares one layer whatever panel it is attached to.
		foreach ( Transform trans in ret.GetComponentsInChildren<Transform>(true) )
		{ trans.gameObject.layer = res.layer; }

		return ret;
	}

	//
	// 継続確認のポップアップ
	//

	// 継続確認をする.
	public PopupInGame2Btn OpenPopupContinue( EventDelegate.Callback onYes, EventDelegate.Callback onNo )
	{
		popup = Create( "popup/PopupInGame2Btn", gameSystem.Panel_Center_Center );

		int cost = SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.continue_cost;
		int dc = SaveData.GetDCNum();

		string text = string.Empty;
		string text_noti = string.Empty;
		string text_y = messageData.Get( "menu", "gf_continue_t_btn" );
		string text_n = null;
		var itemInfo = SaveData.FindItem( 1004 );

		// Priority order: item 1004 first, then owned currency, then purchase. With cost 5 and dc
		// 5 the player can use currency; with dc 3 and no item the mode becomes BuyDrop and the
		// yes button gets the purchase label.
		if ( itemInfo != null && itemInfo.ItemNum > 0 ) // 継続アイテムが足りている場合..
		{
			text = string.Format( messageData.Get( "menu", "gf_continue_t" ), itemInfo.ItemNum );
			selectedMode = ContinueMode.UseItem;
		}
		else if ( dc >= cost ) // DMCを使えば継続できるなら..
		{
			text = string.Format( messageData.Get( "menu", "gf_continue_y" ), cost, dc );
			selectedMode = ContinueMode.UseDrop;
		}
		else // 継続できない場合..
		{
			text = string.Format( messageData.Get( "menu", "gf_continue_b" ), cost, dc );
			text_y = messageData.Get( "menu", "gf_continue_b_btn" );
			selectedMode = ContinueMode.BuyDrop;
		}

		popup.SetupButtonText( text_y, text_n );
		popup.SetText( text_noti, text );
		popup.SetCallback( onYes, onNo, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng );

		return popup;
	}

	// 本当にそれでいいのかい
	public PopupInGame2Btn OpenPopupContinueConfirm( EventDelegate.Callback onYes, EventDelegate.Callback onNo )
	{
		int cost = SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.continue_cost;
		int dc = SaveData.GetDCNum();

		popup = Create( "popup/PopupInGame2Btn", gameSystem.Panel_Center_Center );

		string text = string.Empty;
		string text_noti = string.Empty;
		string text_y = messageData.Get( "menu", "gf_continue_yn_y_btn" );
		string text_n = messageData.Get( "menu", "gf_continue_yn_n_btn" );

		// Repeats the item check but does not compare dc with cost. Whenever the item is missing
		// it shows the currency message with the cost, and it does not read selectedMode.
		var itemInfo = SaveData.FindItem( 1004 );
		if ( itemInfo != null && itemInfo.ItemNum > 0 ) // 継続アイテムが足りている場合..
		{
			text = string.Format( messageData.Get( "menu", "gf_continue_reconfirm_yn_info_item" ) );
		}
		else
		{
			text = string.Format( messageData.Get( "menu", "gf_continue_reconfirm_yn_info_drop" ), cost );
		}

		popup.SetupButtonText( text_y, text_n );
		popup.SetText( text_noti, text );
		popup.SetCallback( onYes, onNo, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng );

		return popup;
	}


	//
	// その他
	//

	public PopupInGame2Btn OpenPopupGiveUp( EventDelegate.Callback onYes, EventDelegate.Callback onNo )
	{
		popup = Create( "popup/PopupInGame2Btn", gameSystem.Panel_Center_Center );
		popup.SetText( messageData.Get( "menu", "gf_continue_yn_t" ), messageData.Get( "menu", "gf_continue_yn_info" ) );
		popup.SetupButtonText( messageData.Get( "menu", "gf_continue_yn_y_btn" ), messageData.Get( "menu", "gf_continue_yn_n_btn" ) );
		popup.SetCallback( onYes, onNo, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng );
		return popup;
	}

	public PopupInGame2Btn OpenPopupTurnOver( EventDelegate.Callback onYes )
	{
		// The one-button prefab is still returned as PopupInGame2Btn, and the no callback is
		// passed as null.
		popup = Create( "popup/PopupInGame1Btn", gameSystem.Panel_Center_Center );
			popup.SetText( messageData.Get( "menu", "gf_turn_over_title" ), messageData.Get( "menu", "gf_turn_over_text" ) );
		popup.SetCallback( onYes, null, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng );
		return popup;
	}

	public PopupInGame2Btn OpenPopupDisableContinue( EventDelegate.Callback onYes )
	{
		popup = Create( "popup/PopupInGame1Btn", gameSystem.Panel_Center_Center );
		popup.SetText( messageData.Get( "menu", "gf_nc_over_title" ), messageData.Get( "menu", "gf_nc_over_text" ) );
		popup.SetCallback( onYes, null, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng );
		return popup;
	}

	public PopupInGame2Btn OpenPopupCantDeleteGem( EventDelegate.Callback onYes )
	{
		popup = Create( "popup/PopupInGame1Btn", gameSystem.Panel_Center_Center );
		popup.SetText( messageData.Get( "menu", "gf_nc_over_title" ), messageData.Get( "menu", "gf_cdg_over_text" ) );
		popup.SetCallback( onYes, null, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng );
		return popup;
	}

	/// <summary>
	/// The lose animation is not stored in popup, so it does not make isBusy true. CloseLoseUI
	/// reaches it through the static instance instead.
	/// </summary>
	public PopupInGameLoseAnim OpenLoseUI( EventDelegate.Callback onShowCimplete )
	{
		var res = Resources.Load( "popup/PopupInGameLoseAnim" ) as GameObject;
		var ret = NGUITools.AddChild( gameSystem.Panel_Center_Center, res ).GetComponent<PopupInGameLoseAnim>();

		foreach ( Transform trans in ret.GetComponentsInChildren<Transform>(true) )
		{ trans.gameObject.layer = res.layer; }

		ret.onShowComplete = onShowCimplete;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "lose", true );

		return ret;
	}

	public void CloseLoseUI()
	{
		// The implicit bool test is false for a destroyed object as well as for null. Clearing the
		// static afterwards stops a second call from hiding it again.
		if(PopupInGameLoseAnim.instance)
		{
			PopupInGameLoseAnim.instance.Hide();
			PopupInGameLoseAnim.instance = null;
		}
	}

	public PopupInGame2Btn OpenPopupGameOver( EventDelegate.Callback onYes, EventDelegate.Callback onNo )
	{
		popup = Create( "popup/PopupInGameGameOver", gameSystem.Panel_Center_Center );

		string title = null;
		string text = null;
		// Title and text come from the game-over tips, not from the message table the other popups
		// use.
		SingletonMonoBehaviour<MenuSystem>.Instance.tips.GetTipsGameOver( ref title, ref text );
		popup.SetText( title, text );

		popup.SetCallbackWithoutClose( onYes, onNo, PopupInGame2Btn.CloseSe.Ok );

		return popup;
	}

	public PopupInGamePause OpenPopupPause( EventDelegate.Callback onGiveUp, EventDelegate.Callback onClose, EventDelegate.Callback onODSkill )
	{
		popup = Create( "popup/PopupInGamePause", gameSystem.Panel_Center_Center );
		// The component is cast to the pause type so its three extra callbacks can be set. popup
		// still holds the same object, so isBusy works as for the other popups.
		var ret = popup as PopupInGamePause;

		ret.onGiveUp = onGiveUp;
		ret.onClose = onClose;
		ret.onODSkill = onODSkill;

		return ret;
	}

	//
	// ODスキル一覧
	//

	public PopupInGame2Btn OpenPopupOverDiveSkillList( EventDelegate.Callback onYes )
	{
		popup = Create( "popup/PopupInGameOverDiveSKill", gameSystem.Panel_Center_Center );
		popup.SetText( messageData.Get( "menu", "over_dive_skill_popup_title" ), string.Empty );
		popup.SetCallback( onYes, null, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng );
		return popup;
	}

	//
	// チュートリアル
	//

	// チュートリアルをスキップするか
	public PopupInGame2Btn OpenPopupTutorialSkip( EventDelegate.Callback onYes, EventDelegate.Callback onNo )
	{
		popup = Create( "popup/PopupInGame2Btn", gameSystem.Panel_Center_Center );
		popup.SetText( string.Empty, messageData.Get( "menu", "tutorial_skip_popup" ) );
		popup.SetCallback( onYes, onNo, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng );
		return popup;
	}
}
