/*
 * Builds a static tree of menu options and shows the visible children of the current node as list
 * buttons. Pressing an item runs its action, or pushes the current node on a stack, makes the
 * child current and asks Menu to show the MENU screen again; back pops the stack or returns to the
 * root sub menu. optionRoot, currentOption and stackOption are static, so position in the tree
 * outlives a single MenuMenuSelect instance, and Awake keeps it with InitOptions(false). On resume
 * the component also checks for a URL-scheme parameter and, if one is found, registers an account
 * link and reports the result in a popup. A static helper builds the eco mode popup, which toggles
 * the LOW_SPEC save flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuMenuSelect : MonoBehaviour {

	/// <summary>
	/// メニュー
	/// </summary>
	/// 
	public enum MENU_SEQ
	{
		/// <summary>
		/// Seq is an int compared with these values; NAME shares SELECT's value 0.
		/// </summary>
		WAITE = -1, // 待機中

		SELECT = 0,		// 選択中
		NAME = SELECT,	// 選択中で名前変更へ
		GALLERY,		// ギャラリーへ
		EVENT_GALLERY,	// イベントシーンへ
		ITEMUVIEW,		// アイテム一覧へ
		INVITECODEINPUT,// 招待コード入力へ
		CAMPAIGN,		// キャンペーン（シリアルコードへ）
		TITLE,			// タイトルへ
		OPTION,			// オプション
		ECO,			// エコモード
		INQUIRY,		// お問い合わせ
		DATATRANSFER,	// データ引継ぎ
		HELP,			// HELP
		CREDIT,			// クレジット
		TOS,			// 利用規約
		END,			// 終了への遷移
	};
	
	[SerializeField] private UITable table;
	
	 // 判定の許容範囲.
	private float grid_sx;
	private float grid_sy = 250f;
	
	private float grid_dy = -100.0f;

	/// <summary>
	/// 0 makes Update build the list; InitMenuSelect then increments it to 1, so the list is built
	/// once per instance.
	/// </summary>
	private int Seq;
	
	/// <summary>
	/// Item prefab loaded in Start, which Unity runs before the first Update that instantiates it.
	/// </summary>
	private GameObject itemRS;
	private GameObject eco_pop;

	private WebViewController webview;
	
	private List<string> menuList = new List<string>();
	
	static private Option optionRoot;
	/// <summary>
	/// Node of the menu tree: an item runs callback if set, otherwise opens list; canDisplay
	/// filters it each time a list is built, so config-based visibility is re-read then.
	/// </summary>
	class Option
	{
		public string title;
		public List<Option> list;
		public System.Action callback;
		public System.Func<bool> canDisplay = () => true;

		public Option(string _title, System.Action _callback = null, System.Func<bool> _canDisplay = null)
		{
			// Title is the text looked up in the "menu" message section with the given key.
			this.title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", _title);
			if (_callback != null)
			{
				this.callback = _callback;
			}
			if (_canDisplay != null)
			{
				this.canDisplay = _canDisplay;
			}
		}

		public Option(string _title, Constant.SUB_MENU _menu, System.Func<bool> _canDisplay = null)
		{
			this.title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", _title);
			// Wraps a sub menu id in an action that plays the OK sound and switches the sub menu.
			this.callback = () =>
			{
				ChangeMenu(_menu);
			};
			if (_canDisplay != null)
			{
				this.canDisplay = _canDisplay;
			}
		}

		public Option(string _title, List<Option> _list, System.Func<bool> _canDisplay = null)
		{
			this.title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", _title);
			if (_list != null)
			{
				this.list = _list;
			}
			if (_canDisplay != null)
			{
				this.canDisplay = _canDisplay;
			}
		}
	}
	static private void ChangeMenu(Constant.SUB_MENU _menu)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.MenuSubRoot.ChangeMenu((int)_menu, false, 20, null);
	}
	/// <summary>
	/// Shows the URL in an in-app webview popup; an empty or null URL does nothing, not even the
	/// sound.
	/// </summary>
	static private void OpenWebview(string _url)
	{
		if (string.IsNullOrEmpty(_url))	// 引数チェック
		{
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.MenuSubRoot.OpenPopup(Menu.POPUP_ID.WEBVIEW, _url, true);
	}
	/// <summary>
	/// Same empty check as OpenWebview, but the URL goes to the external browser.
	/// </summary>
	static private void OpenBrowser(string _url)
	{
		if (string.IsNullOrEmpty(_url))	// 引数チェック
		{
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		SYVERIOApplication.OpenURL(_url);
	}

	/// <summary>
	/// Builds the tree only on the first call; rootMenu true also resets navigation to the root and
	/// empties the back stack, while false keeps the current position.
	/// </summary>
	public static void InitOptions(bool rootMenu = true)
	{
		// ROOTの作成.
		if(optionRoot == null)
		{
			
			optionRoot = new Option(string.Empty, new List<Option>()
			{
				new Option( // infomation.
		                  "ms_title_recent_infomation"
		                 ,new List<Option>()
		            	  {
							new Option("ms_title_official_site",
								() =>
							{
								OpenBrowser(SCAPI_Config.Data.GAME_CONFIG.webview_url_official_site);
							}
							),
							new Option("ms_title_official_twitter",
								() =>
							{
								OpenBrowser(SCAPI_Config.Data.GAME_CONFIG.webview_url_official_twitter);
							}
							),
							new Option("ms_title_official_line",
								() =>
							{
								OpenBrowser(SCAPI_Config.Data.GAME_CONFIG.webview_url_official_line);
							}
							),
							new Option("ms_title_comunity_gallerex",
								() =>
							{
								OpenBrowser(SCAPI_Config.Data.GAME_CONFIG.webview_url_official_community_gallerex);
							}
							),
						}
						,IsNotExpo
					),
				new Option("ms_title_player_info", 
						   new List<Option>()
						   {
			                  new Option("ms_title_player_info",
			                        ()=>
			                    {
						   				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
										Menu.Instance.OpenPlayerInfoPopup();
						   			}
								),
				              new Option("ms_title_name", Constant.SUB_MENU.MENU_USERNAMECHANGE),
							  new Option("ms_title_itemview", Constant.SUB_MENU.MENU_ITEMSVIEW),
							  new Option("ms_title_login_bonus", Constant.SUB_MENU.MENU_LOGIN_BONUS)
						   }
				),
				// キャンペーン
				new Option("ms_title_campaige",
				           Constant.SUB_MENU.MENU_CAMPAIGN,
				           () => {
					           return 
						          IsNotExpo() && SCAPI_Config.Data.GAME_CONFIG.serial_code_flag == 1;	
					}
						  ),
				new Option("ms_title_how_to_play",
						   () => 
					{
			             OpenWebview(SCAPI_Config.Data.GAME_CONFIG.webview_url_help);
					}
				),
				new Option("ms_title_recommend_games",
						   () => 
					{
			             OpenBrowser(SCAPI_Config.Data.GAME_CONFIG.webview_url_recommended_games);
					}),
				new Option("ms_title_option",
						   Constant.SUB_MENU.MENU_OPTION),
				new Option("ms_title_gallery",
						   new List<Option>()
						   {
				              new Option("ms_title_gallery", Constant.SUB_MENU.MENU_GALLERY),
							  new Option("ms_title_event_gallery", Constant.SUB_MENU.MENU_EVENT_GALLERY),
							  new Option("ms_title_scenario_gallery", Constant.SUB_MENU.MENU_SCENARIO_GALLERY)
						   }),
						   new Option("ms_title_others",
						   new List<Option>()
						   {
							new Option("ms_title_credit",
								() => 
							 {
			                   OpenWebview(SCAPI_Config.Data.GAME_CONFIG.webview_url_license);
							 }),
							new Option("ms_title_tos",
								() => 
							 {
			                   OpenWebview(SCAPI_Config.Data.GAME_CONFIG.webview_url_rule);
							 }),
							new Option("ms_title_inquiry",
								() => 
							 {
			                   OpenWebview(SCAPI_Config.Data.GAME_CONFIG.webview_url_cs);
							 })
						   }),
					new Option("ms_title_data_transfer_issue",
	                           Constant.SUB_MENU.MENU_DATATRANSFER),
				new Option("ms_title_return_title", 
				           () => {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpTitle", false);
				}
			  ),
			});
			// On the first build the current node starts at the root even when rootMenu is false.
			currentOption = optionRoot;
		}

		if (rootMenu)
		{
			currentOption = optionRoot;
			stackOption.Clear();
		}
	}

	static private bool IsNotExpo()
	{
		// The information submenu and the campaign item are hidden when this is false.
		return SingletonMonoBehaviour<ServerClient>.Instance.ReleasedVersion;
	}

	/// <summary>
	/// Set by InitOptions; Awake calls it before anything reads this field.
	/// </summary>
	static Option currentOption = optionRoot;
	/// <summary>
	/// Ancestors of currentOption, popped by the back button.
	/// </summary>
	static Stack<Option> stackOption = new Stack<Option>();

// 実処理.
	
	void Awake()
	{
		InitOptions(false);
	}
	
	void Start()
	{
		itemRS = Resources.Load("menu/menu_option/menu_option_list") as GameObject;
		this.Seq = 0;
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(2, 30);
	}
	
	void Update()
	{
		switch(this.Seq){
		case (int)MENU_SEQ.SELECT:	InitMenuSelect(); break;
		}
	}
	//urlスキーマ
	private IEnumerator OnApplicationPause(bool isPaused)
	{
		// Account linking on resume is off when enableGallerexConnect is 0.
		if( SCAPI_Config.Data.GAME_CONFIG.enableGallerexConnect == 0){
			yield break;
		}

		// Only a resume is handled; a pause does nothing.
		if(isPaused == false)
		{
			// Resumeから1fだけ待つ（resume前に 検査するのを防ぐため）
			yield return null;
	 		string param = UrlSchemeManager.CheckGallerexConnectMappingParam();
			if(param != string.Empty)
			{
				// Started by name, so the string must match the coroutine method's name.
				StartCoroutine("gallerexConnectMapping", param);
			}
		}
		yield break;
	}

	// gallerex connect
	private IEnumerator gallerexConnectMapping(string gallerexConnectMappingParam)
	{
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_CONNECT_REGISTER,  gallerexConnectMappingParam);
		// Polls once per frame until the register request finishes.
		while(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			yield return null;
		}
		var popup = Menu.MenuSubRoot.OpenPopup(Menu.POPUP_ID.CONFIRM, null, false);
		if(popup == null)
		{
			yield break;
		}
		// RESULT 1 is success; any other value shows an error whose message is formatted with that
		// number.
		switch(SCAPI_GallerexConnectRegister.Data.RESULT)
		{
			case 1:
				popup.SetText(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_title_gallerex_connect_mapping"),
				            	SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_title_gallerex_connect_mapping_txt"));
				break;
			default:
				popup.SetText(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_error_title"),
				            	string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sc_error_s"),
				              			SCAPI_GallerexConnectRegister.Data.RESULT.ToString()));
				break;
		}
		popup.SetButtonCallback(0, Menu.MenuSubRoot.ClosePopup);
	}
	
	void callbackOption(int index, int param)
	{
		// param is the index into the filtered currentOptionList set in InitMenuSelect, not into
		// the full list.
		Option option = currentOptionList[param];
		if(option.callback != null)
		{
			// An action takes priority over a sublist; an option with neither does nothing.
			option.callback();
			return;
		}
		if(option.list != null)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			stackOption.Push(currentOption);
			currentOption = option;
			// Re-requests the MENU screen so it is rebuilt from the new currentOption.
			Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
			return;
		}
	}
	
	private List<Option> currentOptionList;
	void InitMenuSelect()
	{
		// タイトル表示.
		MenuUtil.Active(this.gameObject, "title/title_bg/logo_img", string.IsNullOrEmpty(currentOption.title));

		MenuUtil.Active(this.gameObject, "title/title_txt", !string.IsNullOrEmpty(currentOption.title));
		MenuUtil.LabelText(this.gameObject, "title/title_txt", currentOption.title, false);

		int index = 0;
		// リスト表示.
		currentOptionList = currentOption.list.Where(x => x.canDisplay()).ToList();

		foreach(var option in currentOptionList)
		{
			GameObject listObject = NGUITools.AddChild(table.gameObject, itemRS);
			MenuUtil.LabelText(listObject, "list_txt", option.title, false);
			
			ButtonObject btnObject = listObject.GetComponent<ButtonObject>();
			btnObject.callBack = callbackOption;
			btnObject.callBackParam = index;
			index += 1;

		}
		// Asks the NGUI table to lay out the newly added children.
		table.repositionNow = true;
		
		ButtonObject backObject = this.gameObject.transform.Find("btn_back").GetComponent<ButtonObject>();
		backObject.callBack = (i,p) =>
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			// Inside a submenu back goes up one level; at the root it leaves for the MENU_ROOT sub
			// menu.
			if (stackOption.Count > 0)
			{
				currentOption = stackOption.Pop();
				Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
			}
			else
			{
				Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_ROOT, true, 20, null);
			}
		};
		backObject.enableBack();
		
		// Input is unlocked only after the list and back button are ready.
		Menu.Instance.IsLock = false;
		this.Seq ++;

	}

	/// <summary>
	/// Open Eco mode Popup
	/// </summary>
	static private void OpenEcoPopup()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		// Adds the popup under Panel_Center_Center; "switch" is set true here and false again in
		// closeAction before the object is destroyed.
		GameObject eco_pop = MenuUtil.AddChild(GameObject.Find("Panel_Center_Center"), Resources.Load("menu/menu_common/ecomode_popup") as GameObject, false);
		MenuUtil.SetBool(eco_pop, null, "switch", true);

		if(eco_pop != null)
		{
			MenuUtil.LabelText(eco_pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_title"), false);
			MenuUtil.LabelText(eco_pop, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_txt")+"\n\n"+( SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC) ? SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_now_eco") : SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_now_normal")), false);

			MenuUtil.LabelText(eco_pop, "pos/btn_eco/eco_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_btn_eco"), false);
			MenuUtil.LabelText(eco_pop, "pos/btn_normal/normal_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_btn_normal"), false);

			// Exactly one on image per button pair is active, marking the current mode from
			// LOW_SPEC.
			if( SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC) )
			{
				MenuUtil.Active(eco_pop, "pos/btn_eco/img_on", true);
				MenuUtil.Active(eco_pop, "pos/btn_eco/img_off", false);
				MenuUtil.Active(eco_pop, "pos/btn_normal/img_on", false);
				MenuUtil.Active(eco_pop, "pos/btn_normal/img_off", true);
			}
			else
			{
				MenuUtil.Active(eco_pop, "pos/btn_eco/img_on", false);
				MenuUtil.Active(eco_pop, "pos/btn_eco/img_off", true);
				MenuUtil.Active(eco_pop, "pos/btn_normal/img_on", true);
				MenuUtil.Active(eco_pop, "pos/btn_normal/img_off", false);
			}

			System.Action closeAction = ()=>
			{
				MenuUtil.SetBool(eco_pop, null, "switch", false);
				MenuUtil.DestroyObject(eco_pop, 10);
			};

			ButtonObject closeBtn = eco_pop.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
			// Close button and back key close without changing the mode.
			closeBtn.callBack = (i,p) =>
			{//backkey処理対応
				closeAction();
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			};
			closeBtn.enableBack();
			
			closeBtn = eco_pop.transform.Find("pos/btn_normal").GetComponent<ButtonObject>();
			// Normal mode clears LOW_SPEC, eco mode sets it; both close the popup first.
			closeBtn.callBack = (i,p) =>
			{
				closeAction();
				SaveData.ClearFlag(SaveData.SYSTEM_FLAG.LOW_SPEC);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			};

			closeBtn = eco_pop.transform.Find("pos/btn_eco").GetComponent<ButtonObject>();
			closeBtn.callBack = (i,p) =>
			{
				closeAction();
				SaveData.SetFlag(SaveData.SYSTEM_FLAG.LOW_SPEC);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			};
		}
	}
}
