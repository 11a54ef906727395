/*
 * Keeps one persistent object that fits the game's cameras and NGUI root to the device screen,
 * runs fade-covered scene changes, and moves a light with device tilt. Awake measures the screen
 * with testAspect, then UpdateCamera collects the cameras by name and sets their viewport and
 * logical height. Update runs a small state machine: INIT waits a few frames and measures again;
 * IDLE waits for a scene queued by ChangeScene and then loads it; OPEN, SHOW and CLOSE show a
 * low-memory popup before that load. Each frame Update also applies zoom through calcZoom and
 * places the light. The static screen values set here are shared with other code.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RootViewController : SingletonMonoBehaviour<RootViewController> {

	/// <summary>
	/// Compared in checkMemory against AndroidUtilManager's InfoAvailable() result, in whatever
	/// unit that returns.
	/// </summary>
	public readonly long LowSpecMemory= 200;	//!< この量を割り込んだらローメモリ移行

	/// <summary>
	/// getCamera fills these three lists by camera name: names with "NGUI" go to camListNGUI and
	/// names with "Calc" go to camListCalc. Names with "-except" go to no list, and all other
	/// cameras go to camList.
	/// </summary>
	private List<Camera> camList = new List<Camera>();
	private List<Camera> camListCalc = new List<Camera>();
	private List<Camera> camListNGUI = new List<Camera>();

	public float	zoom_rate_event   = 100f;
	public float	zoom_rate_direct  = 50f;
	public Vector3	zoom_anc_event    = new Vector3(0,200,0);

	[HideInInspector, SerializeField]
	public Camera camRoot;
	private	UIRoot	uiRoot;

	[SerializeField]
	private GameObject horizontalMask;
	
	[SerializeField]
	private GameObject verticalMask;

	[SerializeField]
	private AdjustVerticalMask adjustVerticalMask;

	/// <summary>
	/// calcZoom multiplies this by zoom_rate_base, so 0 gives zoom_rate 100, which means no zoom.
	/// </summary>
	public	float	zoom_rate_f = 0f;
	private float	zoom_rate_base = 100;

	[HideInInspector, SerializeField]
	public	Vector3	zoom_anc = new Vector3(0,200,0);
	private	int		zoom_rate= 100;

	public	static	bool	LockAspect = true;
	
	public	enum UPDATE_SEQ {
		INIT,
		IDLE,
		OPEN,
		SHOW,
		CLOSE,
	};

	/// <summary>
	/// Start switches this to INIT, so the first frames skip IDLE.
	/// </summary>
	private	UPDATE_SEQ	updateSeq = UPDATE_SEQ.IDLE;
	[HideInInspector, SerializeField]
	public	bool		Changing = false;
	public	static	float	changeAspect = 1f;

	/// <summary>
	/// Logical height set by testAspect and change_aspect: 960, 1136, or larger on screens at least
	/// twice as tall as wide.
	/// </summary>
	public	static	int	screenHeight = 1136;
	public	static	int	screenWidth = 640;
	public	static	float	ScreenScale = 1f;	//	スクリーンサイズからオリジナルサイズへのスケール

	public	static	float	br = 1f;		//背景倍率
	public	static	float	fr = 1f;		//前景倍率
	
	public	static	bool	LockAspect2x3;
	public	static	bool	aspect2x3;
	public	static	bool	aspect5x8;
	public	static	int	fw;
	public	static	int	fh;
	public	static	int	lx;
	
	private			bool	bCheckMemory = false;	//!< メモリチェック

	int updateSeqCount;
	private	GameObject	popup_warning;

	[HideInInspector, SerializeField]
	public	GameObject	AxisLight;
	private	Vector3		axis_ang_base= new Vector3(0,0,-1f);
	private	Vector3		axis_acceleration_old = new Vector3(0, 0, -1f);
	private	float		axis_bias = 1f;
	private	float		axis_lerp = 0.04f;

	public	bool		axis_ang_debug = false;
	public	float		axis_ang_x = 0f;
	public	float		axis_ang_y = 0f;

	[HideInInspector, SerializeField]
	public	string	CurrentScene = string.Empty;
	[HideInInspector, SerializeField]
	public	string	PrevScene = string.Empty;
	private	string	saveScene;
	private	string	nextScene;
	private Animator fadeAnim;
	private	int		fadeStateHide;
	private	int		updateCameraCount;
	
	[HideInInspector]
	public	Camera	camera_NGUICamera;
	[HideInInspector]
	public	Camera	camera_RailMapEffect;
    public	bool	enableZoomCamera = true;	//!< ゾーンカメラ演出を行う場合はtrue


	private void Awake() {
		// A later copy that comes with a newly loaded scene is destroyed. The surviving instance
		// re-collects cameras so the new scene's cameras get the same setup.
		if(this != SingletonMonoBehaviour<RootViewController>.Instance) {
			Destroy(gameObject);
			SingletonMonoBehaviour<RootViewController>.Instance.UpdateCamera() ;
		}else {
			DontDestroyOnLoad(gameObject);

			//	FPSの設定読み込み
			int		nFps = 60;
			if (SaveData.IsLoaded()) {
				nFps = SaveData.Data.fps;
			}
			Application.targetFrameRate = nFps;
				
			testAspect(); //!< このタイミングで判断出来る端末の仕様に合わせて設定を調整する。

			camRoot= GameObject.Find("RootViewCamera").GetComponent<Camera>() ;
			UpdateCamera() ;
			
			fadeAnim = gameObject.transform.Find("Fade").gameObject.GetComponent<Animator>();
			fadeStateHide = Animator.StringToHash("Base Layer.fadeHide");
			
			AxisLight = transform.Find("AxisLight").gameObject;
		}
	}
	
	//------------------------------------------------
	/** @brief カメラ更新	シーン間移動で呼ばれる
	 * 
	 */
	public void UpdateCamera()
	{
		getCamera() ;

		// With LockAspect on, a short screen still renders the 640x1136 layout and sets
		// LockAspect2x3, which Update uses to show horizontalMask.
		if( screenHeight == 960 ) {
			if( LockAspect ) {
				change_aspect( 640,1136 );
				LockAspect2x3 = true;
			} else 
				change_aspect( 640,960 );
		} else {
			change_aspect( 640,1136 );
		}
	}

	private void calcZoom() {

		// Example: zoom_rate_f 0.5 with base 100 gives zoom_rate 150 and rate 0.667. With anchor y
		// 200 and height 1136, acenter is -368 and kcenter is -552, so mrange is 122.7. This
		// shifts the view so the anchor stays in place while the view shrinks.
		zoom_rate = (int)(100 + zoom_rate_base * zoom_rate_f);

		float	rate = 100f / (float)zoom_rate;
		float	acenter = zoom_anc.y - screenHeight  / 2;				//アンカー位置の画面に対する位置(Orthograghic計算前)
		float	kcenter = (zoom_anc.y - screenHeight  / 2) / rate;		//  Orthograghic計算後
		float	mrange = (acenter - kcenter) * rate;					//移動量

		float	ahcenter = zoom_anc.x - screenWidth  / 2;				//アンカー位置の画面に対する位置(Orthograghic計算前)
		float	ahcenterA = (zoom_anc.x - screenWidth / 2) / rate;		//  Orthograghic計算後
		float	mhrange = -(ahcenter - ahcenterA) * rate;				//移動量

		Camera	cameraZoom = null;
		Camera	cameraShift = null;
		// NGUI cameras with children are enabled only at zoom 100, where every NGUI camera is
		// reset to size 1 at the origin. When zoomed, the childless ones carry the zoom. The
		// childed camera stays disabled and keeps its unzoomed values for camListCalc to copy.
		foreach(Camera cam in camListNGUI) {
			if(cam != null) {
				bool	bShift = cam.transform.childCount > 0;

				if( zoom_rate == 100 ) {
					cam.orthographicSize = 1f;
					cam.transform.position = new Vector3(0,0,0);
					if( bShift ) {
						cam.enabled = true;
						cameraShift = cameraZoom = cam;
					} else {
						cam.enabled = false;
					}
				} else if( bShift ) {
					cam.enabled = false;
					cameraShift = cam;
				} else {
					cam.orthographicSize = rate;
					cam.transform.localPosition = new Vector3(mhrange,mrange,0);
					cam.enabled = true;
					cameraZoom = cam;
				}
			}
		}
		// camList cameras copy the zoomed camera every frame, which overrides the orthographic
		// size set in change_aspect while zoom runs.
		if(cameraZoom != null) {
			foreach(Camera cam in camList) {
				if(cam != null) {
					cam.orthographicSize = cameraZoom.orthographicSize;
					cam.transform.position = cameraZoom.transform.position;
				}
			}
		}
		if(cameraShift != null) {
			foreach(Camera cam in camListCalc) {
				if(cam != null) {
					cam.orthographicSize = cameraShift.orthographicSize;
					cam.transform.position = cameraShift.transform.position;
				}
			}
		}

		// Example: a 1920-pixel-tall screen with height 1136 gives a scale of 1.69.
		ScreenScale = (float)Screen.height / screenHeight;
	}
	
	private void getCamera() {

		camList.Clear();
		camListNGUI.Clear();
		camListCalc.Clear();
		uiRoot = null ;

		// Checks run in order, so a name with both "NGUI" and "Calc" goes to the NGUI list. The
		// NGUICamera and RailMapEffect checks apply whichever list was chosen.
		foreach(GameObject go in GameObject.FindObjectsOfType(typeof(GameObject)) ) {
			Camera	camera = go.GetComponent<Camera>() ;
			if( camera != null ) {
				if( camera.name.Contains("NGUI") ) {
					camListNGUI.Add(camera);
				} else if( camera.name.Contains("Calc") ) {
					camListCalc.Add(camera);
				} else if( camera.name.Contains("-except") ) {
						//対象外
				} else {
					camList.Add(camera);
				}

				if( camera.name.Contains("NGUICamera") ) {
					camera_NGUICamera = camera;
				}
				//	地図エフェクトカメラの特定
				if( camera.name.Contains("CameraRailMapEffect-except") ) {
					camera_RailMapEffect = camera;
					camera_RailMapEffect.enabled = false;
				}
			}
		}
		GameObject	uiRootObject = GameObject.Find("NGUIRoot");
		if(uiRootObject != null) {
			uiRoot = uiRootObject.GetComponent<UIRoot>();
		}
	}

	private void testAspect() 
	{
		// The ratio is pixel height over pixel width. Example: 1080x1920 gives 1.778, which is at
		// least 1.774, so screenHeight is 1136.
		float	fScreenWidth    = Screen.height;
		float	fScreenHeight    = Screen.width;
		float	screenAspect = fScreenWidth/fScreenHeight;
		if( screenAspect < 1.774f ) {
			screenHeight = 960;
		} else {
			screenHeight = 1136;
		}

		// Example: 640x960 gives 1.5, which falls in this band. Then rr is 1136 and sc is 0.845,
		// so fw is 757, fh is 1343, br is 1.183, fr is 1.066, and lx is -58 after integer
		// division.
		if( screenAspect <= 1.7491305f && screenAspect >= 1.49625f ) {
			aspect5x8 = true;

			//	カメラのrect指定
			{
				MenuUtil.SetClip();
			}

			//	Frameスプライトのサイズと座標計算
			{
				float	frameAspect = 1.775f;
				float	rr = fScreenHeight * frameAspect;
				float	sc = fScreenWidth / rr;

				fw = (int)( 640f / sc +0.5f );
				fh = (int)( fw * frameAspect );

				br = fw / 640f;
				fr = fw /  710f;
				lx = -( fw - 640 ) / 2;
			}
		}
	}
	
	private void change_aspect( int sc_width,int sc_height ) 
	{
		// Target height over width of the layout asked for, for example 1136/640 = 1.775.
		float	_sourceAsuspect  = (float)sc_height / sc_width;

		float	fScreenWidth    = Screen.height;
		float	fScreenHeight    = Screen.width;
		float	screenAspect = fScreenWidth/fScreenHeight;

		// When locked, the target ratio replaces the real one, so the rect below spans the whole
		// screen (changeAspect 1).
		if( LockAspect ) {
			screenAspect = _sourceAsuspect;
		}

		if( screenAspect < 1.774f ) {
			screenAspect = 1.5f;
			screenHeight = 960;
			aspect2x3 = true;
		} else {
			screenHeight = 1136;
			aspect2x3 = false;
		}

		// Uses the real screen even when LockAspect is on. Example: 1080x2340 gives 2.17, so
		// screenHeight becomes 1386 and the vertical mask is placed for that height.
		if( (float) Screen.height / Screen.width >= 2 ) {
			screenHeight = (int)(640 * ((float) Screen.height / Screen.width));		// 解像度処理
			
			LockAspect2x3 = true;

			verticalMask.SetActive(true);
			adjustVerticalMask.SetMaskPosition(screenHeight);
		}
		
		
		Rect	rect ;
		// A target taller than the screen narrows the viewport into side bars; otherwise it
		// shortens it into top and bottom bars. Example: unlocked with target 1.775 on a 2.0
		// screen gives changeAspect 0.8875, a rect at y 0.056 with height 0.8875.
		if( _sourceAsuspect > screenAspect ) {
			changeAspect = screenAspect / _sourceAsuspect;
			rect = new Rect( (1f-changeAspect) * 0.5f, 0, changeAspect,1f );
		} else {
			changeAspect = _sourceAsuspect / screenAspect;
			rect = new Rect( 0, (1f-changeAspect) * 0.5f, 1,changeAspect );
		}
		foreach(Camera cam in camList) {
			if(cam != null) {
				cam.rect = rect;
				// 4.8 is half of 960 divided by 100. Heights of 1136 and above all use 5.68.
				if( screenHeight == 960 ) {
					cam.orthographicSize = 4.8f;
				} else {
					cam.orthographicSize = 5.68f;
				}
			}
		}
		if(uiRoot != null) {
			// Makes NGUI lay out against the same logical height as the cameras.
			uiRoot.manualHeight = screenHeight;
		}
	}

	void Start () 
	{
		Screen.fullScreen = true;
		updateSeq = UPDATE_SEQ.INIT;
	}

	private	bool	checkMemory() 
	{
		//	一度でも使用不可になったら以降はチェックしない
		if( ! SaveData.TestFlag( SaveData.SYSTEM_FLAG.LOW_SPEC ) ) {
			// Once the LOW_SPEC flag is set the check is skipped and true is returned. False comes
			// only from the call that first sets the flag, so the warning popup appears at most
			// once per saved flag.
			if( SingletonMonoBehaviour<AndroidUtilManager>.Instance.InfoAvailable() < LowSpecMemory ) {
				//	トースト等の禁止処理
				SaveData.SetFlag( SaveData.SYSTEM_FLAG.LOW_SPEC );
				return false;
			}
		}
		return true;
	}

	void Update () 
	{
		switch( updateSeq ) {
		case UPDATE_SEQ.INIT:
			//	備考：何かがNGUICameraに当たっているらしく、Update直後に負荷がかかる
			//	暫定対処のためUpdateを遅らせる
			if( ++updateCameraCount > 2 ) {
				testAspect() ; //!< 操作系リソースのロードがはじめだったので、ここで初期化する。
				UpdateCamera() ;
				updateSeq = UPDATE_SEQ.IDLE;
			}
			break;
		case UPDATE_SEQ.IDLE:
			Changing = false;
			if(nextScene != null) {
				Changing = true;
				// The switch waits until the fade animation reaches its hidden state and
				// ServerClient has no busy UI, so the load happens behind a covered screen.
				if(fadeAnim.GetCurrentAnimatorStateInfo(0).nameHash == this.fadeStateHide && !SingletonMonoBehaviour<ServerClient>.Instance.IsBusyUI()) {
					SingletonMonoBehaviour<ServerClient>.Instance.PopupDestroy();

					//	空要素でクリア（UnloadUnusedAssets／GC.Collect の二度渡し）
					Application.LoadLevel( "MpEmpty" );
					GameResourceManager.Instance.ReleaseAll();	//!< リソースマネージャー内のメモリを解放＆ガベージ作る
					System.GC.Collect();				//	.NET適なガベージアセットを開放
					
					//	メモリチェック
					if( bCheckMemory ) 
					{
						bCheckMemory = false;
						// On the first low-memory result this frame returns before the target
						// scene loads. nextScene stays set so CLOSE can load it after the popup.
						// Zoom and light updates are skipped for this frame.
						if( ! checkMemory() ) {
							updateSeq = UPDATE_SEQ.OPEN;
							return;
						}
					}


					Application.LoadLevel( nextScene );

					// Screen measures are redone after each scene change so cameras from the new
					// scene get the same viewport.
					testAspect() ;	//これがないとホーム画面の位置がぶれる
					UpdateCamera() ;
					PrevScene = CurrentScene;
					CurrentScene = nextScene;
					nextScene = null;

					fadeAnim.SetBool("show",true);
					ButtonObject.ButtonLockScene = false;
					FlickButtonObject.ButtonLockScene = false;
				}
			}
			break;
		case UPDATE_SEQ.OPEN:
			Changing = true;
			GameObject	rootObj = GameObject.Find("Panel_Center_Center") ;
			// The popup is parented under "Panel_Center_Center" and moved to ServerClient's layer
			// so it draws with the other popups.
			popup_warning = NGUITools.AddChild( rootObj, Resources.Load("menu/menu_common/common_popup") as GameObject );
			MenuUtil.LabelText( popup_warning, "pos/txt",       SingletonMonoBehaviour<MessageData>.Instance.Get("menu","rvc_no_memory"),			false);
			MenuUtil.LabelText( popup_warning, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","rvc_no_memory_title"),	false);

			MenuUtil.SetLayer( popup_warning, SingletonMonoBehaviour<ServerClient>.Instance.gameObject.layer );
			MenuUtil.SetBool( popup_warning, null, "switch", true);
			// At the default 60 fps, 120 frames keeps the popup up for about two seconds. CLOSE
			// then waits 10 more frames before the load.
			updateSeqCount = 120;
			updateSeq = UPDATE_SEQ.SHOW;
			return;	//そのフレームに遷移してほしくない処理なので
		case UPDATE_SEQ.SHOW:
			Changing = true;
			if( --updateSeqCount <= 0 ) {
				if(popup_warning != null) {
					MenuUtil.SetBool( popup_warning,null, "switch", false);
				}
				updateSeqCount = 10;
				updateSeq = UPDATE_SEQ.CLOSE;
			}
			break;
		case UPDATE_SEQ.CLOSE:
			Changing = true;
			if( --updateSeqCount <= 0 ) {
				updateSeq = UPDATE_SEQ.IDLE;
				if(popup_warning != null) {
					Destroy(popup_warning);
					popup_warning = null;
				}
				Application.LoadLevel( nextScene );
				PrevScene = CurrentScene;
				CurrentScene = nextScene;
				nextScene = null;
				
				fadeAnim.SetBool("show",true);
				ButtonObject.ButtonLockScene = false;
				FlickButtonObject.ButtonLockScene = false;
			}
			break;
		}

		if( true == enableZoomCamera )
			calcZoom() ;
		
		if( LockAspect ) {
			horizontalMask.SetActive(LockAspect2x3 && !aspect5x8);
		}
			
		//	ライト照明
		if ( SaveData.TestFlag( SaveData.SYSTEM_FLAG.MUTE_BANK ) ) {
			AxisLight.transform.position = new Vector3(0,0,-1f);
		} else {
			Vector3	accNow;
			if( axis_ang_debug ) {
				accNow= Quaternion.Euler(axis_ang_x, axis_ang_y, 0) * new Vector3(0, 0, -1f);
			} else {
				accNow = Input.acceleration;
			}
		
			// Only the change in acceleration since the last frame pushes the light. The 4% pull
			// toward (0,0,-1) each frame slowly re-centres it. Example: a change of (0.2,0,0) from
			// rest ends near (0.189,0,-0.982) after normalizing to unit length.
			Vector3	sub = accNow - axis_acceleration_old;
			axis_acceleration_old = accNow;
		
			axis_ang_base += sub * axis_bias;
			axis_ang_base = Vector3.Lerp(axis_ang_base,new Vector3(0,0,-1f),axis_lerp);
			axis_ang_base.Normalize();
		
			AxisLight.transform.position = axis_ang_base;
		}
	}
	
	public bool ChangeScene(string sceneName, bool bForce=false) {

		// A pending switch blocks new requests unless forced; a forced call replaces the queued
		// target.
		if(!bForce && nextScene != null) {
			//	前回の切り替え処理中は何も出来ない
			return false;
		}
		
		//	メモリチェック
		if(sceneName == "MpStage") {
			// Only "MpStage" triggers the memory check during the next switch.
			bCheckMemory = true;
		}else {
			bCheckMemory = false;
		}

		nextScene = sceneName;
		// IDLE waits for this fade-out to finish before loading. Buttons stay locked until the new
		// scene is loaded.
		fadeAnim.SetBool("show",false);					// 画面を白くする
		ButtonObject.ButtonLockScene = true;		// さわれなくする
		FlickButtonObject.ButtonLockScene = true;
		return true;
	}

	//-------------------------------------------------------
	
	
	public void ZoomEvent() {
		zoom_rate_base = zoom_rate_event;
		zoom_anc       = zoom_anc_event;
		gameObject.GetComponent<Animator>().SetTrigger("start");
	}
	
	public void ZoomDirect(float px,float py,bool bEnable) {
		// When disabled, the previous rate and anchor are kept and only the animator's "direct"
		// flag is cleared.
		if(bEnable) {
			zoom_rate_base = zoom_rate_direct;
			zoom_anc       = new Vector3(px,py,0);
		}
		gameObject.GetComponent<Animator>().SetBool("direct",bEnable);
	}
	
	//--------------------
	//  フェード系
	public void FadeIn() {
		fadeAnim.SetBool("show",true);
	}

	public void FadeOut() {
		fadeAnim.SetBool("show",false);
	}

	public void SetSaveSceneName(string _sceneName) {
		saveScene = _sceneName;
	}

	public string GetSaveSceneName() {
		return saveScene;
	}

}
