/*
 * Runs the in-game pause menu, its settings panel and its yes/no popups, and ticks action-point
 * recovery every frame as one scene-surviving singleton. Update copies server time into the save
 * data and advances ap recovery. Only while paused, it hands Escape presses and option polling to
 * pauseUpdate according to pauseState. Pause() shows the pause window and hooks selectCallback to
 * its buttons. selectCallback, selectCallback_YN and selectCallback_YN2 then move pauseState
 * between TOP, OPTION, POPUP and POPUP2, replacing the single pause_yn popup at each step.
 * Confirming exit sets bExit, which IsExit reports once and clears.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MenuSystem : SingletonMonoBehaviour<MenuSystem>
{


	/// <summary>
	/// COUNT sizes typeFlickName; ATB is the only flick switch.
	/// </summary>
	public enum TYPE_FLICK
	{
		ATB,

		COUNT
	};

	/// <summary>
	/// Slider index i is cast straight to SaveData.VOLUME_ID, so this order decides which volume
	/// each slider drives; COUNT sizes typeSliderName and slider.
	/// </summary>
	public enum TYPE_SLIDER
	{
		BGM = 0,
		SE,
		VOICE,

		COUNT
	};

	/// <summary>
	/// NONE means not paused; TOP is the main pause window, OPTION the settings panel, POPUP the
	/// first exit confirmation and POPUP2 the second.
	/// </summary>
	enum PAUSE_STATE
	{
		NONE = 0,
		TOP,
		OPTION,

		POPUP,
		POPUP2
	};

	PAUSE_STATE pauseState;

	/// <summary>
	/// Local x of the switch knob: +52 when the switch shows on, -52 when off; a dragged knob is
	/// clamped to this range.
	/// </summary>
	private const float c_halfDist = 52;

	[HideInInspector]
	[SerializeField]
	public MenuUtil menuUtil = new MenuUtil();

	[HideInInspector]
	[SerializeField]
	public Tips tips = new Tips();

	/// <summary>
	/// Child names looked up under rootName in InitOptionButton, in TYPE_SLIDER order.
	/// </summary>
	string[] typeSliderName = new string[(int)TYPE_SLIDER.COUNT]
	{ "music",
		"fx",
		"voice"
		};

	string[] typeFlickName = new string[(int)TYPE_FLICK.COUNT]
	{ "atb"
		};

	UISlider[] slider = new UISlider[(int)TYPE_SLIDER.COUNT];

	GameObject optionFlickObj;
	FlickButtonObject flick;
	GameObject pause;
	/// <summary>
	/// Only one confirmation popup exists at a time; each step destroys it and builds its
	/// replacement here.
	/// </summary>
	GameObject				pause_yn;
	bool bPause;
	bool bCleard;
	/// <summary>
	/// Set when exit is confirmed in the second popup; read and cleared by IsExit.
	/// </summary>
	bool bExit;

	/// <summary>
	/// Registered buttons, checked by IsForeground to find the front-most one.
	/// </summary>
	List< GameObject > buttonList = new List< GameObject >();
	GooglePlayAchievement googlePlay;
	/// <summary>
	/// Non-null while the quit popup is open; CreateQuitPopup checks it so only one is built.
	/// </summary>
	GameObject				app_end_yn;

	public void Awake()
	{
		// A duplicate destroys itself but re-runs Init on the surviving instance, so pause is
		// looked up again in the scene just loaded.
		if( this != Instance ) // 二つ目以降は生成しない
		{
			Destroy( this.gameObject );
			SingletonMonoBehaviour<MenuSystem>.Instance.Init();
			return;
		}
		DontDestroyOnLoad( this.gameObject ); // シーンが変わっても削除しない
		Init();
		Load();
	}

	void Start(){
		ResetGooglePlay();
	}

	/// <summary>
	/// Replaces any existing achievement object with a new, started one.
	/// </summary>
	public void ResetGooglePlay() {
		googlePlay = new GooglePlayAchievement();
		googlePlay.Start();
	}

	void Init()
	{
		// If the panel or its pause_window_2 child is not found, pause keeps whatever it held
		// before.
		GameObject panel_c_n = GameObject.Find( "Panel_Center_Center" );
		if( panel_c_n != null ) {
			Transform t = panel_c_n.transform.Find( "pause_window_2");
			if (t != null) {
				pause = t.gameObject;

				if( RootViewController.aspect5x8 ) {		// 5x8タブレットの場合幅を伸ばす
					MenuUtil.WidgetSize( pause, "blackmat",  RootViewController.fw, RootViewController.fh );	// 背景
				}
			}
		}
	}

	/// <summary>
	/// Hours wrap at 24 and only appear when non-zero. E.g. 3725 gives hour 1, minute 2, second 5,
	/// so "1:02:05"; 125 gives "2:05"; 45 gives "0:45".
	/// </summary>
	public static string TimeToString( int time ) {
		string retStr = string.Empty;
		int hour = time / (60 * 60) % 24;
		int minute = time / 60 % 60;
		int second = time % 60;
		if ( hour > 0 ) {
			retStr = retStr + hour.ToString() + ":";
			retStr = retStr + string.Format("{0:D2}", minute) + ":";
		}
		else if ( minute >= 0 ) {
			retStr = retStr + minute.ToString() + ":";
		}
		retStr += string.Format("{0:D2}", second);
		return retStr;
	}

	void Update()
	{
		// While ap is below apMax, apTime is the seconds since ap_recovery_at. Once it reaches the
		// interval, one point is added and the mark restarts at now, so any surplus is dropped and
		// at most one point is gained per frame. E.g. interval 300, mark 1000, now 1300 gives ap+1
		// and a mark of 1300.
		var save = SaveData.Data;

		// ゲーム内時間更新
		save.playTimeNow = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;

		if( save.ap < save.apMax ) {
			save.apTime = save.playTimeNow - save.ap_recovery_at;
			// A server time earlier than the recovery mark restarts the count from now.
			if( save.apTime < 0 ) {
				save.ap_recovery_at = save.playTimeNow;
				save.apTime = 0;
			}
			if( save.apTime >= save.ap_recovery_interval ) {
				save.ap++;
				save.ap_recovery_at = save.playTimeNow;
			}
		}
		else {
			// At full ap the mark follows the clock, so recovery timing starts when ap drops below
			// max.
			save.apTime = 0;
			save.ap_recovery_at = save.playTimeNow;
		}
		menuUtil.Update();


		// ポーズ更新
		if( bPause )
		{
			pauseUpdate();
		}
	}

	/// <summary>
	/// Escape maps to a button press: exit request on TOP, No on either popup. OPTION polls sliders
	/// and the flick switch every frame.
	/// </summary>
	void pauseUpdate()
	{
		switch( pauseState )
		{
		case PAUSE_STATE.TOP:
			if( Input.GetKeyDown( KeyCode.Escape ) )
			{
				selectCallback( 2, 0 );	// ステージ選択に戻る
			}

			break;

		case PAUSE_STATE.OPTION:
			UpdateOptionButton( slider, optionFlickObj, flick );
			break;
		case PAUSE_STATE.POPUP:
			if( Input.GetKeyDown( KeyCode.Escape ) )
			{
				selectCallback_YN( 0, 0 );	// キャンセル
			}
			break;
		case PAUSE_STATE.POPUP2:
			if( Input.GetKeyDown( KeyCode.Escape ) )
			{
				// Param 0 here steps back to the first confirmation popup, not to TOP.
				selectCallback_YN2( 0, 0 );	// yesの戻る
			}
			break;
		}
	}

	// 終了判定
	public void StageStart()
	{
		bCleard = false;
	}
	public void StageCleard()
	{
		bCleard = true;
	}
	public bool IsStageCleard()
	{
		return bCleard;
	}

	public void StageCleardReset()
	{
		bCleard = false;
	}

	// 設定ボタンの初期化
	public void InitOptionButton( ref UISlider[] slider, ref GameObject flickObj, ref FlickButtonObject flickButton, GameObject parent, string rootName )
	{
		// スライダー
		for( int i = 0; i < (int)TYPE_SLIDER.COUNT; ++i)
		{
			string n = rootName + "/" + typeSliderName[i];
			GameObject obj = parent.transform.Find( n ).gameObject;
			if( obj != null )
			{
				Transform s = obj.transform.Find( "volume_slider/Slider"  );
				if( s != null )
				{
					slider[i] = s.GetComponent< UISlider >();
					if( slider[i] != null )
					{
						// 実際の音量に合わせてスライダーに反映する
						float volumeDefault = SingletonMonoBehaviour<SoundManager>.Instance.GetVolumeDefault((SaveData.VOLUME_ID)i) * 2f;
						int value = SaveData.GetVolume( (SaveData.VOLUME_ID)i );	// php上の値
						float f = ( value * 0.01f ) / volumeDefault;		// /100
						slider[i].value = Mathf.Clamp( f, 0f, 1f );
					}
				}
			}
		}

		// フリックスイッチ
		{
			string n = rootName + "/" + typeFlickName[0];
			flickObj = parent.transform.Find(n).gameObject;
			if( flickObj != null )
			{
				Transform s = flickObj.transform.Find( "switch"  );
				if( s != null )
				{
					flickButton = s.GetComponent< FlickButtonObject >();
					if( flickButton != null )
					{
						// Param 0 is what selectCallbackFlick routes to Check.
						flickButton.callBackParam = 0;

						// The switch shows on when the HIDE_ATB flag is clear.
						SwitchOptionButton( !SaveData.TestFlag( SaveData.SYSTEM_FLAG.HIDE_ATB ), flickObj );
					}
				}
			}
		}
	}

	/// <summary>
	/// flag true shows the on label with the knob at +52; false shows the off label with the knob
	/// at -52.
	/// </summary>
	public void SwitchOptionButton( bool flag, GameObject obj )
	{
		if( obj != null )
		{
			UILabel label = obj.transform.Find( "switch/on" ).GetComponent<UILabel>();
			if( label )
			{
				label.gameObject.SetActive( ( flag ? true : false ) );
			}
			label = obj.transform.Find( "switch/off" ).GetComponent<UILabel>();
			if( label )
			{
				label.gameObject.SetActive( ( flag ? false : true ) );
			}

			UISprite sprite = obj.transform.Find( "switch/switch_move" ).GetComponent<UISprite>();
			if( sprite )
			{
				sprite.transform.localPosition = new Vector3( ( flag ? c_halfDist : -c_halfDist ), 0, 0 );
			}
		}
	}



	/// <summary>
	/// idx is the index of the pause-window button pressed; param is unused.
	/// </summary>
	private void selectCallback( int idx, int param ) {
		switch( idx )
		{
		// Returns from settings to TOP and drops back-key handling on the window.
		case 4:	// 設定から戻る
			bExit = false;
			pause.GetComponent<Animator>().SetTrigger( "pause" );
			pauseState 	= PAUSE_STATE.TOP;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();

			// BackKey
			ButtonsObject buttondmb = pause.GetComponent<ButtonsObject>();
			if( buttondmb != null ) {
				buttondmb.disableBack();
			}
			break;

		case 3:	// 設定ボタン
			bExit = false;
			pause.GetComponent<Animator>().SetTrigger( "option" );
			// 設定ボタンの初期化
			InitOptionButton( ref slider, ref optionFlickObj, ref flick, pause, "option_parts" );
			// The flick callback is set only once, so reopening settings keeps any existing
			// handler.
			if( flick != null && flick.callBack == null ) {
				flick.callBack = selectCallbackFlick;
			}
			pauseState 	= PAUSE_STATE.OPTION;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

			// BackKey
			ButtonsObject buttondmbop = pause.GetComponent<ButtonsObject>();
			if( buttondmbop != null ) {
				// Passes 4, the index this switch treats as returning from settings.
				buttondmbop.enableBack( 4 );
			}

			break;

		// Builds the first exit confirmation. Both of its buttons go to selectCallback_YN, with
		// Yes as param 1 and No as param 0.
		case 2:	// 終了確認
			{
				GameObject parent = GameObject.Find( "Panel_Center_Center" );
				Object resource = Resources.Load( "menu/menu_common/common_popup_2btn_small" ) as GameObject;
				pause_yn = NGUITools.AddChild( parent, ( GameObject )resource );
				
				MenuUtil.SetLayer( pause_yn, ((GameObject)resource).layer );

				MenuUtil.SetBool( pause_yn, null, "switch", true );
				
				MenuUtil.LabelText( pause_yn, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "pause_yn" ), false );
				
				ButtonObject btnObj = pause_yn.transform.Find( "pos/btn_yes" ).GetComponent<ButtonObject>();
				btnObj.callBackParam = 1;	//はい
				btnObj.callBack = selectCallback_YN;
				
				ButtonObject btnCancel = pause_yn.transform.Find( "pos/btn_no" ).GetComponent<ButtonObject>();
				btnCancel.callBackParam = 0;	// いいえ
				btnCancel.callBack = selectCallback_YN;

				MenuUtil.SetBool( pause_yn, null, "switch", true );
				
				pauseState	= PAUSE_STATE.POPUP;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			break;

		case 1: // ゲーム再開
			// Resume is only accepted from TOP, not while settings or a popup are open.
			if( pauseState != PAUSE_STATE.TOP )
			{
				return;
			}
			bExit = false;
			pause.GetComponent<Animator>().SetTrigger( "end" );
			SingletonMonoBehaviour<SoundManager>.Instance.Pause( false );
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetDiversLockAll( false );   
			bPause	= false;
			pauseState	= PAUSE_STATE.NONE;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			break;
		}
	}

	/// <summary>
	/// Only param 0, the ATB switch, is handled.
	/// </summary>
	private void selectCallbackFlick( int dir, int param, float time ) {
		switch( param )
		{
		case 0:	Check( dir, time, optionFlickObj );	break;
		}
	}

	// フリックによるいじ判定処理
	public void Check( int dir, float time, GameObject obj )
	{
		bool flag = SaveData.TestFlag( SaveData.SYSTEM_FLAG.HIDE_ATB );

		// 切り替え
		if( dir == 0 )
		{
			// 反転
			flag = !flag;
		}
		else if( time < 0.2f )
		{
			// 判定
			if( ( 0 <  dir &&  flag ) ||
			   ( dir < 0 && !flag ) )
			{
				flag = !flag;
			}
		}
		else if( obj != null )
		{
			UISprite sprite = obj.transform.Find( "switch/switch_move" ).GetComponent<UISprite>();
			if( sprite )
			{
				float x = sprite.transform.localPosition.x;

				// ★移動量大判定
				if( x < 0f )
				{
					flag = true;
				}
				else if( 0f < x )
				{
					flag = false;
				}
			}
		}

		// The switch shows the inverse of the flag.
		SwitchOptionButton( !flag, obj );

		// 設定
		if( flag )
		{
			SaveData.SetFlag( SaveData.SYSTEM_FLAG.HIDE_ATB );
		}
		else
		{
			SaveData.ClearFlag( SaveData.SYSTEM_FLAG.HIDE_ATB );
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// Called every frame in OPTION, so volumes are saved continuously. E.g. volumeDefault 1.0 and
	/// slider 0.75 give vol 0.75, saved as 75 after truncation. While the switch is held, the knob
	/// starts at the current flag's side, moves by GetDir and is clamped. E.g. hidden at -52 plus
	/// 30 gives -22.
	/// </summary>
	public void UpdateOptionButton( UISlider[] sliderObj, GameObject optionObj, FlickButtonObject flickObj )
	{
		// スライダー
		for( int i = 0; i < (int)TYPE_SLIDER.COUNT; ++i )
		{
			if( sliderObj[i] != null )
			{
				float volumeDefault = SingletonMonoBehaviour<SoundManager>.Instance.GetVolumeDefault((SaveData.VOLUME_ID)i) * 2f;
				float vol = Mathf.Lerp( 0f, volumeDefault, sliderObj[i].value );
				SaveData.SetVolume( (SaveData.VOLUME_ID)i, (int) ( vol * 100f ) );
			}
		}

		// フリックスイッチ
		if( flickObj != null &&
		   flickObj.IsTap() )
		{
			UISprite sprite = optionObj.transform.Find( "switch/switch_move" ).GetComponent<UISprite>();
			if( sprite != null )
			{
				bool flag = SaveData.TestFlag( SaveData.SYSTEM_FLAG.HIDE_ATB );

				float newPos = ( flag ? -c_halfDist : c_halfDist );
				newPos += flickObj.GetDir();
				newPos = Mathf.Clamp( newPos, -c_halfDist, c_halfDist );

				sprite.transform.localPosition = new Vector3( newPos, 0, 0 );
			}
		}
	}

	/// <summary>
	/// Ignored once the second popup is up or exit is confirmed. Param 0 closes the popup and
	/// returns to TOP. Param 1 replaces it with a second confirmation wired to selectCallback_YN2.
	/// </summary>
	private void selectCallback_YN( int idx, int param )
	{
		if( pause_yn == null || pauseState == PAUSE_STATE.POPUP2 || bExit ) { return; }
		
		MenuUtil.SetBool( pause_yn, null, "switch", false );
		
		switch( param ) {
			
			
		case 0:	// キャンセル
			MenuUtil.DestroyObject( pause_yn );
			
			pauseState	= PAUSE_STATE.TOP;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "sys_backicon", true );
			pause_yn = null;
			break;
		case 1:
			// はい
			{
				MenuUtil.DestroyObject( pause_yn );
				
				GameObject parent = GameObject.Find("Panel_Center_Center");
				Object resource = Resources.Load("menu/menu_common/common_popup_2btn_small") as GameObject;
				
				pause_yn = NGUITools.AddChild(parent, ((GameObject)resource));
				
				MenuUtil.SetLayer(pause_yn, ((GameObject)resource).layer);
				
				MenuUtil.SetBool( pause_yn, null, "switch", true );
				
				MenuUtil.LabelText( pause_yn, "pos/txt",
				                   SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "gf_continue_yn_info" ), false );

				ButtonObject btnObj = pause_yn.transform.Find( "pos/btn_yes" ).GetComponent<ButtonObject>();
				btnObj.callBackParam = 1;	//はい
				btnObj.callBack = selectCallback_YN2;
				
				ButtonObject btnCancel = pause_yn.transform.Find( "pos/btn_no" ).GetComponent<ButtonObject>();
				btnCancel.callBackParam = 0;	// いいえ
				btnCancel.callBack = selectCallback_YN2;

				MenuUtil.SetBool( pause_yn, null, "switch", true );
				
				pauseState	= PAUSE_STATE.POPUP2;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			break;
		}
	}
	
	/// <summary>
	/// Param 0 rebuilds the first confirmation, wired back to selectCallback_YN. Param 1 sets bExit
	/// for IsExit, plays the end animation and leaves the paused state.
	/// </summary>
	private void selectCallback_YN2( int idx, int param ) {
		if( pause_yn == null || bExit || pauseState == PAUSE_STATE.NONE ) { return; }
		
		MenuUtil.SetBool( pause_yn, null, "switch", false );
		
		switch( param ) {
		case 0:
			// キャンセル
			{
				MenuUtil.DestroyObject( pause_yn );
				
				GameObject parent = GameObject.Find("Panel_Center_Center");
				Object resource = Resources.Load("menu/menu_common/common_popup_2btn_small") as GameObject;
				
				pause_yn = NGUITools.AddChild(parent, ((GameObject)resource));
				
				MenuUtil.SetLayer(pause_yn, ((GameObject)resource).layer);

				MenuUtil.SetBool( pause_yn, null, "switch", true );
				
				MenuUtil.LabelText( pause_yn, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "pause_yn" ), false );
				
				ButtonObject btnObj = pause_yn.transform.Find( "pos/btn_yes" ).GetComponent<ButtonObject>();
				btnObj.callBackParam = 1;	//はい
				btnObj.callBack = selectCallback_YN;
				
				ButtonObject btnCancel = pause_yn.transform.Find( "pos/btn_no" ).GetComponent<ButtonObject>();
				btnCancel.callBackParam = 0;	// いいえ
				btnCancel.callBack = selectCallback_YN;

				MenuUtil.SetBool( pause_yn, null, "switch", true );
				
				pauseState	= PAUSE_STATE.POPUP;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			break;
		case 1:	// はい
			bExit = true;
			pause.GetComponent<Animator>().SetTrigger( "end" );
			bPause	= false;
			pauseState	= PAUSE_STATE.NONE;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "sys_ok", true );
			break;
		}
	}


	// ★ポーズボタン処理
	public void Pause()
	{
		if( bPause )
		{
			return;
		}

		pause.SetActive( true );
		pause.GetComponent<Animator>().SetTrigger( "start" );

		// ★BGM 止める?
		SingletonMonoBehaviour<SoundManager>.Instance.Pause( true );
		if(SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType > 0 ){
			MenuUtil.LabelText( pause, "pause_parts/stage_num", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.chapter_title );
		}else{
			MenuUtil.LabelText( pause, "pause_parts/stage_num", "Stage " + SaveData.SelectStageNo );
		}
		EnemyManager enemyManager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		MenuUtil.LabelText( pause, "pause_parts/battle_num", "BATTLE " + ( enemyManager.EnemyWaveCountDisp + 1 ) + "/" + enemyManager.EnemyWaveCountMaxDisp );
		MenuUtil.LabelText( pause, "pause_parts/stage_name", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.stage_name );

        // Locks all divers while the pause window is up; resume unlocks them.
        SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetDiversLockAll( true ); // これなら大丈夫ぽ

		// アニメ終了通知をもらう
		ButtonsObject btnObj = pause.GetComponent<ButtonsObject>();
		if( btnObj != null ) {
			btnObj.callBackParam = 0;
			btnObj.callBack = selectCallback;
		}

		// ポーズ中!
		bPause = true;
		// TOP状態
		pauseState = PAUSE_STATE.TOP;
	}

	public bool IsPause()
	{
		return bPause;
	}

	/// <summary>
	/// Read-once: true is returned a single time after exit is confirmed.
	/// </summary>
	public bool IsExit()
	{
		bool ret = bExit;
		bExit = false;
		return ret;
	}

	// ボタンの阻害
	public void RegistButton( GameObject obj ) {
		if( !buttonList.Contains( obj ) ) {
			buttonList.Add( obj );
		}
	}
	public void UnregistButton( GameObject obj ) {
		buttonList.Remove( obj );
	}

	/// <summary>
	/// The front-most button is the last registered non-null entry on the highest layer. E.g. A on
	/// layer 5, B and C on 8 makes only C true. An empty list gives false.
	/// </summary>
	public bool IsForeground( GameObject button ) {
		if( buttonList.Count > 0 ) {
			// レイヤーが一番高いやつをターゲットにする
			int forward = buttonList.Where( b => ( b != null ) ).Max( b => b.layer );
			if( button.layer == forward ) {
				if( buttonList.Where( b => ( b != null ) ).Last( b => b.layer == forward ) == button ) {
					return true;
				}
			}
		}

		return false;
	}

	public void Load()
	{
		tips.LoadTips();
	}

	/// <summary>
	/// True only for an Escape press this frame while no event runs and no server, sub-menu,
	/// popup-manager or menu popup is open.
	/// </summary>
	public bool IsPressBackKey_Android() {
		//★キーが押されているなら true
		if( SingletonMonoBehaviour<EventManager>.Instance != null &&
		   !SingletonMonoBehaviour<EventManager>.Instance.IsActive() &&
		    SingletonMonoBehaviour<ServerClient>.Instance != null &&
		   !SingletonMonoBehaviour<ServerClient>.Instance.IsPopupShow() &&
		    Menu.MenuSubRoot != null &&
		   !Menu.MenuSubRoot.IsPopupActive() &&
		   !SingletonMonoBehaviour<PopupManager>.Instance.IsOpen() &&
		   !Menu.Instance.IsPopupActive() &&
		    Input.GetKeyDown( KeyCode.Escape ) ) {
			return true;
		}
		return false;
	}

	// 終了確認
	public void CreateQuitPopup() {
		if( app_end_yn == null ) {
			GameObject parent = GameObject.Find("Panel_Center_Center");
			Object resource = Resources.Load("menu/menu_common/common_popup_2btn") as GameObject;
			app_end_yn = NGUITools.AddChild(parent, ((GameObject)resource));
			
			MenuUtil.SetLayer(app_end_yn, ((GameObject)resource).layer);
			MenuUtil.SetBool( app_end_yn, null, "switch", true );
			
			MenuUtil.LabelText( app_end_yn, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "app_end_yn" ), false );
			
			ButtonObject btnYes = app_end_yn.transform.Find( "pos/btn_yes" ).GetComponent<ButtonObject>();
			btnYes.callBackParam = 0;
			btnYes.callBack = selectCallbackQuit;
			
			ButtonObject btnNo = app_end_yn.transform.Find( "pos/btn_no" ).GetComponent<ButtonObject>();
			btnNo.callBackParam = 1;
			btnNo.callBack = selectCallbackQuit;
			btnNo.enableBack();
		}
	}

	/// <summary>
	/// The popup is destroyed before either choice is acted on.
	/// </summary>
	private void selectCallbackQuit( int idx, int param ) {
		if( app_end_yn != null )
		{
			Destroy( app_end_yn );
			app_end_yn = null;
		}
		
		switch( param ) {
		case 0:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			// ゲーム終了
			Application.Quit();
			break;
		case 1:
			// キャンセル
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			break;
		}
	}

	/// <summary>
	/// True while the quit popup is open.
	/// </summary>
	public bool UpdateConfirmQuit()	{ return ( app_end_yn != null ); }

	public void ShowAchievementList() {
		if( googlePlay != null ) {
			googlePlay.ShowAchievementList();
		}
	}

	/// <summary>
	/// False when there is no achievement object.
	/// </summary>
	public bool UpdateGooglePlay() {
		if( googlePlay != null ) {
			return googlePlay.Update();
		}

		return false;
	}

	public void CheckAchievement() {
		if( googlePlay != null ) {
			googlePlay.CheckAchievement();
		}
	}
}
