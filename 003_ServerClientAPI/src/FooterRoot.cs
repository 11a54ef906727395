/*
 * Drives the bottom tab bar: partsList holds one part per tab for badges, labels and exclamation
 * marks, and an Animator highlights the active tab. Awake swaps in loaded icons, Start and Update
 * refresh badges from summary, mission and save data, and the shop label follows
 * SCAPI_CurrencyHistoryCheck.onChangeSale while the object is enabled. Taps go through the
 * OnClickTab handlers into SelectTab, which checks tutorial, lock and sub-menu state before asking
 * Menu or MenuSubRoot to change screen. m_RootTabID changes only in ActiveMenuTabButton, and
 * onFooterChanged fires whenever either path receives a tab different from it.
 */
using UnityEngine;
using System.Collections.Generic;
using Gallerex.Sdk.Util;
using Gallerex.GALLANO;

/// <summary>
/// footer
/// </summary>
public class FooterRoot : MonoBehaviour
{
	/// <summary>
	/// タブタイプ
	/// </summary>
	public enum TAB_ID
	{
		/// <summary>
		/// Values start at 0 and serve as partsList indices, as the EventManager.Touch argument and
		/// as the animator's tab_switch value, so partsList must follow this order; TAB_MAX is the
		/// count of tabs, not a tab.
		/// </summary>
		TAB_HOME = 0,
		TAB_QUEST,
		TAB_DIVER,
		TAB_GACHA,
		TAB_FRIEND,
		TAB_SHOP,
		TAB_MENU,

		TAB_MAX,
	};

	private bool isSale;
	private MenuSubRoot m_MenuSubRoot;

	//
	// property
	//

	/// <summary>
	/// 現在のタブID
	/// </summary>
	public TAB_ID m_RootTabID;
	/// <summary>
	/// 入力ロック設定
	/// </summary>
	[HideInInspector]
	public bool IsLock;

	//
	// serialize field
	// 

	[SerializeField]
	private Animator anim;

	/// <summary>
	/// Tabs listed here get their icon replaced in Awake, and only when the named data file exists;
	/// TAB_MENU has no entry and keeps its default image.
	/// </summary>
	private Dictionary<TAB_ID, string> tabImageAssetBundleName = new Dictionary<TAB_ID, string>()
	{
		{ TAB_ID.TAB_HOME,  "footer_home" },
		{ TAB_ID.TAB_QUEST, "footer_map" },
		{ TAB_ID.TAB_DIVER, "footer_party" },
		{ TAB_ID.TAB_GACHA, "footer_gacha" },
		{ TAB_ID.TAB_FRIEND,"footer_friend" },
		{ TAB_ID.TAB_SHOP,  "footer_shop" },
	};

	/// <summary>
	/// タブアイコンイメージ
	/// </summary>
	[Tooltip("enum TAB_ID順に登録すること")]
	[SerializeField]
	private FooterParts[] partsList = new FooterParts[(int)TAB_ID.TAB_MAX];
	/// <summary>
	/// フッター切り替え通知イベント
	/// </summary>
	public FooterChangeEvent onFooterChanged = new FooterChangeEvent();

	/// <summary>
	/// When false, Update stops refreshing the home exclamation mark, which then keeps its last
	/// state.
	/// </summary>
	public bool enableFooterBadgeUpdate = true;

	//
	//	unity override methods
	//

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// An object named menu_sub_root must exist when Awake runs, otherwise GetComponent is
		// called on null; SelectTab depends on this reference.
		m_MenuSubRoot = GameObject.Find("menu_sub_root").GetComponent<MenuSubRoot>();

		foreach (var a in tabImageAssetBundleName)
		{
			// Declared inside the loop body so each load callback captures its own tab and file
			// name; the icon changes only once loading completes.
			string fileName = a.Value;
			TAB_ID tabId = a.Key;
			if (UnitySingleton<GameResourceManager>.Instance.ExistsDataFile(fileName))
			{
				UnitySingleton<GameResourceManager>.Instance.LoadTexture(fileName, () =>
				{
					partsList[(int)tabId].OverrideImage(UnitySingleton<GameResourceManager>.Instance.Texture(fileName));
				});
			}
		}
	}

	/// <summary>
	/// 初回のタイミング
	/// </summary>
	void Start()
	{
		// 更新はゲーム起動周期で行われてるので、回数は考えない
		SetBadgeValue(TAB_ID.TAB_FRIEND, SCAPI_SummaryInfomation.Data.FRIEND_REQUEST_COUNT);
		// A flag of 1 shows a plain SALE label at once; OnChangeSale overwrites it whenever the
		// sale check reports.
		if (SCAPI_SummaryInfomation.Data.EXCHANGE_POINT_SALE_FLAG == 1)
		{
			SetAnimLabelString(TAB_ID.TAB_SHOP, "SALE");
		}
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		if (enableFooterBadgeUpdate)
		{
			var presentCount = (SCAPI_SummaryInfomation.Data != null) ? SCAPI_SummaryInfomation.Data.PRESENT_BOX_COUNT.total : 0;
			var isShowBadgeNormal = SCAPI_MissionList_Normal.IsShowBadge();
			var isShowBadgeTerm = SCAPI_MissionList_Term.IsShowBadge();
			bool isShowBadge = isShowBadgeNormal || isShowBadgeTerm;
			// With no summary data the server count is taken as 0. Example: 3 presents saved
			// locally against a server total of 5 differ, so the mark shows even without a mission
			// badge.
			ActiveExclamation(TAB_ID.TAB_HOME, SaveData.Data.PresentListCount != presentCount || isShowBadge);
		}
	}

	void OnEnable()
	{
		// Subscribing before the check lets a result raised during CheckAvailableSaleProduct reach
		// OnChangeSale; OnDisable removes the handler again.
		SCAPI_CurrencyHistoryCheck.onChangeSale += OnChangeSale;
		SCAPI_CurrencyHistoryCheck.CheckAvailableSaleProduct(true);
	}
	void OnDisable()
	{
		SCAPI_CurrencyHistoryCheck.onChangeSale -= OnChangeSale;
	}
	/// <summary>
	/// A null product clears the shop label. For an AVAILABLE_SALES group the label shows the
	/// largest nonzero unit left: 2 days 5 hours gives the days text with 2, 3 hours 40 minutes the
	/// hours text with 3, and 30 seconds the minutes text with 1 through the Max. Other group
	/// types, or an end time already passed, keep "SALE !".
	/// </summary>
	void OnChangeSale(Product saleProduct)
	{
		if (saleProduct != null)
		{
			string labelString = "SALE !";
			if (saleProduct.Group.TypeCode == GROUP_TYPE.AVAILABLE_SALES)
			{
				System.TimeSpan timeSpan = saleProduct.Group.EndTime - System.DateTime.Now;
				if (0 < timeSpan.Days)
				{
					labelString = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dc_sale_days"), timeSpan.Days);
				}
				else if (0 < timeSpan.Hours)
				{
					labelString = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dc_sale_hours"), timeSpan.Hours);
				}
				else if (0 < timeSpan.Ticks)
				{
					labelString = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dc_sale_minutes"), Mathf.Max(1, timeSpan.Minutes));
				}
			}
			SetAnimLabelString(TAB_ID.TAB_SHOP, labelString);
		}
		else
		{
			SetAnimLabelString(TAB_ID.TAB_SHOP, string.Empty);
		}
	}

	//
	//	public methods
	//

	/// <summary>
	/// タブ切り替え
	/// </summary>
	void SelectTab(TAB_ID tabID)
	{
		// Before the gacha tutorial flag is set, a tap passes only if EventManager allows tutorial
		// buttons; afterwards the global button lock or an active event that disallows taps blocks
		// it. Any rejected tap in this method returns before the sound plays.
		if(!SaveData.Data.bTutorialGacha){
			if(!EventManager.Instance.canTapTutorialButtons){
				return;
			}
		}else{
			if (ButtonObject.ButtonLockEvent)
			{
				return;
			}
			EventManager ev = EventManager.Instance;
			if(ev.IsActive() && !ev.canTapTutorialButtons){
				return;
			}
		}
        if (IsLock)
        {
            return;
        }

		if(m_MenuSubRoot.IsMoveMenu() || m_MenuSubRoot.IsPopupActive())
		{
            return;
        }

		// Runs on every accepted tap, including a re-tap of the current tab.
		SCAPI_CurrencyHistoryCheck.CheckAvailableSaleProduct(false);

		EventManager.Instance.Touch((int)tabID);

        if (m_RootTabID != tabID)
        {
            onFooterChanged.Invoke(tabID);
        }

		switch (tabID)
		{
			case TAB_ID.TAB_HOME:
				// Moving to another tab always changes Menu; re-tapping the current tab acts only
				// in the cases below, and gacha and friend ignore it.
				if (m_RootTabID != TAB_ID.TAB_HOME)
				{
					Menu.Instance.ChangeMenu(Menu.MENU_ID.HOME);
				}
				else if (
					(m_MenuSubRoot.Tab >= (int)MenuSubRoot.TAB.GACHA_DIVER_LIST && m_MenuSubRoot.Tab <= (int)MenuSubRoot.TAB.GACHA_GROUPTOP)
					|| (m_MenuSubRoot.Tab >= (int)MenuSubRoot.TAB.GACHA_EXT_DIVER_LIST && m_MenuSubRoot.Tab <= (int)MenuSubRoot.TAB.GACHA_EXT_DIVER_SELECT)
					|| (m_MenuSubRoot.Tab >= (int)MenuSubRoot.TAB.GACHA_SPAWN_DIVER_LIST && m_MenuSubRoot.Tab <= (int)MenuSubRoot.TAB.GACHA_SPAWN_DIVER_SELECT)
					|| (m_MenuSubRoot.Tab >= (int)MenuSubRoot.TAB.GACHA_STEPUP_TOP && m_MenuSubRoot.Tab <= (int)MenuSubRoot.TAB.GACHA_STEPUP_RESULT)
					|| m_MenuSubRoot.Tab == (int)MenuSubRoot.TAB.PRESENT
					|| m_MenuSubRoot.Tab == (int)MenuSubRoot.TAB.PRESENT_DETAIL
					|| m_MenuSubRoot.Tab == (int)MenuSubRoot.TAB.MENU_TROPHY_SELECT
					|| m_MenuSubRoot.Tab == (int)MenuSubRoot.TAB.GACHA_EXT_SUB1
					|| m_MenuSubRoot.Tab == (int)MenuSubRoot.TAB.GACHA_EXT_SUB2
					|| m_MenuSubRoot.Tab == (int)MenuSubRoot.TAB.MENU_PLAYER_INFO )
				{
					// Re-tapping home returns to HOME only from the listed gacha ranges, present
					// screens, trophy select, extra gacha subs or player info; each range relies
					// on the TAB values lying between its two ends.
					Menu.Instance.ChangeMenu(Menu.MENU_ID.HOME);
				}
				break;
			case TAB_ID.TAB_QUEST:
				if (m_RootTabID != TAB_ID.TAB_QUEST)
				{
					Menu.Instance.ChangeMenu(Menu.MENU_ID.QUEST);
				}
				else if (m_MenuSubRoot.Tab != (int)MenuSubRoot.TAB.QUEST_TOP)
				{
					// Quest and diver restart only when not already on QUEST_TOP or DIVER_LIST.
					Menu.Instance.ChangeMenu(Menu.MENU_ID.QUEST);
				}
				break;
			case TAB_ID.TAB_DIVER:
				if (m_RootTabID != TAB_ID.TAB_DIVER)
				{
					Menu.Instance.ChangeMenu(Menu.MENU_ID.DIVER);
				}
				else if (m_MenuSubRoot.Tab != (int)MenuSubRoot.TAB.DIVER_LIST)
				{
					Menu.Instance.ChangeMenu(Menu.MENU_ID.DIVER);
				}
				break;
			case TAB_ID.TAB_GACHA:
				if (m_RootTabID != TAB_ID.TAB_GACHA)
				{
					Menu.Instance.ChangeMenu(Menu.MENU_ID.GACHA);
				}
				break;
			case TAB_ID.TAB_FRIEND:
				if (m_RootTabID != TAB_ID.TAB_FRIEND)
				{
					Menu.Instance.ChangeMenu(Menu.MENU_ID.FRIEND);
				}
				break;
			case TAB_ID.TAB_SHOP:
				if (m_RootTabID != TAB_ID.TAB_SHOP)
				{
					Menu.Instance.ChangeMenu(Menu.MENU_ID.SHOP);
				}
				else if (m_MenuSubRoot.Tab != (int)MenuSubRoot.TAB.SHOP_SELECT)
				{
					// Re-tapping shop jumps to SHOP_TOP through MenuSubRoot rather than Menu,
					// unless already on SHOP_SELECT.
					m_MenuSubRoot.ChangeMenu((int)MenuSubRoot.TAB.SHOP_TOP, false, 20);
				}
				break;
			case TAB_ID.TAB_MENU:
				if (m_RootTabID != TAB_ID.TAB_MENU)
				{
					MenuMenuSelect.InitOptions(true);
					Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
				}
				else if (m_MenuSubRoot.Tab != (int)MenuSubRoot.TAB.MENU_SELECT)
				{
					MenuMenuSelect.InitOptions(true);
					Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
				}
				break;
		}

		// SEを鳴らす
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// タブ切り替え
	/// </summary>
	public void ActiveMenuTabButton(TAB_ID tabID)
	{
        // Fired before m_RootTabID changes, so listeners reading it still see the previous tab.
        if (m_RootTabID != tabID)
        {
            onFooterChanged.Invoke(tabID);
        }

        m_RootTabID = tabID;

		// ボタンアニメーションでタブをアクティブにする
		anim.SetInteger("tab_switch", (int)tabID);
	}

	/// <summary>
	/// ボタンの無効・有効
	/// </summary>
	public void DisableTab(bool enable)
	{
		// ボタンを変更する
		anim.SetBool("tut_switch",enable);
	}

	/// <summary>
	/// ボタンアニメーションでタブを有効にする
	/// </summary>
	public void ActiveTab(bool flag)
	{
		anim.SetBool("all_start", flag);
	}

	/// <summary>
	/// 右上の数字を表示
	/// </summary>
	public void SetBadgeValue(TAB_ID tabID, int value)
	{
		// Indices past the serialized array are ignored, so a partsList shorter than TAB_MAX
		// silently drops updates for later tabs; the two methods below guard the same way.
		if (partsList.Length <= (int)tabID) return;
		partsList[(int)tabID].SetBadge(value);
	}

	/// <summary>
	/// アニメーションラベルセット
	/// </summary>
	public void SetAnimLabelString(TAB_ID tabID, string str)
	{
		if (partsList.Length <= (int)tabID) return;
		partsList[(int)tabID].SetAnimLabel(str);
	}

	/// <summary>
	/// びっくりマーク切り替え
	/// </summary>
	public void ActiveExclamation(TAB_ID tabID, bool flag)
	{
		if (partsList.Length <= (int)tabID) return;
		partsList[(int)tabID].ActiveExclamation(flag);
	}

	//
	// event methods
	//

	/// <summary>
	/// ホームが押された
	/// </summary>
	public void OnClickTabHome()
	{
		SelectTab(TAB_ID.TAB_HOME);
	}

	/// <summary>
	/// クエストが押された
	/// </summary>
	public void OnClickTabQuest()
	{
		SelectTab(TAB_ID.TAB_QUEST);
	}

	/// <summary>
	/// ダイバーが押された
	/// </summary>
	public void OnClickTabDiver()
	{
		SelectTab(TAB_ID.TAB_DIVER);
	}

	/// <summary>
	/// ガチャが押された
	/// </summary>
	public void OnClickTabGacha()
	{
		SelectTab(TAB_ID.TAB_GACHA);
	}

	/// <summary>
	/// フレンドが押された
	/// </summary>
	public void OnClickTabFriend()
	{
		SelectTab(TAB_ID.TAB_FRIEND);
	}

	/// <summary>
	/// ショップが押された
	/// </summary>
	public void OnClickTabShop()
	{
		SelectTab(TAB_ID.TAB_SHOP);
	}
}
