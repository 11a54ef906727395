/*
 * Runs the diver power-up flow as a state machine that Update steps once per frame. Seq picks the
 * screen (base select, material check, event, result) and SubSeq the step within it. ChangeScreen
 * opens the sub menu, sets Seq and resets SubSeq to 0, and each screen's setup retries every frame
 * until isScreen reports that menu is up. The player picks a base, or the static BaseDiverIndex
 * supplies it from a diver's profile, then picks up to five materials with running totals. OK
 * sends the reinforce request, and on success the event and result screens follow. bParam, read
 * once in Start, switches every screen and request to the parameter variant. All buttons go
 * through selectCallback, which checks Seq and SubSeq before acting.
 */
using UnityEngine;
using System.Collections.Generic;

// ------------------------------------------------------------
// 強化
// ------------------------------------------------------------
public class MenuPowerUpRoot : MonoBehaviour
{
	/// <summary>
	/// A screen's value starts the range of its buttons' values (selectCallback), as in the evolve
	/// screens.
	/// </summary>
	public enum POWERUP_SEQ
	{
		WAITE				= -1,
		BASE_SELECT			= 0,
		CHECK				= 1000,
		EVENT				= 3000,
		RESULT				= 4000,

		END					= 99999
	}

	private enum BUTTON
	{
		BASE_RETURN			= (int)POWERUP_SEQ.BASE_SELECT,
		CHECK_BACK			= (int)POWERUP_SEQ.CHECK,
		CHECK_OK,
		EVENT_TOUCH			= (int)POWERUP_SEQ.EVENT,
		RESULT_OK			= (int)POWERUP_SEQ.RESULT,
	}

	private int Seq;
	private int BackSeq;
	private int SubSeq;

	/// <summary>
	/// Frames left in WAITE. Update decrements before testing below zero, so SetWait(…, 120) lasts
	/// 121 frames and a value of 0 ends the wait on the next frame.
	/// </summary>
	public int WaitCount;

	// パラメータ強化(SaveData.Data.bSwitchPramTab)
	private bool bParam;

	/// <summary>
	/// An inventory id, not a diverList index; it is converted with DiverInventoryIDToIndex
	/// wherever an index is needed.
	/// </summary>
	private int baseInventory;
	public List<int> materials = new List<int>();		// 素材ダイバーのインベントリID(選んだ順)
	private int totalExp;
	private int totalPrice;

	/// <summary>
	/// CallBackMaterialSelect ignores new picks once materials holds this many.
	/// </summary>
	private const int MATERIAL_MAX = 5;

	// ダイバー詳細から強化するダイバー
	[HideInInspector]
	[UnityEngine.SerializeField]
	public static int BaseDiverIndex		= -1;

	// 前回メニューで色々
	[HideInInspector]
	[UnityEngine.SerializeField]
	public static int BaseDiverIndexPrevMenu	= -1;

	//---------------------------------------------
	// Awake() : 依存解決
	//---------------------------------------------
	void Awake()
	{
		// Seq 0 is BASE_SELECT, but Start runs before the first Update and sets the real first
		// screen through ChangeScreen.
		Seq			= 0;
		SubSeq		= 0;
		WaitCount	= 0;
	}

	//---------------------------------------------
	// Start() : 初期化
	//---------------------------------------------
	void Start()
	{
		bParam = SaveData.Data.bSwitchPramTab;

		// A diver's profile names the base; the material choice comes first then.
		if ( BaseDiverIndex != -1 )
		{
			// The static holds a diverList index and the flow works in inventory ids, so it is
			// converted here. It stays set so CHECK_BACK returns to BaseDiverIndexPrevMenu instead
			// of base select.
			baseInventory = SaveData.DiverIndexToInventoryID( BaseDiverIndex );
			ChangeScreen( "check" );
		}
		else
		{
			ChangeScreen( "base_select" );
		}
	}

	//---------------------------------------------
	// Update() : メインループ
	//---------------------------------------------
	void Update()
	{
		switch(Seq){
		case((int)POWERUP_SEQ.WAITE):
			if ( (WaitCount-=1) < 0 )
			{
				Seq            = BackSeq;
				WaitCount      = 0;
			}
			break;
		case((int)POWERUP_SEQ.BASE_SELECT):
			UpdateBaseSelect();
			break;
		case((int)POWERUP_SEQ.CHECK):
			UpdateCheck();
			break;
		case((int)POWERUP_SEQ.EVENT):
			UpdateEvent();
			break;
		case((int)POWERUP_SEQ.RESULT):
			UpdateResult();
			break;
		}
	}

	//---------------------------------------------
	// ベースダイバー選択
	//---------------------------------------------
	private void UpdateBaseSelect()
	{
		// SubSeq stays 0 until InitBaseSelect finds its screen up, so setup is retried each frame
		// until it succeeds once.
		if ( SubSeq == 0 )
		{
			InitBaseSelect();
		}
	}

	private void InitBaseSelect()
	{
		if ( !isScreen("base_select") ) {
			return;
		}

		// Found by its clone name as a sibling, so this works only after the sub menu has
		// instantiated that screen.
		GameObject menu_obj = gameObject.transform.Find("../diver_select(Clone)").gameObject;
		MenuDiverSelect diver_select_menu = menu_obj.GetComponent<MenuDiverSelect>();
		diver_select_menu.setPageTitle( bParam ? MenuDiverType.Parameter : MenuDiverType.Powerup );
		diver_select_menu.setBackButton( selectCallback, (int)BUTTON.BASE_RETURN );

		// The inventory is a shared singleton; in MenuDiverInventory.CategoryBits, DIVER selects
		// bit 1 only.
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.DIVER;
		MenuDiverScrollView menuDiverScroll = Menu.MenuSubRoot.DiverScrollView;
		menuDiverScroll.Show(true);
		menuDiverScroll.CurrentItem = 0;
		menuDiverScroll.InitDiverListWithIndexList( bParam ? Constant.MENU_DIVER_SCROLL.PARAMETER_BASE_SELECT : Constant.MENU_DIVER_SCROLL.REINFORCE_BASE_SELECT, CallBackBaseSelect, null, null );
		menuDiverScroll.UpdateScrollViewWithDiverList(true);

		SubSeq++;
	}

	/// <summary>
	/// iid is an inventory id. Clearing BaseDiverIndex makes a later CHECK_BACK go to base select,
	/// not the previous menu.
	/// </summary>
	public void CallBackBaseSelect( int iid )
	{
		BaseDiverIndex	= -1;
		baseInventory	= iid;
		ChangeScreen( "check" );
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
	}

	//---------------------------------------------
	// 素材選択と確認
	//---------------------------------------------
	private void UpdateCheck()
	{
		// Steps: 0 sets up the screen, 1 idles while materials are picked until CHECK_OK moves it
		// to 2, 2 sends the request, and 3 polls until the server client is no longer busy.
		switch ( SubSeq )
		{
		case 0:
			InitCheck();
			break;
		case 1:
			break;
		case 2:
			// 強化情報をサーバへ
			SingletonMonoBehaviour<ServerClient>.Instance.Request( bParam ? ServerClient.SEQ.DIVER_REINFORCE_PARAMETER : ServerClient.SEQ.DIVER_REINFORCE, baseInventory, materials );
			// Buttons stay locked while the request runs; step 3 unlocks them whether it succeeded
			// or failed.
			Menu.Instance.WaitButtonLock( true );
			SubSeq++;
			break;
		case 3:
			if ( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false )
			{
				Menu.Instance.WaitButtonLock( false );
				if ( SingletonMonoBehaviour<ServerClient>.Instance.IsError() )
				{
					// Back to step 0, which reruns InitCheck; that clears materials, so the player
					// picks them again.
					SubSeq = 0;
				}
				else
				{
					// 素材がいなくなったダイバー一覧
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_LIST);
					ChangeScreen( "event" );
				}
			}
			break;
		}
	}

	private GameObject CheckScreen()
	{
		// The clone name must match the sub menu that ChangeScreen opened for the same bParam.
		return gameObject.transform.Find( bParam ? "../powerup_check_param(Clone)" : "../powerup_check(Clone)" ).gameObject;
	}

	private void InitCheck()
	{
		if ( !isScreen("check") ) {
			return;
		}

		GameObject menu_obj = CheckScreen();
		ButtonObject backButton = menu_obj.transform.Find("btn_back").GetComponent<ButtonObject>();
		if ( backButton != null ) {
			backButton.callBackParam	= (int)BUTTON.CHECK_BACK;
			backButton.callBack			= selectCallback;
			backButton.enableBack();
		}
		ButtonObject okButton = menu_obj.transform.Find("btn_ok").GetComponent<ButtonObject>();
		if ( okButton != null ) {
			okButton.callBackParam		= (int)BUTTON.CHECK_OK;
			okButton.callBack			= selectCallback;
		}

		if ( bParam )
		{
			PowerupCheckParam checkParam = menu_obj.GetComponent<PowerupCheckParam>();
			// The reset button is given the base's DiverInfo, looked up from its inventory id.
			checkParam.initResetButton( SaveData.GetDiverInfoDiverInventoryId( baseInventory ) );
			checkParam.ShowResetButton();
			// リセット後は選び直し
			checkParam.CallBackReset = () => { SubSeq = 0; };
		}

		// Every InitCheck starts with no materials, including after an error or a reset. RAINFORCE
		// maps to bits 1|2 in CategoryBits.
		materials.Clear();
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.RAINFORCE;
		MenuDiverScrollView menuDiverScroll = Menu.MenuSubRoot.DiverScrollView;
		menuDiverScroll.Show(true);
		menuDiverScroll.CurrentItem = baseInventory;
		menuDiverScroll.InitDiverListWithIndexList( bParam ? Constant.MENU_DIVER_SCROLL.PARAMETER_MATERIAL_SELECT : Constant.MENU_DIVER_SCROLL.REINFORCE_MATERIAL_SELECT, CallBackMaterialSelect, null, null );
		// With no materials both totals are 0 and OK shows grey, because isOk needs at least one
		// material.
		UpdateMaterial();

		SubSeq++;
	}

	/// <summary>
	/// The empty cell (0) takes every material off; a diver is taken off or added, up to five.
	/// </summary>
	public void CallBackMaterialSelect( int iid )
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
		// For example, with materials [7, 9], tapping 7 clears its number and leaves [9], which
		// UpdateMaterial renumbers as 1. Tapping a sixth diver changes nothing, but the totals are
		// still redrawn.
		if ( iid == 0 || materials.Contains( iid ) )
		{
			// Tapping 0 walks the whole list, which is cleared only after this loop because the
			// loop iterates materials itself.
			foreach ( int id in iid == 0 ? materials : new List<int>(){ iid } )
			{
				PresetDiverData item = Menu.MenuSubRoot.DiverScrollView.GetItemWithInventoryID( id );
				if ( item != null ) {
					item.sellId = 0;
				}
			}
			if ( iid == 0 ) {
				materials.Clear();
			} else {
				materials.Remove( iid );
			}
		}
		else if ( materials.Count < MATERIAL_MAX )
		{
			materials.Add( iid );
		}
		UpdateMaterial();
	}

	/// <summary>
	/// Numbers the materials in the order chosen and totals what they give and cost: the estimate
	/// of each for a power-up, the base's promote coin each for a parameter power-up.
	/// </summary>
	private void UpdateMaterial()
	{
		MenuDiverScrollView menuDiverScroll = Menu.MenuSubRoot.DiverScrollView;
		int baseIndex = SaveData.DiverInventoryIDToIndex( baseInventory );
		totalExp = 0;
		totalPrice = 0;
		for ( int i = 0; i < materials.Count; i++ )
		{
			PresetDiverData item = menuDiverScroll.GetItemWithInventoryID( materials[i] );
			if ( item != null ) {
				// The badge number is 1-based in pick order; 0 (set when taken off) means not
				// picked.
				item.sellId = i + 1;
			}
			if ( bParam ) {
				// The cost is the base's coin times the material count, for example 500 × 3 =
				// 1500. totalExp stays 0 for a parameter power-up.
				totalPrice += MenuUtil.GetDiverData( baseIndex ).param_promote_coin;
			} else {
				// The estimate is written into ExpResult, so it must run before the two reads
				// below; each material is estimated on its own and the results are summed.
				SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforce( baseIndex, SaveData.DiverInventoryIDToIndex( materials[i] ) );
				totalExp += SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.exp;
				totalPrice += SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.price;
			}
		}
		if ( !bParam ) {
			// Bonus marks apply only to a normal power-up.
			menuDiverScroll.CheckItemBonus( materials );
		}
		// Marks items against the running total price.
		menuDiverScroll.CheckItemPriceOver( totalPrice );
		menuDiverScroll.UpdateScrollViewWithDiverList( false );

		GameObject menu_obj = CheckScreen();
		MenuUtil.LabelText( menu_obj, "money/money_value", SaveData.Data.Money.ToString() );
		MenuUtil.LabelText( menu_obj, "exp/exp_value", totalExp.ToString() );
		MenuUtil.LabelText( menu_obj, "btn_ok/pos/price", totalPrice.ToString() );
		// The grey cover shows whenever isOk is false, matching the check in CHECK_OK.
		MenuUtil.Active( menu_obj, "btn_ok/pos/btn_ok_mat_gray", !isOk() );
	}

	private bool isOk()
	{
		// At least one material and enough money; for example, money 1000 against a price of 1500
		// gives false.
		return 0 < materials.Count && totalPrice <= SaveData.Data.Money;
	}

	//---------------------------------------------
	// 強化演出
	//---------------------------------------------
	private void UpdateEvent()
	{
		switch ( SubSeq )
		{
		case 0:
			// Waits for the event screen's menu to be up; SubSeq stays 0 until then.
			if ( !isScreen("event") ) {
				return;
			}
			GameObject menu_obj = gameObject.transform.Find("../powerup_event(Clone)").gameObject;
			// The touch button is the event screen's root, so a tap anywhere on it reaches
			// selectCallback.
			ButtonObject touch = menu_obj.GetComponent<ButtonObject>();
			if ( touch != null ) {
				touch.callBackParam		= (int)BUTTON.EVENT_TOUCH;
				touch.callBack			= selectCallback;
			}
			// The footer is hidden for the event and shown again at step 1.
			Menu.Instance.ActiveFooter( false );
			// SubSeq advances before SetWait, and Seq is still EVENT here, so when the wait ends
			// Update resumes at step 1.
			SubSeq++;
			SetWait( Seq, 120 );
			break;
		case 1:
			// 演出終了(タッチで飛ばせる)
			Menu.Instance.ActiveFooter( true );
			// Reached after the 120-frame wait, or sooner when a touch has zeroed WaitCount.
			ChangeScreen( "result" );
			break;
		}
	}

	//---------------------------------------------
	// 強化結果
	//---------------------------------------------
	private void UpdateResult()
	{
		// Fills the result once; SubSeq 1 then keeps it from running again.
		if ( SubSeq != 0 || !isScreen("result") ) {
			return;
		}

		GameObject menu_obj = gameObject.transform.Find("../powerup_result(Clone)").gameObject;
		ButtonObject okButton = menu_obj.transform.Find("btn_ok").GetComponent<ButtonObject>();
		if ( okButton != null ) {
			okButton.callBackParam		= (int)BUTTON.RESULT_OK;
			okButton.callBack			= selectCallback;
		}

		SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoDiverInventoryId( baseInventory );
		// DiverSets is indexed directly, so the base's DiverID must be in it.
		DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
		MenuUtil.TextureASync( menu_obj, "diver_img", "chB_" + string.Format( "{0:D4}", diverData.image_id), null, ".png" );
		MenuUtil.LabelText( menu_obj, "diver_name", diverData.name );
		if ( bParam ) {
			// Parameter results show only the gains, prefixed with "+"; normal results show the
			// level before and after and the new stats.
			SCAPI_DiverReinforcePrameter._REINFORCED_BASE_DIVER_DATA after = SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA;
			MenuUtil.LabelText( menu_obj, "hp_value", string.Format( "+{0}", after.diver_life_promote ) );
			MenuUtil.LabelText( menu_obj, "atk_value", string.Format( "+{0}", after.diver_attack_promote ) );
			MenuUtil.LabelText( menu_obj, "rec_value", string.Format( "+{0}", after.diver_heal_promote ) );
		} else {
			SCAPI_DiverReinforce._BASE_DIVER after = SCAPI_DiverReinforce.Data.BASE_DIVER;
			MenuUtil.LabelText( menu_obj, "level_before", string.Format( "Lv.{0}", after.diverLevelBefore ) );
			MenuUtil.LabelText( menu_obj, "level_after", string.Format( "Lv.{0}", after.diverLevelAfter ) );
			MenuUtil.LabelText( menu_obj, "hp_value", after.diverLifeAfter.ToString() );
			MenuUtil.LabelText( menu_obj, "atk_value", after.diverAttackAfter.ToString() );
			MenuUtil.LabelText( menu_obj, "rec_value", after.diverHealAfter.ToString() );
		}
		// Saved once per result, since SubSeq blocks a second pass.
		SaveData.Save();

		SubSeq++;
	}

	/// <summary>
	/// Parks Seq at WAITE and remembers where to return; while waiting, ChangeScreen and most
	/// buttons do nothing.
	/// </summary>
	private void SetWait(int nextSeq, int Count)
	{
		WaitCount		= Count;
		BackSeq         = nextSeq;
		Seq             = (int)POWERUP_SEQ.WAITE;
	}

	private void selectCallback(int idx, int param)
	{
		// 誤って押せたものは破棄
		if ( Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive() ) {
			return;
		}
		// A touch during the event's wait zeros WaitCount, so the wait ends on the next frame and
		// the result opens.
		if ( param == (int)BUTTON.EVENT_TOUCH && Seq == (int)POWERUP_SEQ.WAITE && BackSeq == (int)POWERUP_SEQ.EVENT ) {
			WaitCount = 0;
			return;
		}
		// Other buttons are ignored during any wait.
		if ( Seq == (int)POWERUP_SEQ.WAITE ) {
			return;
		}
		switch ( param )
		{
		case (int)BUTTON.BASE_RETURN:
			// Each case checks Seq, so a button left over from another screen does nothing.
			if ( Seq == (int)POWERUP_SEQ.BASE_SELECT ) {
				ChangeScreen( "back_to_party" );
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			break;
		case (int)BUTTON.CHECK_BACK:
			// Only the idle step accepts back; steps 2 and 3, while the request runs, ignore it.
			if ( Seq == (int)POWERUP_SEQ.CHECK && SubSeq == 1 ) {
				//ダイバー詳細からきていたら
				if ( BaseDiverIndex != -1 ) {
					BaseDiverIndex = -1;
					// Returns to the menu the profile came from and clears the static, so the next
					// entry starts at base select.
					Menu.MenuSubRoot.ChangeMenu( BaseDiverIndexPrevMenu );
				} else {
					ChangeScreen( "base_select" );
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			break;
		case (int)BUTTON.CHECK_OK:
			// Only the idle step takes OK; a grey OK (no material or too few coins) does nothing.
			if ( Seq == (int)POWERUP_SEQ.CHECK && SubSeq == 1 && isOk() ) {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
				SubSeq++;
			}
			break;
		case (int)BUTTON.RESULT_OK:
			if ( Seq == (int)POWERUP_SEQ.RESULT ) {
				// Clearing the static makes a later check-screen back go to base select.
				BaseDiverIndex = -1;
				ChangeScreen( "base_select" );
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
			}
			break;
		}
	}

	//---------------------------------------------
	// 画面切替
	//---------------------------------------------
	private void ChangeScreen(string tag)
	{
		// Refused during WAITE; UpdateEvent's step 1 changes screen only after the wait has ended.
		if ( Seq == (int)POWERUP_SEQ.WAITE ) {
			return;
		}
		if ( tag == "base_select" ) {
			Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.POWERUP_BASE_SELECT );
			Seq = (int)POWERUP_SEQ.BASE_SELECT;
		} else if ( tag == "check" ) {
			// The scroll view is hidden here; InitCheck shows it again with the material list.
			Menu.MenuSubRoot.DiverScrollView.Hide();
			Menu.MenuSubRoot.ChangeMenu( bParam ? (int)Constant.SUB_MENU.POWERUP_CHECK_PARAM : (int)Constant.SUB_MENU.POWERUP_CHECK );
			Seq = (int)POWERUP_SEQ.CHECK;
		} else if ( tag == "event" ) {
			Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.POWERUP_EVENT );
			Seq = (int)POWERUP_SEQ.EVENT;
		} else if ( tag == "result" ) {
			Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.POWERUP_RESULT );
			Seq = (int)POWERUP_SEQ.RESULT;
		} else if ( tag == "back_to_party" ) {
			Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.PARTY_SELECT );
			// No Update case matches END, so the flow stops here.
			Seq = (int)POWERUP_SEQ.END;
		}
		// Every screen change restarts the new screen at step 0, which is its setup.
		SubSeq = 0;
	}

	private bool isScreen(string tag)
	{
		int menuNumber = 0;
		if ( tag == "base_select" ) {
			menuNumber = (int)Constant.SUB_MENU.POWERUP_BASE_SELECT;
		} else if ( tag == "check" ) {
			menuNumber = bParam ? (int)Constant.SUB_MENU.POWERUP_CHECK_PARAM : (int)Constant.SUB_MENU.POWERUP_CHECK;
		} else if ( tag == "event" ) {
			menuNumber = (int)Constant.SUB_MENU.POWERUP_EVENT;
		} else if ( tag == "result" ) {
			menuNumber = (int)Constant.SUB_MENU.POWERUP_RESULT;
		}
		// The setup steps poll this every frame and proceed only once the sub root reports the
		// menu's task.
		return Menu.MenuSubRoot.IsMenuTask( menuNumber );
	}
}
