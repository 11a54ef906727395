/*
 * Runs the title screen as a state machine that `Update` advances once per frame by switching on
 * `seq`. `Awake` wires the start and support buttons and sizes the widgets, and `Start` queues the
 * first server requests. Button callbacks, most of them attached to popups cloned from the
 * serialized prefabs, move `seq` between the show, menu, download, resume and network-wait states.
 * `seq`, `seqNext` and `seqCount` make up a timed jump: `WAIT` counts `seqCount` frames and then
 * moves to `seqNext`. `SHOW` sets `bStartReady` once content can be used, and a start tap or the
 * info dialog's OK sets `bStart`. The two flags lead through a download or straight to `END`,
 * which saves data and chooses the next scene from the tutorial and login state.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Holds the title screen's state and its popup instances in fields. Callbacks run between frames
/// and mostly change `seq`, which `Update` then acts on in the next frame.
/// </summary>
public class Title : MonoBehaviour
{
	/// <summary>
	/// Each value is a case of `Update`'s switch. `IDLE`, `MENU`, `WAIT_GALLEREX_CONNECT_POPUP` and
	/// the `*_POPUP` values do nothing on their own and wait for a callback to move `seq` on.
	/// `WAIT` jumps to `seqNext` after `seqCount` frames.
	/// </summary>
	enum SEQ
	{
		IDLE = 0,
		START,
		SHOW,
		WAIT,
		DOWNLOAD,
		DOWNLOAD_END,
		DOWNLOAD_END_POPUP,
		DOWNLOADED_TO_START,
		QUIT_POPUP,
		EVENT_RESUME,
		EVENT_RESUME_POPUP,
		EVENT_RESUME_POPUP_END,
		RESUME,
		RESUME_POPUP,
		RESUME_POPUP_END,
		END,
		WAIT_NET,
		WAIT_GALLEREX_CONNECT_MAPPING,
		WAIT_GALLEREX_CONNECT_TRANSFER,
		WAIT_GALLEREX_CONNECT_POPUP,
		MENU,
		SELECT,
		SEND,
		ERROR,
	}

	/// <summary>
	/// These are the steps of `updateTips`: `IDLE` loads the next tip, `OPEN` waits 20 frames,
	/// `SHOW` holds the tip, and `CLOSE` waits 20 more frames before the next tip loads.
	/// </summary>
	enum TIPS
	{
		IDLE = 0,
		OPEN,
		SHOW,
		CLOSE,
	}

	/// <summary>
	/// The current title state. `Update` dispatches on it, and several callbacks do nothing unless
	/// it equals the state they expect.
	/// </summary>
	private SEQ seq;
	/// <summary>
	/// The state that `WAIT` jumps to. The connect-request popups also use it to return to the
	/// state that was active when the request was sent.
	/// </summary>
	private SEQ seqNext;
	/// <summary>
	/// Set to 0 for the gauge window (`download_root`) and to 1 for the tips screen
	/// (`download_tips_root`). The tips screen is chosen when the tutorial gacha is not done.
	/// </summary>
	private int download_type;
	/// <summary>
	/// Set by `SHOW` once the server is idle, local content is loaded and there is no resume data.
	/// Until then the start button's case 0 is ignored.
	/// </summary>
	private bool bStartReady;
	/// <summary>
	/// A start request made by the start button or the info popup's OK. `SHOW` consumes it only in
	/// a frame where the server is not busy; in any other frame it is cleared.
	/// </summary>
	private bool bStart = false;
	/// <summary>
	/// A frame countdown that only `WAIT` reads. For example, 10 means the jump to `seqNext`
	/// happens on the tenth `Update` after it is set.
	/// </summary>
	private int seqCount;
	/// <summary>
	/// The title menu popup, created once in `Start`. Other popups hide and show it through its
	/// "switch" bool.
	/// </summary>
	private GameObject titlePopup;
	/// <summary>
	/// Only ever read and cleared here. It must be null for the Escape key to open the quit prompt.
	/// </summary>
	private GameObject webView;
	private GameObject cachePopup;
	/// <summary>
	/// Holds the transfer-code input popup opened by menu case 1.
	/// </summary>
	private GameObject transferPopup;
	/// <summary>
	/// Holds the transfer-code issue popup opened by menu case 5. `showTransferCodePopup` places
	/// its result popup under this object.
	/// </summary>
	private GameObject transferIssuePopup;
	/// <summary>
	/// Holds the eco-mode popup opened by menu case 4. `ecoButtonCallback` destroys it and sets the
	/// field back to null.
	/// </summary>
	private GameObject safetyPopup;
	/// <summary>
	/// Shared by every error or notice popup that stores itself here. `errorButtonCallback` and
	/// `downloadReadyButtonCallback` close whichever popup it currently points to.
	/// </summary>
	private GameObject errorPopup;
	/// <summary>
	/// Holds the resume or event-resume prompt, or the version-mismatch notice that reuses
	/// `errorPopupRc`.
	/// </summary>
	private GameObject resumePopup;
	/// <summary>
	/// Counted in `updateTips` calls, which happen once per `DOWNLOAD` frame. A tip cannot be
	/// skipped by a tap until this many calls into `SHOW` have passed.
	/// </summary>
	private int tips_show_sec_min = 120;
	/// <summary>
	/// The number of `updateTips` calls a tip stays in `SHOW` before it closes by itself, unless a
	/// tap after the minimum closes it sooner.
	/// </summary>
	private int tips_show_sec_max = 600;

	// =================================================================================

	/// <summary>
	/// 後ろに戻ったか.
	/// </summary>
	private static bool backTitleFromeTransfer = false;

	/// <summary>復帰・引継ぎボタン.</summary>
	[SerializeField]
	private GameObject title_root;

	/// <summary>ダウンロード.</summary>
	[SerializeField]
	private GameObject download_root;
	/// <summary>ダウンロード情報.</summary>
	[SerializeField]
	private UILabel download_root_info;
	/// <summary>ダウンロード tips.</summary>
	[SerializeField]
	private GameObject download_tips_root;

	// =================================================================================

	/// <summary>タイトルPOPUP.</summary>
	[SerializeField]
	private GameObject titlePopupRc;
	/// <summary>TOSWebView 1BTN.</summary>
	[SerializeField]
	private GameObject webViewRc;
	/// <summary>キャッシュ削除 2BTN.</summary>
	[SerializeField]
	private GameObject cachePopupRc;
	/// <summary>引継ぎ 2BTN.</summary>
	[SerializeField]
	private GameObject transferPopupRc;
	/// <summary>引継ぎ 再発行.</summary>
	[SerializeField]
	private GameObject transferIssuePopupRc;
	/// <summary>エラー 1BTN.</summary>
	[SerializeField]
	private GameObject errorPopupRc;
	/// <summary>リジューム 2BTN.</summary>
	[SerializeField]
	private GameObject resumePopupRc;
	/// <summary>エコモード 3BTN.</summary>
	[SerializeField]
	private GameObject ecomodePopup;
	/// <summary>トラコードポップアップ取得.</summary>
	[SerializeField]
	private GameObject optionTransferPopup;

	/// <summary>
	/// A dialog opened before starting when files need downloading. Its OK sets `bStart` and its
	/// cancel only closes it.
	/// </summary>
	[SerializeField]
	private SYVERIO_Title.InfoRoot infoRoot = null;
	/// <summary>
	/// Filled from message data with the first-download or asset-bundle title before the info
	/// dialog is shown.
	/// </summary>
	[SerializeField]
	private UILabel infoTitle = null;
	[SerializeField]
	private UILabel infoMessage = null;

	/// <summary>
	/// Reused across popups. Menu case 1 points it at the transfer popup's ID field, and menu case
	/// 5 points it at the issue popup's input field.
	/// </summary>
	private InputObject	input_id;
	/// <summary>
	/// Set only by menu case 1. `transferButtonCallback` reads it as the password.
	/// </summary>
	private InputObject	input_pass;

	/// <summary>
	/// The current step of the download tips cycle. It starts at `IDLE`, which is its default
	/// value, so the first `updateTips` call loads a tip.
	/// </summary>
	private TIPS tips_seq;
	/// <summary>
	/// A frame countdown for the current `TIPS` step: 20 for `OPEN` and `CLOSE`, and
	/// `tips_show_sec_max` for `SHOW`.
	/// </summary>
	private int tips_count;
	/// <summary>
	/// The index passed to `GetTipsDownload`. It is incremented after each use, so every cycle asks
	/// for the next tip.
	/// </summary>
	private int tips_index;

	/// <summary>AssetFileManager.</summary>
	private AssetFileManager m_AssetFileManager;
	/// <summary>AssetFileManager.</summary>
	public AssetFileManager assetFileManager {
		// Fetches the singleton on first use and caches it in `m_AssetFileManager`. Later reads
		// skip the singleton lookup.
		get { return m_AssetFileManager ?? (m_AssetFileManager = SingletonMonoBehaviour<AssetFileManager>.Instance); }
	}

	/** タイトルメニューポップアップ制御クラス. */
	private MenuPopup menuPopup = null;

	/// <summary>
	/// Runs before `Start`. It sets the initial idle state, wires the title buttons and scales the
	/// backgrounds for 5:8 screens.
	/// </summary>
	void Awake ()
	{
		seq = SEQ.IDLE;

		// The start button passes param 0 and the support button passes param 1, which reaches the
		// `default` branch of `okButtonCallback`.
		ButtonObject btn = title_root.transform.Find ("btn_start").GetComponent<ButtonObject> ();
		btn.callBack = okButtonCallback;
		btn.callBackParam = 0;

		btn = title_root.transform.Find ("bg_img/btn_support").GetComponent<ButtonObject> ();
		btn.callBack = okButtonCallback;
		btn.callBackParam = 1;

		// Shows the bundle version under the title background.
		string version = ServerClient.BundleVersion;
		MenuUtil.LabelText(title_root, "bg_img/version", "Version " + version);
		// On 5:8 screens, the full-screen backgrounds are stretched to the root view size, and the
		// start button's background width is scaled by `fr` from 776.
		if (RootViewController.aspect5x8) {
			MenuUtil.WidgetSize (title_root, "bg_img", RootViewController.fw, RootViewController.fh);
			MenuUtil.WidgetSize (infoRoot.gameObject, "bg/bg_img", RootViewController.fw, RootViewController.fh);
			MenuUtil.WidgetSize (download_root, "bg/bg_img", RootViewController.fw, RootViewController.fh);
			MenuUtil.WidgetSize (title_root, "btn_start/btn_bg", (int)(776.0f * RootViewController.fr), 90);
		}

		// メニュー回転エフェクトチェック
		UITexture bgTex = title_root.transform.Find ("bg_img").GetComponent<UITexture>();
		// When the asset data holds a "menu_bg" prefab, the static background texture is hidden
		// and the prefab is loaded instead. Otherwise the texture stays visible.
		if (GameResourceManager.Instance.ExistsDataFile ("menu_bg")) {
			// アセットバンドルから取得.
			bgTex.enabled = false;
			// This runs after the load finishes, so the prefab appears under `title_root` later
			// than `Awake`.
			GameResourceManager.Instance.LoadPrefab ("menu_bg", () => {
				GameObject menuBg = GameResourceManager.Instance.Prefab ("menu_bg");
				GameObject obj = NGUITools.AddChild (title_root, menuBg);

				// Every particle system in the loaded background gets this shader before it is
				// shown.
				Shader shader = Shader.Find ("Unlit/Transparent Colored");
				foreach (var p in obj.GetComponentsInChildren<ParticleSystem>()) {
					p.SetShader (shader);
				}

				// The prefab's black layer, mat layer and every `UITexture`, inactive ones
				// included, are resized to the root view on 5:8 screens.
				if (RootViewController.aspect5x8) {
					MenuUtil.WidgetSize (obj, "Base/black", RootViewController.fw, RootViewController.fh);
					MenuUtil.WidgetSize (obj, "Base/mat", RootViewController.fw, RootViewController.fh);
					UITexture[] uiTextures = obj.GetComponentsInChildren<UITexture> (true);
					foreach (UITexture uiTex in uiTextures) {
						MenuUtil.WidgetSize (uiTex.gameObject, null, RootViewController.fw, RootViewController.fh);
					}
				}
			});
		} else {
			bgTex.enabled = true;
		}

		// Binds the info dialog's OK and cancel actions to `infoOkButtonCallback` and
		// `infoCancelButtonCallback`.
		infoRoot.Initialize (infoOkButtonCallback, infoCancelButtonCallback);
	}
	
	/// <summary>
	/// Resets the start flags and the event data, creates the menu popup helper and starts the
	/// server requests that `SHOW` later waits on.
	/// </summary>
	void Start ()
	{
		seq = SEQ.START;
		bStart = false;
		bStartReady = false;

		// エレメントウィンドウ初期化
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.InitValues();
        // イベントデータ.
        SingletonMonoBehaviour<EventManager>.Instance.eventData = null;

		// `Update` calls `menuPopup.Update` every frame once this is set, in any state.
		menuPopup = new MenuPopup ();

		// Created once per scene instance and kept. The menu and the other popups toggle it
		// through its "switch" bool.
		if (titlePopup == null) {
			titlePopup = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), titlePopupRc);
		}

		// On an app connect error no request is made. `SHOW` also waits while this flag is set, so
		// the title stops at the tap prompt stage.
		if(SingletonMonoBehaviour<ServerClient>.Instance.AppConnectError) {

		} else {

			SingletonMonoBehaviour<RootController>.Instance.StartServer ();

			// After a first connection, only the maintenance, version and config requests are
			// queued. Otherwise `StartSequence` runs, which is also the path taken after a
			// successful account transfer because it clears `FirstConnected`.
			if (SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected) {
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.MAINTENANCE );
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.VERSION_CHECK );
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.CONFIG );
			} else {
				SingletonMonoBehaviour<ServerClient>.Instance.StartSequence ();
			}

			// The static flag stays set across the scene reload done after a transfer. It makes
			// this load fetch the user profile, and `SHOW` clears it.
			if (backTitleFromeTransfer) {
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_PROFILE);
			}

			// Shows the connection indicator while the requests queued above run.
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow (true);
		}
	}

	/// <summary>
	/// On resume it returns nothing until config data exists, stops if the connect feature is off,
	/// then waits for `MENU` before it reads URL-scheme parameters.
	/// </summary>
	IEnumerator OnApplicationPause(bool isPaused)
	{
		if(isPaused == false) {
			yield return null;

			// Config is checked each frame because `enableGallerexConnect` lives in it.
			while(SCAPI_Config.Data == null) {
				yield return null;
			}

			if(SCAPI_Config.Data.GAME_CONFIG.enableGallerexConnect == 0) {
				yield break;
			}

			// A request is sent only from the title menu, so `seqNext` captures `MENU` and the
			// result popup returns there.
			while(seq != SEQ.MENU) {
				yield return null;
			}

			// An empty string means the URL scheme carried no mapping parameter, so nothing is
			// sent.
			string gallerexConnectMappingParam = UrlSchemeManager.CheckGallerexConnectMappingParam();
			if(gallerexConnectMappingParam != string.Empty) {
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_CONNECT_REGISTER, gallerexConnectMappingParam);
				// `Update` polls the request in `WAIT_GALLEREX_CONNECT_MAPPING` and restores
				// `seqNext` when the result popup is closed.
				seqNext = seq;
				seq = SEQ.WAIT_GALLEREX_CONNECT_MAPPING;
			}

			// This is checked independently of the mapping parameter. When it is present, it sends
			// the transfer request and switches to its own wait state.
			string gallerexConnectTransferParam = UrlSchemeManager.CheckGallerexConnectTransferParam();
			if(gallerexConnectTransferParam != string.Empty) {
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_CONNECT_TRANSFER, gallerexConnectTransferParam);
				seqNext = seq;
				seq = SEQ.WAIT_GALLEREX_CONNECT_TRANSFER;
			}
		}
	}

	//================================================================
	// ボタンイベント.
	//================================================================
	void okButtonCallback(int idx, int param) {
		// Param 0 comes from the start button. Any other value, which here is the support button's
		// 1, opens the title menu while the screen is in `SHOW`.
		switch (param) {
		default:
			// Outside `SHOW` the support button does nothing. Opening the menu moves to `MENU`,
			// which `selectButtonCallback` requires.
			if (seq == SEQ.SHOW) {
				MenuUtil.SetBool (titlePopup, null, "switch", true);
				seq = SEQ.MENU;

				// The grid is repositioned at the end so that hidden buttons leave no gaps.
				UIGrid grid = titlePopup.transform.Find ("pos/Table").GetComponent<UIGrid> ();

				// The close button passes 0 and `btn_01` to `btn_07` pass 1 to 7. These values are
				// the cases of `selectButtonCallback`.
				ButtonObject btn = titlePopup.transform.Find ("pos/btn_close").GetComponent<ButtonObject> ();
				btn.callBack = selectButtonCallback;
				btn.callBackParam = 0;
				btn.enableBack ();

				btn = titlePopup.transform.Find ("pos/Table/btn_01").GetComponent<ButtonObject> ();
				btn.callBack = selectButtonCallback;
				btn.callBackParam = 1;

				btn = titlePopup.transform.Find ("pos/Table/btn_02").GetComponent<ButtonObject> ();
				btn.callBack = selectButtonCallback;
				btn.callBackParam = 2;

				btn = titlePopup.transform.Find ("pos/Table/btn_03").GetComponent<ButtonObject> ();
				btn.callBack = selectButtonCallback;
				btn.callBackParam = 3;

				btn = titlePopup.transform.Find ("pos/Table/btn_04").GetComponent<ButtonObject> ();
				btn.callBack = selectButtonCallback;
				btn.callBackParam = 4;

				btn = titlePopup.transform.Find ("pos/Table/btn_05").GetComponent<ButtonObject> ();
				btn.callBack = selectButtonCallback;
				btn.callBackParam = 5;

				btn = titlePopup.transform.Find ("pos/Table/btn_06").GetComponent<ButtonObject> ();
				btn.callBack = selectButtonCallback;
				btn.callBackParam = 6;

				btn = titlePopup.transform.Find ("pos/Table/btn_07").GetComponent<ButtonObject> ();
				btn.callBack = selectButtonCallback;
				btn.callBackParam = 7;

				// リリースでない場合はアカウント紐付けを表示しない
				if(!SingletonMonoBehaviour<ServerClient>.Instance.ReleasedVersion || SCAPI_Config.Data.GAME_CONFIG.enableGallerexConnect == 0) {
					// `btn` still refers to `btn_07` here. That button is hidden when the app is
					// not a released version or the connect feature is off.
					btn.gameObject.SetActive(false);
				} else {
					// The link buttons open the URLs this request brings.
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_CONNECT_URL);
				}

				// チュートリアルガチャしていない場合は引き継ぎ申請を表示しない
				if(!SaveData.Data.bTutorialGacha) {
					// Hides `btn_05`, the transfer-code issue entry, until the tutorial gacha is
					// done.
					btn = titlePopup.transform.Find ("pos/Table/btn_05").GetComponent<ButtonObject> ();
					btn.gameObject.SetActive(false);
				}

				// 紐付けボタンを表示しない
				btn = titlePopup.transform.Find ("pos/Table/btn_06").GetComponent<ButtonObject> ();
				// `btn_06`, the mapping URL entry, is hidden in every case, so
				// `selectButtonCallback` case 6 cannot be reached from this menu.
				btn.gameObject.SetActive(false);

				// Must follow the `SetActive` calls so the grid lays out only the buttons still
				// active.
				grid.Reposition ();
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			}
			break;
		// The start tap is ignored until `SHOW` has set `bStartReady`.
		case 0:
			if (bStartReady) {
				// Starting is allowed when no terms name is configured or the named terms were
				// accepted before. Otherwise the terms webview opens instead.
				if (string.IsNullOrEmpty (SCAPI_Config.Data.GAME_CONFIG.tos_name) || SaveData.IsActivateTOS (SCAPI_Config.Data.GAME_CONFIG.tos_name)) {
					
					//ダウンロードチェック
					bool bDown = assetFileManager.CheckDownloadFile ();
					
					// A pending download after the tutorial gacha shows the info dialog first.
					// This happens when the first download or the Unity 5 asset bundle download is
					// not complete. Its OK sets `bStart` through `infoOkButtonCallback`.
					if (bDown && SaveData.Data.bTutorialGacha && !SaveData.Data.isFirstDownloadComplete) {
						infoRoot.Open ();
						infoTitle.text = SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_info_title");
						infoMessage.text = SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_info_message");
					} else if(bDown && SaveData.Data.bTutorialGacha && !SaveData.Data.isUnity5AssetBundleDownloadComplete) {
						infoRoot.Open();
						infoTitle.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_info_unity5_title");
						infoMessage.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_info_unity5_message");
					}else{
						bStart = true;
					}
				} else {
					// The terms page URL is the base URL followed by the terms name.
					string url = SCAPI_Config.Data.GAME_CONFIG.tos_base_url + SCAPI_Config.Data.GAME_CONFIG.tos_name;
					menuPopup.CreatePopup (GameObject.Find ("Panel_Center_Center"), 16, false, url);
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();

					// The two-button webview is found next to the popup object. Its button 0
					// records acceptance and closes it, and button 1 only closes it. Either way
					// the player taps start again.
					PopupParts po = menuPopup.Object.transform.Find ("../webview_2btn(Clone)").GetComponent<PopupParts> ();
					po.SetButtonCallback (0, delegate {
						SaveData.ActivationTOS (SCAPI_Config.Data.GAME_CONFIG.tos_name);
						menuPopup.ClosePopup ();
					});
					po.SetButtonCallback (1, delegate {
						menuPopup.ClosePopup ();
					});
				}
			}
			break;
		}
	}

	void webCloseButtonCallback(int idx, int param) {
		if (webView != null) {
			MenuUtil.SetBool (webView, null, "switch", false);
			MenuUtil.DestroyObject (webView, 10);
			webView = null;
			MenuUtil.SetBool (titlePopup, null, "switch", true);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
	}

	/// <summary>
	/// Param 0 cancels. Param 1 deletes the asset and web file data, refreshes the patch file list,
	/// reloads sound only if asset bundles are still ready, and restarts BGM 0. Both return to the
	/// title menu.
	/// </summary>
	void cacheButtonCallback(int idx, int param) {
		// A null popup means the event was already handled, so repeated taps do nothing.
		if (cachePopup != null) {
			MenuUtil.SetBool (cachePopup, null, "switch", false);
			MenuUtil.DestroyObject (cachePopup, 10);
			cachePopup = null;
			switch (param) {
			case 0:
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
				break;
			case 1:
				// The sound manager is reset before the data is deleted. Sound is reloaded after
				// `UpdatePatchFiles` only when `AssetBundleReady` still reports true.
				SingletonMonoBehaviour<SoundManager>.Instance.Reset ();
				assetFileManager.DeleteData ();
				SingletonMonoBehaviour<WebFileManager>.Instance.DeleteData ();
				SCAPI_Config.UpdatePatchFiles();
				if (assetFileManager.AssetBundleReady) {
					SingletonMonoBehaviour<SoundManager>.Instance.Load ();
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM (0);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
				break;
			}

			MenuUtil.SetBool (titlePopup, null, "switch", true);
		}
	}

	/// <summary>
	/// Param 0 closes the transfer popup and shows the title menu again. Param 1 sends the code and
	/// password and waits for the result in `WAIT_NET`.
	/// </summary>
	void transferButtonCallback(int idx, int param) {
		if (transferPopup != null) {
			switch (param) {
			case 0:
				MenuUtil.SetBool (transferPopup, null, "switch", false);
				MenuUtil.DestroyObject (transferPopup, 10);
				MenuUtil.SetBool (titlePopup, null, "switch", true);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
				break;
			case 1:
				ServerClient ss = SingletonMonoBehaviour<ServerClient>.Instance;
				// If the input is empty after `RequestString`, the literal "error" is sent in its
				// place, so the transfer request is always made with non-empty values.
				if (string.IsNullOrEmpty (ServerClient.RequestString (input_id.InputString))) {
					input_id.InputString = "error";
				}
				if (string.IsNullOrEmpty (ServerClient.RequestString (input_pass.InputString))) {
					input_pass.InputString = "error";
				}
				// `RequestString` is applied again when the values are stored, so the fields hold
				// the same processed text that was checked above.
				ss.TRANSFER_CODE = ServerClient.RequestString (input_id.InputString);
				ss.TRANSFER_PASSWORD = ServerClient.RequestString (input_pass.InputString);
				SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.USER_TRANSFER);
				// `Update`'s `WAIT_NET` case polls until the server is idle, then reads
				// `SCAPI_Transfer.Data.RESULT` to reload the title or show an error.
				seq = SEQ.WAIT_NET;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
				break;
			}
		}
	}

	/// <summary>
	/// The popup is removed and the title menu restored before the choice is applied. Param 1
	/// clears the `LOW_SPEC` flag and param 2 sets it; any other value only plays the cancel sound.
	/// </summary>
	void ecoButtonCallback(int idx, int param) {
		if (safetyPopup != null) {
			MenuUtil.SetBool (safetyPopup, null, "switch", false);
			MenuUtil.DestroyObject (safetyPopup, 10);
			safetyPopup = null;
			MenuUtil.SetBool (titlePopup, null, "switch", true);
			switch (param) {
			case 0:
			default:
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
				break;
			case 1:
				SaveData.ClearFlag (SaveData.SYSTEM_FLAG.LOW_SPEC);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
				break;
			case 2:
				SaveData.SetFlag (SaveData.SYSTEM_FLAG.LOW_SPEC);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
				break;
			}
		}
	}

	/// <summary>
	/// Button presses on the title menu count only in `MENU` while the popup exists. Every case
	/// except 0, 6 and 7 hides the title menu behind a child popup.
	/// </summary>
	void selectButtonCallback(int idx, int param) {
		if (seq != SEQ.MENU) {
			return;
		}
		if (titlePopup == null) {
			return;
		}
		switch (param) {
		// Closing returns to `SHOW`, where the support button can open the menu again.
		case 0:
			// 閉じる.
			MenuUtil.SetBool (titlePopup, null, "switch", false);
			seq = SEQ.SHOW;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
			break;
		// Both inputs are limited to 10 characters on the ASCII-capable keyboard, and
		// `transferButtonCallback` later reads them.
		case 1:
			//引き継ぎポップアップ開く.
			transferPopup = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), transferPopupRc);
			if (transferPopup != null) {
				MenuUtil.SetBool (transferPopup, null, "switch", true);
				ButtonObject btn = transferPopup.transform.Find ("pos/btn_no").GetComponent<ButtonObject> ();
				btn.callBack = transferButtonCallback;
				btn.callBackParam = 0;
				btn.enableBack ();
				btn = transferPopup.transform.Find ("pos/btn_yes").GetComponent<ButtonObject> ();
				btn.callBack = transferButtonCallback;
				btn.callBackParam = 1;
				Transform trans = transferPopup.transform.Find ("pos/id_input/input_txt");
				input_id = trans.GetComponent<InputObject> ();
				input_id.MaxText = 10;
				input_id.keyboardType = TouchScreenKeyboardType.ASCIICapable;
				trans = transferPopup.transform.Find ("pos/pass_input/input_txt");
				input_pass = trans.GetComponent<InputObject> ();
				input_pass.MaxText = 10;
				input_pass.keyboardType = TouchScreenKeyboardType.ASCIICapable;
			}
			MenuUtil.SetBool (titlePopup, null, "switch", false);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			break;
		// The cache popup is moved to the prefab's layer before it is shown. Its no and yes
		// buttons pass 0 and 1 to `cacheButtonCallback`.
		case 2:
			//ダウンロードキャッシュはっひょー.
			cachePopup = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), cachePopupRc);
			if (cachePopup != null) {
				MenuUtil.SetLayer(cachePopup, cachePopupRc.layer);
				MenuUtil.SetBool (cachePopup, null, "switch", true);
				ButtonObject btn = cachePopup.transform.Find ("pos/btn_no").GetComponent<ButtonObject> ();
				btn.callBack = cacheButtonCallback;
				btn.callBackParam = 0;
				btn.enableBack ();
				btn = cachePopup.transform.Find ("pos/btn_yes").GetComponent<ButtonObject> ();
				btn.callBack = cacheButtonCallback;
				btn.callBackParam = 1;
			}
			MenuUtil.SetBool (titlePopup, null, "switch", false);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			break;
		// The support webview opens only from the detail-set request's `OnSuccess`, which uses
		// popup type 15 with the support URL from config. Its close button only closes that popup.
		case 3:
			//サポートTOPページへ.
		     SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.CS_DETAIL_SET );
             SCAPI_Base api = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.CS_DETAIL_SET];
             api.OnSuccess = () =>
             {
				menuPopup.CreatePopup (GameObject.Find ("Panel_Center_Center"), 15, false, SCAPI_Config.Data.GAME_CONFIG.webview_url_cs);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();

				GameObject obj = menuPopup.Object.transform.Find ("../webview(Clone)").gameObject;
				ButtonObject btn = obj.transform.Find ("pos/btn_close").GetComponent<ButtonObject> ();
				if (btn != null) {
					btn.callBack = (_, __) => {
						menuPopup.ClosePopup ();
					};
					btn.enableBack ();
				}
             };
			break;
		// The message text ends with the current mode. The on and off images on both buttons
		// reflect the `LOW_SPEC` flag. Close, normal and eco pass 0, 1 and 2.
		case 4:
			//エコモード.
			safetyPopup = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), ecomodePopup);
			if (safetyPopup != null) {
				MenuUtil.SetBool (safetyPopup, null, "switch", true);
				MenuUtil.LabelText (safetyPopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "eco_title"));
				MenuUtil.LabelText (safetyPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "eco_txt")
					+ "\n\n" + (SaveData.TestFlag (SaveData.SYSTEM_FLAG.LOW_SPEC) ? SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "eco_now_eco") : SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "eco_now_normal")));
				MenuUtil.LabelText (safetyPopup, "pos/btn_eco/eco_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "eco_btn_eco"));
				MenuUtil.LabelText (safetyPopup, "pos/btn_normal/normal_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "eco_btn_normal"));
				if (SaveData.TestFlag (SaveData.SYSTEM_FLAG.LOW_SPEC)) {
					MenuUtil.Active (safetyPopup, "pos/btn_eco/img_on", true);
					MenuUtil.Active (safetyPopup, "pos/btn_eco/img_off", false);
					MenuUtil.Active (safetyPopup, "pos/btn_normal/img_on", false);
					MenuUtil.Active (safetyPopup, "pos/btn_normal/img_off", true);
				} else {
					MenuUtil.Active (safetyPopup, "pos/btn_eco/img_on", false);
					MenuUtil.Active (safetyPopup, "pos/btn_eco/img_off", true);
					MenuUtil.Active (safetyPopup, "pos/btn_normal/img_on", true);
					MenuUtil.Active (safetyPopup, "pos/btn_normal/img_off", false);
				}
				ButtonObject btn = safetyPopup.transform.Find ("pos/btn_close").GetComponent<ButtonObject> ();
				btn.callBack = ecoButtonCallback;
				btn.callBackParam = 0;
				btn.enableBack ();
				btn = safetyPopup.transform.Find ("pos/btn_normal").GetComponent<ButtonObject> ();
				btn.callBack = ecoButtonCallback;
				btn.callBackParam = 1;
				btn = safetyPopup.transform.Find ("pos/btn_eco").GetComponent<ButtonObject> ();
				btn.callBack = ecoButtonCallback;
				btn.callBackParam = 2;
			}
			MenuUtil.SetBool (titlePopup, null, "switch", false);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			break;
		// `input_id` and `input` point to the same `InputObject`, which is cleared before it is
		// shown. Its text becomes the new transfer password.
		case 5:
				//////引き継ぎ申請.
				transferIssuePopup = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), transferIssuePopupRc);
				if (transferIssuePopup != null) {
					MenuUtil.SetBool (transferIssuePopup, null, "switch", true);
					Transform trans = transferIssuePopup.transform.Find ("pos_/group/id_input/input_txt");
					input_id = trans.GetComponent<InputObject> ();
					input_id.MaxText = 10;
					input_id.keyboardType = TouchScreenKeyboardType.ASCIICapable;
					InputObject input = trans.GetComponent<InputObject> ();
					input.MaxText = 10;
					input.keyboardType = TouchScreenKeyboardType.ASCIICapable;
					input.InputString = string.Empty;
					UILabel text = trans.GetComponent<UILabel> ();
					if (text != null) {
						text.text = input.InputString;
					}
					ButtonObject btn = transferIssuePopup.transform.Find ("pos_/group/btn_no").GetComponent<ButtonObject> ();
					// Cancel destroys the issue popup and shows the title menu again.
					btn.callBack = (_, __) => {
						MenuUtil.SetBool (transferIssuePopup, null, "switch", false);
						MenuUtil.DestroyObject (transferIssuePopup, 10);
						MenuUtil.SetBool (titlePopup, null, "switch", true);
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
					};
					btn = transferIssuePopup.transform.Find ("pos_/group/btn_yes").GetComponent<ButtonObject> ();
					// Empty input shows error code 0. Otherwise the password is stored on the
					// server client and sent, and the result arrives through the API's callbacks.
					btn.callBack = (_, __) => {
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
						if (string.IsNullOrEmpty (input.InputString)) {
							ShowErrorPopup (0);
							return;
						}
						SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_PASSWORD = input.InputString;
						SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.USER_TRANSFER_PASSWORD);
						SCAPI_Base api = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.USER_TRANSFER_PASSWORD];
						// Success moves to `SHOW`, hides the issue popup and opens the code
						// display as its child. Failure shows the result code from
						// `SCAPI_TransferCode`.
						api.OnSuccess = () => {
							seq = SEQ.SHOW;
							MenuUtil.SetBool (transferIssuePopup, null, "switch", false);
							showTransferCodePopup (transferIssuePopup);
						};
						api.OnError = () => {
							ShowErrorPopup (SCAPI_TransferCode.Data.RESULT);
						};
					};
				}
				MenuUtil.SetBool (titlePopup, null, "switch", false);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
		    break;
		// Opens the mapping URL from the connect URL data requested when the menu was opened.
		case 6:
			//アカウントの紐付け.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			Application.OpenURL (SCAPI_GallerexConnectUrl.Data.DATA.mappingURL);
			break;
		// Opens the transfer URL from the connect URL data. The button is visible only when that
		// data was requested.
		case 7:
			//引き継ぎ.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			Application.OpenURL (SCAPI_GallerexConnectUrl.Data.DATA.transferURL);
			break;
		}
	}

	/// <summary>
	/// Sets the start request that was held back by the info dialog. `SHOW` then starts the
	/// download.
	/// </summary>
	private void infoOkButtonCallback() {
		infoRoot.Close ();
		bStart = true;
	}

	/// <summary>
	/// Leaves `bStart` false, so the player stays on the title and can tap start again.
	/// </summary>
	private void infoCancelButtonCallback() {
		infoRoot.Close ();
	}

	/// <summary>
	/// Shows the issued code, the password just sent and the formatted expiry time in a popup under
	/// `parent`. Its OK hides the issue popup and the title menu and destroys the issue popup,
	/// which takes this child popup with it.
	/// </summary>
	private void showTransferCodePopup(GameObject parent) {
		GameObject obj = NGUITools.AddChild (parent, optionTransferPopup);
		MenuUtil.SetLayer(obj, optionTransferPopup.layer);
		MenuUtil.SetBool (obj, null, "switch", true);
		ButtonObject btn = obj.transform.Find ("pos/btn_yes").GetComponent<ButtonObject> ();
		if (btn != null) {
			btn.callBack = (_, __) => {
				MenuUtil.SetBool (transferIssuePopup, null, "switch", false);
				MenuUtil.DestroyObject (transferIssuePopup, 10);
				MenuUtil.SetBool (titlePopup, null, "switch", false);
				MenuUtil.SetBool (obj, null, "switch", false);
			};
		}
		MenuUtil.LabelText (obj, "pos/code/input_txt", SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_CODE);
		MenuUtil.LabelText (obj, "pos/password/input_txt", SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_PASSWORD);
		MenuUtil.LabelText (obj, "pos/validity/input_txt", SingletonMonoBehaviour<ServerClient>.Instance.GetTimeString (SCAPI_TransferCode.Data.TRANSFER_EXPIRE));
		MenuUtil.SetBool (obj, null, "switch", true);
	}

	/// <summary>
	/// Builds an error popup for a transfer-issue result and sets `seq` to `SHOW`. Its OK returns
	/// `seq` to `MENU`.
	/// </summary>
	private void ShowErrorPopup(int errorCode) {
		errorPopup = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), errorPopupRc);
		MenuUtil.SetLayer(errorPopup, errorPopupRc.layer);
		MenuUtil.SetBool (errorPopup, null, "switch", true);
		ButtonObject btn = errorPopup.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
		if (btn != null) {
			btn.callBack = (_, __) => {
				MenuUtil.SetBool (errorPopup, null, "switch", false);
				MenuUtil.DestroyObject (errorPopup, 10);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
				seq = SEQ.MENU;
			};
		}

		MessageData msg = SingletonMonoBehaviour<MessageData>.Instance;
		switch (errorCode) {

		// Code 0 is used locally for an empty password entry.
		case 0:
			MenuUtil.LabelText (errorPopup, "pos/title_txt", msg.Get ("menu", "dt_error"));
			MenuUtil.LabelText (errorPopup, "pos/txt", msg.Get ("menu", "dt_error_code"));
			break;

		// -9001,-9999,-9002　は再入力を促す
		case -9002:
		case -9001:
		case -9999:
		case -9112:
			MenuUtil.LabelText (errorPopup, "pos/title_txt", msg.Get ("menu", "dt_error"));
			MenuUtil.LabelText (errorPopup, "pos/txt", msg.Get ("menu", "dt_error_code_illegal"));
			break;

		// -1312　は無効なデータ
		case -1312:
			MenuUtil.LabelText (errorPopup, "pos/title_txt", msg.Get ("menu", "dt_error"));
			MenuUtil.LabelText (errorPopup, "pos/txt", msg.Get ("menu", "dt_error_code_term"));
			break;

		// ネット
		default:
			MenuUtil.LabelText (errorPopup, "pos/title_txt", msg.Get ("menu", "dt_error"));
			MenuUtil.LabelText (errorPopup, "pos/txt", msg.Get ("menu", "dt_error_net"));
			break;
		}
		seq = SEQ.SHOW;
		MenuUtil.SetBool (errorPopup, null, "switch", true);
	}
	
	void callbackInput(string str, int param) {
		MenuUtil.Active (gameObject, "pos/btn_ok", true);
	}

	/// <summary>
	/// This is the OK action of the transfer-failure popup from `WAIT_NET`, which sets `MENU`. It
	/// does nothing in any other state or when no error popup is stored.
	/// </summary>
	void errorButtonCallback(int idx, int param) {
		if (seq != SEQ.MENU) {
			return;
		}
		if (errorPopup == null) {
			return;
		}
		MenuUtil.SetBool (errorPopup, null, "switch", false);
		MenuUtil.DestroyObject (errorPopup, 10);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
	}

	/// <summary>
	/// The OK of the download-finished notice shown in `DOWNLOAD_END`. After 10 frames it moves to
	/// `DOWNLOADED_TO_START`, which loads data and ends.
	/// </summary>
	void downloadReadyButtonCallback(int idx, int param) {
		// 不正なコールバック
		if (seq != SEQ.DOWNLOAD_END_POPUP) {
			return;
		}
		if (errorPopup == null) {
			return;
		}
		MenuUtil.SetBool (errorPopup, null, "switch", false);
		MenuUtil.DestroyObject (errorPopup, 10);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
		seqCount = 10;
		seq = SEQ.WAIT;
		seqNext = SEQ.DOWNLOADED_TO_START;
	}

	/// <summary>
	/// Param 1 resumes the saved event, opening it with "dive_special" when its name contains "sp"
	/// and "dive" otherwise, then waits for the network in `EVENT_RESUME_POPUP_END`. Any other
	/// param, including the version-mismatch OK, clears the play data and the resume event and
	/// returns to `SHOW`.
	/// </summary>
	void eventResumeButtonCallback(int idx, int param) {
		// 不正なコールバック
		if (seq != SEQ.EVENT_RESUME_POPUP) {
			return;
		}
		MenuUtil.SetBool (resumePopup, null, "switch", false);
		MenuUtil.DestroyObject (resumePopup, 10);
		switch (param) {
		case 1:
			// はい.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			if(assetFileManager.UseAssetBundle) {
				SingletonMonoBehaviour<ServerClient>.Instance.UserSequence ();
			}
			if (SaveData.Data.resumeEvent.Contains ("sp")) {
				SingletonMonoBehaviour<EventManager>.Instance.Start (SaveData.Data.resumeEvent, "dive_special", true);
			} else {
				SingletonMonoBehaviour<EventManager>.Instance.Start (SaveData.Data.resumeEvent, "dive", true);
			}
			seqCount = 10;
			seq = SEQ.WAIT;
			seqNext = SEQ.EVENT_RESUME_POPUP_END;
			break;
		default:
			// いいえ.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
			SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData ();
			SaveData.Data.resumeEvent = string.Empty;
			seqCount = 10;
			seq = SEQ.WAIT;
			seqNext = SEQ.SHOW;
			break;
		}
	}

	/// <summary>
	/// Param 1 goes to `RESUME_POPUP_END` to reopen the stage. Any other param, including the
	/// version-mismatch OK, sends the pullout request first and clears the play data in its
	/// callback.
	/// </summary>
	void resumeButtonCallback(int idx, int param) {
		// 不正なコールバック
		if (seq != SEQ.RESUME_POPUP) {
			return;
		}
		MenuUtil.SetBool (resumePopup, null, "switch", false);
		MenuUtil.DestroyObject (resumePopup, 10);
		switch (param) {
		case 1:
			// はい.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			if(assetFileManager.UseAssetBundle) {
				SingletonMonoBehaviour<ServerClient>.Instance.UserSequence ();
			}
			seqCount = 10;
			seq = SEQ.WAIT;
			seqNext = SEQ.RESUME_POPUP_END;
			break;
		default:
			// いいえ.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
            // `seq` stays `RESUME_POPUP` until the pullout finishes. The popup is already
            // destroyed, so it gets no more input during that time.
            RequestPulloutAPI(() => {
                SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData (true);
                seqCount = 10;
                seq = SEQ.WAIT;
                seqNext = SEQ.SHOW;
            });
			break;
		}
	}

    /// <summary>
    /// When `Resume` restores play data, it picks the pullout request for the resumed stage type,
    /// builds the aggregate data, and calls `callback` from the request's `OnSuccess`. If there is
    /// nothing to restore, it calls `callback` at once. The local `seq` is a request kind and is
    /// separate from the title state field.
    /// </summary>
    void RequestPulloutAPI(System.Action callback)
    {
        bool res = SingletonMonoBehaviour<GameSystem>.Instance.playData.Resume ();
        if (res) {
            ServerClient.SEQ seq = ServerClient.SEQ.GAME_PULLOUT;
            long playLogID;
            switch ((StageType)SingletonMonoBehaviour<GameSystem>.Instance.playData.RESUME_INFO.SpecialStageType) {
            case StageType.Week:
                SCAPI_GamePullout.MakeAggregateData (SingletonMonoBehaviour<GameSystem>.Instance.playData.RESUME_INFO.puzzleAggregationData);
                seq = ServerClient.SEQ.GAME_PULLOUT_WEEK;
                playLogID = SCAPI_GameStart.Data.PLAY_LOG_ID;
                break;
            case StageType.Term:
                SCAPI_GamePullout.MakeAggregateData (SingletonMonoBehaviour<GameSystem>.Instance.playData.RESUME_INFO.puzzleAggregationData);
                seq = ServerClient.SEQ.GAME_PULLOUT_TERM;
                playLogID = SCAPI_GameStart.Data.PLAY_LOG_ID;
                break;
            // Only ranking stages take the play log ID from the ranking start data. Every other
            // stage type uses `SCAPI_GameStart`.
            case StageType.Ranking:
                SCAPI_GamePullout.MakeAggregateData (SingletonMonoBehaviour<GameSystem>.Instance.playData.RESUME_INFO.puzzleAggregationData);
                seq = ServerClient.SEQ.GAME_PULLOUT_RANKING;
                playLogID = SCAPI_GameStartRanking.Data.PLAY_LOG_ID;
                break;
            case StageType.Substory:
                SCAPI_GamePullout.MakeAggregateData (SingletonMonoBehaviour<GameSystem>.Instance.playData.RESUME_INFO.puzzleAggregationData);
                seq = ServerClient.SEQ.GAME_PULLOUT_SUBSTORY;
                playLogID = SCAPI_GameStart.Data.PLAY_LOG_ID;
                break;
            default:
                SCAPI_GamePullout.MakeAggregateData (SingletonMonoBehaviour<GameSystem>.Instance.playData.RESUME_INFO.puzzleAggregationData);
                seq = ServerClient.SEQ.GAME_PULLOUT;
                playLogID = SCAPI_GameStart.Data.PLAY_LOG_ID;
                break;
            }
            // The handler is set before `Request` is called, so the completion cannot be missed.
            SingletonMonoBehaviour<ServerClient>.Instance.APIs [seq].OnSuccess = () => {
                callback.Call();
            };
            SingletonMonoBehaviour<ServerClient>.Instance.Request (seq, playLogID);
        } else {
            callback.Call();
        }
    }

	/// <summary>
	/// Runs once per `DOWNLOAD` frame for download type 1 and steps the tip display through the
	/// `TIPS` cycle.
	/// </summary>
	private void updateTips() {
		switch (tips_seq) {
		case TIPS.IDLE:
			string tipsTitle = null;
			string tipsTxt = null;
			string tipsImg = null;
			// `tips_index` is incremented after the call, so the next cycle asks for the following
			// tip.
			SingletonMonoBehaviour<MenuSystem>.Instance.tips.GetTipsDownload (ref tipsTitle, ref tipsTxt, ref tipsImg, tips_index++);

			MenuUtil.LabelText (download_tips_root, "tips/tips_labels/tips_title", tipsTitle);

			download_tips_root.transform.Find("tips/tips_labels/tips_txt").GetComponent<TypewriterEffectEx>().Reset(tipsTxt);

			MenuUtil.Texture (download_tips_root, "image/hint_img", "hint/" + tipsImg);

			// The image layer opens only when the tip has an image name. The text layer opens
			// every time.
			if (tipsImg != null) {
				MenuUtil.SetBool (download_tips_root, null, "img_switch", true);
			}
			MenuUtil.SetBool (download_tips_root, null, "txt_switch", true);

			tips_count = 20;
			tips_seq = TIPS.OPEN;
			break;
		case TIPS.OPEN:
			// The count is decremented before the test, so a count of 20 gives 20 calls in `OPEN`.
			if ((tips_count -= 1) <= 0) {
				tips_seq = TIPS.SHOW;
				tips_count = tips_show_sec_max;
			}
			break;
		case TIPS.SHOW:
			// タイマー減少
			tips_count -= 1;
			// 時間切れ or 指定時間経過後からタップされたらTips表示を切り替える.
			if (tips_count <= 0 || (tips_count <= tips_show_sec_max - tips_show_sec_min && Input.GetMouseButtonDown (0))) {
				tips_seq = TIPS.CLOSE;
				MenuUtil.SetBool (download_tips_root, null, "img_switch", false);
				MenuUtil.SetBool (download_tips_root, null, "txt_switch", false);
				tips_count = 20;
			}
			break;
		// After 20 more calls the cycle returns to `IDLE`, which loads the next tip.
		case TIPS.CLOSE:
			if ((tips_count -= 1) <= 0) {
				tips_seq = TIPS.IDLE;
			}
			break;
		}
	}

	// 更新.
	void Update ()
	{
		// Each case handles one state per frame. `menuPopup.Update` runs after the switch whatever
		// the state is.
		switch (seq) {
		// Result 1 clears `FirstConnected` and the first-download flag, sets the static transfer
		// flag and reloads the title scene. Any other result shows an error popup and returns to
		// `MENU`.
		case SEQ.WAIT_NET:
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) {
				int result = SCAPI_Transfer.Data.RESULT;

				if (result == 1) {
					seq = SEQ.SHOW;
					SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = false;
					backTitleFromeTransfer = true;
					SaveData.Data.isFirstDownloadComplete = false;
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpTitle", false);
				} else {
					errorPopup = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), errorPopupRc);
					MenuUtil.SetLayer(errorPopup, errorPopupRc.layer);
					MenuUtil.SetBool (errorPopup, null, "switch", true);
					MenuUtil.LabelText (errorPopup, "pos/btn_ok/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_ok_btn"));

					MenuUtil.LabelText (errorPopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_error_title"));
					// -1301, -9002 and any unlisted code share the wrong-password text. -1304,
					// -1305 and -1312 have their own messages.
					switch (SCAPI_Transfer.Data.RESULT) {
					case -1301:
					case -9002:
					default:
						// パスワード違うよ.
						MenuUtil.LabelText (errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_error_txt_1301"));
						break;
					case -1304:
						// 期限切れだよ.
						MenuUtil.LabelText (errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_error_txt_1304"));
						break;
					case -1305:
						// 認識出来んよ.
						MenuUtil.LabelText (errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_error_txt_1305"));
						break;
					case -1312:
						// 紐付ける他のアカウント情報がありません.
						MenuUtil.LabelText (errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "dt_error_code_term"));
						break;
					}
					ButtonObject btn = errorPopup.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
					btn.callBack = errorButtonCallback;
					btn.callBackParam = 0;
					btn.enableBack ();
					MenuUtil.SetBool (errorPopup, null, "switch", true);
					// `errorButtonCallback` acts only in `MENU`, so this must be set for the
					// popup's OK to close it.
					seq = SEQ.MENU;
				}
			}
			break;
		// Shows the mapping result once the server is idle: the success text for result 1, or the
		// formatted error with the code. Closing it restores `seqNext`.
		case SEQ.WAIT_GALLEREX_CONNECT_MAPPING:
			// 通信待ち.
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) {
				GameObject popup = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), errorPopupRc);
				MenuUtil.SetLayer (popup, errorPopupRc.layer);
				MenuUtil.SetBool (popup, null, "switch", true);

				switch(SCAPI_GallerexConnectRegister.Data.RESULT) {
				case(1):
					MenuUtil.LabelText (popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "ms_title_gallerex_connect_mapping"));
					MenuUtil.LabelText (popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "ms_title_gallerex_connect_mapping_txt"));
					break;

				default:
					MenuUtil.LabelText (popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_error_title"));
					MenuUtil.LabelText (popup, "pos/txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "sc_error_s"), SCAPI_GallerexConnectRegister.Data.RESULT.ToString()));
					break;
				}

				ButtonObject btn = popup.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
				if (btn != null) {
					btn.callBack = (_, __) => {
						MenuUtil.SetBool (popup, null, "switch", false);
						MenuUtil.DestroyObject (popup, 10);
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
						seq = seqNext;
					};
				}

				// エラーは送信した場所からリトライ.
				seq = SEQ.WAIT_GALLEREX_CONNECT_POPUP;
				MenuUtil.SetBool (popup, null, "switch", true);
			}
		break;
		// Success resets the same flags as `WAIT_NET` and reloads the title. Failure shows the
		// code in a popup that restores `seqNext` when closed.
		case SEQ.WAIT_GALLEREX_CONNECT_TRANSFER:
			// 通信待ち.
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) {
				int result = SCAPI_GallerexConnectTransfer.Data.RESULT;
				if (result == 1) {
					seq = SEQ.SHOW;
					SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = false;
					backTitleFromeTransfer = true;
					SaveData.Data.isFirstDownloadComplete = false;
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpTitle", false);
				} else {
					GameObject popup = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), errorPopupRc);
					MenuUtil.SetLayer(popup, errorPopupRc.layer);
					MenuUtil.SetBool (popup, null, "switch", true);

					MenuUtil.LabelText (popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_error_title"));
					MenuUtil.LabelText (popup, "pos/txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "sc_error_s"), SCAPI_GallerexConnectTransfer.Data.RESULT.ToString()));

					ButtonObject btn = popup.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
					if (btn != null) {
						btn.callBack = (_, __) => {
							MenuUtil.SetBool (popup, null, "switch", false);
							MenuUtil.DestroyObject (popup, 10);
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
							seq = seqNext;
						};
					}

					// エラーは送信した場所からリトライ.
					seq = SEQ.WAIT_GALLEREX_CONNECT_POPUP;
					MenuUtil.SetBool (popup, null, "switch", true);
				}
			}
		break;
		case SEQ.WAIT_GALLEREX_CONNECT_POPUP:
			break;
		case SEQ.MENU:
			break;
		// The count is decremented before the test, so `seqCount` 60 jumps on the 60th frame and
		// 10 on the 10th.
		case SEQ.WAIT:
			if ((seqCount -= 1) <= 0) {
				seq = seqNext;
			}
			break;
		case SEQ.IDLE:
			break;
		// Shows the title, loads sound when asset bundles are ready and starts BGM 0, then waits
		// 60 frames before `SHOW`.
		case SEQ.START:
			seq = SEQ.WAIT;
			seqNext = SEQ.SHOW;
			seqCount = 60;
			MenuUtil.SetBool (title_root, null, "switch", true);
			if (assetFileManager.AssetBundleReady) {
				SingletonMonoBehaviour<SoundManager>.Instance.Load ();
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM (0);
			break;
		// Before `bStartReady` it prepares content and checks for resume data. After that it waits
		// for `bStart` to begin a download or end, and otherwise watches the Escape key.
		case SEQ.SHOW:
			// コンテンツ受信
			if (!bStartReady) {
				// Waits while UI requests are busy. It never continues while `AppConnectError` is
				// set.
				if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusyUI() && !SingletonMonoBehaviour<ServerClient>.Instance.AppConnectError ) {
					// ローカルキャッシュからロード
					if (!assetFileManager.NeedDownloadFile ()) {
						if (assetFileManager.UseAssetBundle) {
							SingletonMonoBehaviour<RootController>.Instance.Load (false);
						}
						SingletonMonoBehaviour<SoundManager>.Instance.Load ();
					}

					// The patch list is refreshed only on the load that follows an account
					// transfer. The static flag is then cleared so later title loads skip this.
					if (backTitleFromeTransfer) {
						SCAPI_Config.UpdatePatchFiles();
					}
					backTitleFromeTransfer = false;
					// A returning player's battle that no quest map selected (a ranking or special
					// stage, resumed or started) belongs to the map's first: its end reads 0 as the
					// tutorial's.
					if (SaveData.Data.bFirstTutorialEnd && SaveData.SelectStageNo == 0) {
						SaveData.SelectStageNo = SaveData.SelectStageId = 1;
					}
					// Resume data takes priority over the tap prompt. If files still need
					// downloading, data and sound are loaded here anyway so the resume can run.
					if (SingletonMonoBehaviour<GameSystem>.Instance.playData.IsExistData (true)) {
						seq = SEQ.RESUME;
						if (assetFileManager.NeedDownloadFile ()) {
							if (assetFileManager.UseAssetBundle) {
								SingletonMonoBehaviour<RootController>.Instance.Load (false);
							}
							SingletonMonoBehaviour<SoundManager>.Instance.Load ();
						}
					} else {
						// Shows the tap prompt and enables start handling in `okButtonCallback`.
						MenuUtil.SetBool (title_root, null, "tap_switch", true);
						bStartReady = true;
					}
				}
			} else {
				// The start request is consumed only in a frame where the server is idle.
				if (bStart && !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) {

					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("sys_start");

					MenuUtil.SetBool (title_root, null, "switch", false);

					MenuUtil.SetBool (title_root, null, "tap_switch", false);

                    // Sleep stays off from here until `END` restores the system setting.
                    Screen.sleepTimeout = SleepTimeout.NeverSleep;

					// DLのキュー状態に入ったらダウンロードの状況を表示.
					if (assetFileManager.DownloadFile ()) {

						// Before the tutorial gacha the tips screen is used. After it, the gauge
						// window is used, and its text is replaced when the first download is not
						// complete.
						if (!SaveData.Data.bTutorialGacha) {
							download_type = 1;
						} else {
							download_type = 0;
							if (!SaveData.Data.isFirstDownloadComplete) {
								//ダウンロードが完了していなかったら進行度から完了を予測する仕組みに移行するので文言を書き換えておく
								download_root_info.text = "通信状況により、\n数分かかる場合がございます。\n通信環境の良い場所でお試し下さい。";
							}
						}
						switch (download_type) {
						case 0:
							MenuUtil.SetBool (download_root, null, "switch", true);
							break;
						default:
							MenuUtil.SetBool (download_tips_root, null, "switch", true);
							break;
						}
						// `DownloadFile` returned true, so progress is tracked in `DOWNLOAD`.
						seq = SEQ.DOWNLOAD;
					} else {
						// With nothing queued, a first pass after the tutorial gacha marks the
						// first download complete and goes through `DOWNLOADED_TO_START`. Every
						// other case goes straight to `END`.
						if(assetFileManager.UseAssetBundle) {
							SingletonMonoBehaviour<ServerClient>.Instance.UserSequence ();
						}
						if (SaveData.Data.bTutorialGacha && !SaveData.Data.isFirstDownloadComplete) {
							// チュートリアルガチャ後であり、初回ダウンロードを通っていなかったらここで完了とする.
							SaveData.Data.isFirstDownloadComplete = true;
							seq = SEQ.DOWNLOADED_TO_START;
						} else {
							// 終了処理.
							seq = SEQ.END;
						}
					}
				} else {
					// Clearing the flag means a start request made while the server is busy is
					// dropped, and the player must tap again.
					bStart = false;
					// バックキーで終了確認.
					if ( webView == null && SingletonMonoBehaviour<EventManager>.Instance != null && !SingletonMonoBehaviour<EventManager>.Instance.IsActive() && SingletonMonoBehaviour<ServerClient>.Instance != null && !SingletonMonoBehaviour<ServerClient>.Instance.IsPopupShow() && Input.GetKeyDown (KeyCode.Escape) ) {
						SingletonMonoBehaviour<MenuSystem>.Instance.CreateQuitPopup();
						seq = SEQ.QUIT_POPUP;
					}
				}
			}
			break;
		// Stays here while the quit confirmation reports it is still open, then returns to `SHOW`.
		case SEQ.QUIT_POPUP:
			if (SingletonMonoBehaviour<MenuSystem>.Instance != null) {
				if (!SingletonMonoBehaviour<MenuSystem>.Instance.UpdateConfirmQuit ()) {
					seq = SEQ.SHOW;
				}
			}
			break;
		// The bar value is the completed files plus the current file's fraction, divided by the
		// total and capped at 1. For example, 2 of 4 files done with the current one at 0.5 gives
		// 0.25 × 2 + 0.25 × 0.5 = 0.625, shown as "62.5%".
		case SEQ.DOWNLOAD:
			if (assetFileManager.IsLoading ()) {
				// ダウンロード中
				float progress = assetFileManager.Progress ();
				float base_value = 1.0f / assetFileManager.DownloadNum;
				float value = Mathf.Min (base_value * assetFileManager.DownloadedNum + base_value * progress, 1.0f);
				float view = value * 100.0f;
				switch (download_type) {
				case 0:
					MenuUtil.Gauge (download_root, "window/gauge/gauge", value);
					MenuUtil.LabelText (download_root, "window/gauge/download_value", view.ToString ("F1") + "%");
					break;
				default:
					MenuUtil.Gauge (download_tips_root, "download_bar/gauge/gauge", value);
					MenuUtil.LabelText (download_tips_root, "download_bar/gauge/download_value", view.ToString ("F1") + "%");
					updateTips ();
					break;
				}
			} else {
				// ダウンロード終了
				switch (download_type) {
				case 0:
					MenuUtil.SetBool (download_root, null, "switch", false);
					break;
				default:
					MenuUtil.SetBool (download_tips_root, null, "switch", false);
					break;
				}
				MenuUtil.SetBool (title_root, null, "switch", true);
				seqCount = 10;
				seq = SEQ.WAIT;
				seqNext = (download_type == 1 ? SEQ.DOWNLOAD_END : SEQ.DOWNLOADED_TO_START);
				// ここできた時点でダウンロードを終了していると判断.
				if (download_type == 0) {
					SaveData.Data.isFirstDownloadComplete = true;
					SaveData.Data.isUnity5AssetBundleDownloadComplete = true;
				}
			}
			break;
		// Builds the download-finished notice once and moves to `DOWNLOAD_END_POPUP`. There it
		// waits for `downloadReadyButtonCallback`.
		case SEQ.DOWNLOAD_END:
			errorPopup = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), errorPopupRc);
			MenuUtil.SetLayer(errorPopup, errorPopupRc.layer);
			MenuUtil.SetBool (errorPopup, null, "switch", true);
			MenuUtil.LabelText (errorPopup, "pos/btn_ok/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_ok_btn"));
			MenuUtil.LabelText (errorPopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_download_ready_title"));
			MenuUtil.LabelText (errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_download_ready_text"));
			ButtonObject readyBtn = errorPopup.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
			readyBtn.callBack = downloadReadyButtonCallback;
			readyBtn.callBackParam = 0;
			readyBtn.enableBack ();
			MenuUtil.SetBool (errorPopup, null, "switch", true);
			seq = SEQ.DOWNLOAD_END_POPUP;
			break;
		case SEQ.DOWNLOAD_END_POPUP:
			// OK待ち.
			break;
		// After a download, root data is loaded with `true` and the user sequence starts when
		// asset bundles are used. Sound always loads before `END`.
		case SEQ.DOWNLOADED_TO_START:
			if (assetFileManager.UseAssetBundle) {
				SingletonMonoBehaviour<RootController>.Instance.Load (true);
				SingletonMonoBehaviour<ServerClient>.Instance.UserSequence ();
			}
			SingletonMonoBehaviour<SoundManager>.Instance.Load ();
			seq = SEQ.END;
			break;
		// A matching app version asks whether to resume the event. A different version shows a
		// notice whose OK passes 0 and discards the event resume.
		case SEQ.EVENT_RESUME:
			// 現在のバージョンがリジューム情報のバージョンと一致していたらリジューム確認.
			if( SingletonMonoBehaviour<GameSystem>.Instance.playData.RESUME_INFO.appVersion == ServerClient.AppVersion )
			
				{
				resumePopup = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), resumePopupRc);
				if (resumePopup != null) {
					MenuUtil.SetBool (resumePopup, null, "switch", true);
					MenuUtil.LabelText (resumePopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_event_resume_title"));
					MenuUtil.LabelText (resumePopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_event_resume_text"));
					ButtonObject btn = resumePopup.transform.Find ("pos/btn_no").GetComponent<ButtonObject> ();
					btn.callBack = eventResumeButtonCallback;
					btn.callBackParam = 0;
					btn.enableBack ();
					btn = resumePopup.transform.Find ("pos/btn_yes").GetComponent<ButtonObject> ();
					btn.callBack = eventResumeButtonCallback;
					btn.callBackParam = 1;
					// The state changes only after the popup is created. If `AddChild` returns
					// null, the same attempt runs again next frame.
					seq = SEQ.EVENT_RESUME_POPUP;
				}
				}
			else
				{
					resumePopup = NGUITools.AddChild( GameObject.Find ("Panel_Center_Center"), errorPopupRc );

					if( resumePopup != null ) 
					{
						MenuUtil.SetBool( resumePopup, null, "switch", true );
						MenuUtil.LabelText( resumePopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_resume_different_version_title") );
						MenuUtil.LabelText( resumePopup, "pos/txt",       SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_resume_different_version_text") );
						ButtonObject btn = resumePopup.transform.Find( "pos/btn_ok" ).GetComponent< ButtonObject >();
						{
							btn.callBack      = eventResumeButtonCallback;
							btn.callBackParam = 0;
							btn.enableBack();
						}
							seq = SEQ.EVENT_RESUME_POPUP;
					}
				}
			break;
		case SEQ.EVENT_RESUME_POPUP:
			// はい、いいえ待ち.
			break;
		// Once the requests made by the resume choice are done, it marks the connection as made,
		// queues the background and stage data requests, and opens the event scene with menu
		// screen 41.
		case SEQ.EVENT_RESUME_POPUP_END:

			// 通信中.
			if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {

				SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = true;
				SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
				SingletonMonoBehaviour<ServerClient>.Instance.RequestStageDataForResume();

				// イベントシーンへ.
				SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 41;
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpEvent", false);
				seq = SEQ.IDLE;
			}
			break;
		// A stored resume event goes to `EVENT_RESUME` on this frame. The version check then runs
		// there on the next frame.
		case SEQ.RESUME:
			// イベントで即遷移用
			if(!string.IsNullOrEmpty(SaveData.Data.resumeEvent)) {
				seq = SEQ.EVENT_RESUME;
				break;
			}

			// 現在のバージョンがリジューム情報のバージョンと一致していたらリジューム確認.
			if( SingletonMonoBehaviour<GameSystem>.Instance.playData.RESUME_INFO.appVersion == ServerClient.AppVersion )
			
				{
				resumePopup = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), resumePopupRc);
				if (resumePopup != null) {
					MenuUtil.SetBool (resumePopup, null, "switch", true);
					MenuUtil.SetBool (resumePopup, null, "switch", true);
					MenuUtil.LabelText (resumePopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_resume_title"));
					MenuUtil.LabelText (resumePopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_resume_text"));
					ButtonObject btn = resumePopup.transform.Find ("pos/btn_no").GetComponent<ButtonObject> ();
					btn.callBack = resumeButtonCallback;
					btn.callBackParam = 0;
					btn.enableBack ();
					btn = resumePopup.transform.Find ("pos/btn_yes").GetComponent<ButtonObject> ();
					btn.callBack = resumeButtonCallback;
					btn.callBackParam = 1;
					seq = SEQ.RESUME_POPUP;
				}
				}
			else
				{
				resumePopup = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), errorPopupRc);
				if (resumePopup != null) {
					MenuUtil.SetBool (resumePopup, null, "switch", true);
					MenuUtil.LabelText (resumePopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_resume_different_version_title"));
					MenuUtil.LabelText (resumePopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_resume_different_version_text"));
					ButtonObject btn = resumePopup.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
					btn.callBack = resumeButtonCallback;
					btn.callBackParam = 0;
					btn.enableBack ();
					seq = SEQ.RESUME_POPUP;
				}
				}
			break;
		case SEQ.RESUME_POPUP:
			// はい、いいえ待ち.
			break;
		// Once the network is idle, it queues the background and stage data requests and opens the
		// stage scene.
		case SEQ.RESUME_POPUP_END:

			// 通信中.
			if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {

				SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = true;
				SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
				SingletonMonoBehaviour<ServerClient>.Instance.RequestStageDataForResume();

				// ステージシーンへ.
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpStage", false);
				seq = SEQ.IDLE;
			}
			break;
		// Waits for the network, then restores sleep and applies URL-scheme codes. It saves the
		// data and a backup, then picks the next scene from the tutorial and gacha flags.
		case SEQ.END:
			if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
				/// 通信中.
			} else {
				// 通信フラグを立てた.
				SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = true;

				// 電池食い防止の為、スリープ設定を戻す.
		        Screen.sleepTimeout = SleepTimeout.SystemSetting;

	            // URLスキームのクエリにシリアルコードが指定されていたら、紐付け処理を行う.
	            UrlSchemeManager.CheckSerialCode();
	            // URLスキームのクエリに招待コードが指定されていたら、紐付け処理を行う.
				if(string.IsNullOrEmpty(SaveData.Data.invitedInfo.InviteCode))
	            {
					// An invite code or token that is already stored is kept. A value from the
					// URL-scheme query only fills an empty one.
					SaveData.Data.invitedInfo.InviteCode = UrlSchemeManager.GetStringWithClear("UrlSchemeQuery_InviteCode");
				}
	            // URLスキームのクエリに招待時のアクセストークンが指定されていたら、紐付け処理を行う.
				if(string.IsNullOrEmpty(SaveData.Data.invitedInfo.AccessToken))
	            {
					SaveData.Data.invitedInfo.AccessToken = UrlSchemeManager.GetStringWithClear("UrlSchemeQuery_AccessToken");
				}

				// セーブはここが一番速いか？.
				SaveData.Save();
				// バックアップをここで取る.
				SaveData.SaveBackupFile();
				// 不要なバックアップファイルを削除する.
				SaveData.RemoveDisuseBackupFile();

				// チュートリアル
				if(SaveData.Data.bFirstTutorialEnd == false) {
					// ウェーブ1、ステージ1-1
					SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.TutorialStage;
					// The tutorial branch sets the tutorial stage, clears the cooperator list and
					// loads the "op" event before it opens the event scene.
					SaveData.Data.cooperatorList.Clear();

				    // オープニング用イベント読み込み
				    SingletonMonoBehaviour<EventManager>.Instance.Request( "op", 1, 0 );

					SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();

					// イベントシーンへ.
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpEvent", false);
				} else if (SaveData.Data.bTutorialEnd == true) {
					// Tutorial done but gacha not done: the "op_gacha" event is requested and the
					// event scene opens.
					if (SaveData.Data.bTutorialGacha == false) {
						// ここに来る時は招待経由の時であり通常ありえないのでこのまま進める.
						SingletonMonoBehaviour<EventManager>.Instance.Request ("op_gacha", 1, 0);
							
						// オープニング用イベント読み込み.
						SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi ();
						// イベントシーンへ.
						SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpEvent", false);
					}else{
                        // A successful login response routes to the login scene, with the title
                        // saved as the return scene, in any of these cases: the consecutive or
                        // total count differs from the saved counts, or there is at least one
                        // ranking stage entry. Otherwise it goes to the menu with screen 41.
                        int new_consec_login_count = 0;
                        int new_total_login_count = 0;
                        bool request_login_api = false;
                        if (SCAPI_Login.Data != null && SCAPI_Login.Data.RESULT == 1) {
                            request_login_api = true;
                            new_consec_login_count = SCAPI_Login.Data.LOGIN_COUNT.cons;
                            new_total_login_count = SCAPI_Login.Data.LOGIN_COUNT.accu;
                        }
                        if (request_login_api && new_consec_login_count != SaveData.Data.LoginBonusCount) {
                            SingletonMonoBehaviour<RootViewController>.Instance.SetSaveSceneName ("MpTitle");
                            SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpLogin", false);
                        }
                        else if (request_login_api && new_total_login_count != SaveData.Data.LoginBonusTotalCount) {
                            SingletonMonoBehaviour<RootViewController>.Instance.SetSaveSceneName ("MpTitle");
                            SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpLogin", false);
                        }
                        else if(request_login_api && SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count > 0){
                            SingletonMonoBehaviour<RootViewController>.Instance.SetSaveSceneName ("MpTitle");
                            SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpLogin", false);
                        }
                        // 演出呼ぶかどうかの判定はログインのアクセスからの経過時間をみている。GameStart呼んだ後にここで演出呼ぶと重たい。　
                        else if (HomeOpening.CheckElapsedTimeSinceRequested()) {
                            // When the elapsed-time check passes and the home opening is
                            // displayed, no scene change happens here. Otherwise the menu opens
                            // with screen 41.
                            bool isDisplayedHomeOpening = HomeOpening.CheckNShowHomeOpening ();
                            if (!isDisplayedHomeOpening) {
                                SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpMenu", false);
                                SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 41;
                            }
                        }
                        else{
                            SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpMenu", false);
                            SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 41;
                        }
                        // 予約解除はメンテナンスにかかった時以外の最後の通信後にまとめてやる.
						SingletonMonoBehaviour<EventManager>.Instance.RequestReject ();
                    }
				} else {
					// チュートリアル途中.
					SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
					// Partway through the tutorial, the menu opens with screen 0 after the
					// background requests.
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpMenu", false);
					SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 0;
				}
				// The background download starts unless both the tutorial and the tutorial gacha
				// are done.
				if (!SaveData.Data.bTutorialEnd || !SaveData.Data.bTutorialGacha) {
					assetFileManager.BackGroundDownloadFile ();
				}
				// `IDLE` leaves `Update` doing nothing more than `menuPopup.Update` while the
				// scene change proceeds.
				seq = SEQ.IDLE;
			}
			break;
		}

		// `menuPopup` is null until `Start` creates it, so this guard covers the frames before
		// that.
		if (menuPopup != null) {
			menuPopup.Update();
		}
	}
}
