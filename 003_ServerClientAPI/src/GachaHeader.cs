/*
 * Drives the gacha screen header: it marks which of the three tabs is active, shows a badge with
 * the normal gacha count, and shows the player's gacha points and gems. Awake wires the back
 * button, activates the initial tab, fills the badge and values, and stretches the background on
 * 5x8 aspect screens. Start then takes the GachaRoot from the parent. The tab handlers and the
 * shop button switch state or menus and play a sound effect, and updateGemValues can be called
 * again to refresh the badge and totals.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class GachaHeader : MonoBehaviour
{
	public enum Tabs
	{
		[Alias("tabs/pos/tab_rare/image_active")]
		Rare,
		[Alias("tabs/pos/tab_normal/image_active")]
		Normal,
		[Alias("tabs/pos/tab_ticket/image_active")]
		Ticket
	}

	private static readonly string prefab_point = "gem/point/value";

	private static readonly string prefab_gem = "gem/gem/value";

	/// <summary>
	/// Starts as Rare, the enum's zero value, so the changeTab call made from Awake shows the rare
	/// tab.
	/// </summary>
	private GachaHeader.Tabs curTab;

	public GachaRoot gRoot;

	public GachaHeader()
	{
	}

	private void Awake()
	{
		this.initBackButton();
		this.initTab();
		this.updateGemValues();
		if (RootViewController.aspect5x8)
		{
			MenuUtil.WidgetSize(base.gameObject, "bg", RootViewController.fw, RootViewController.fh);
		}
	}

	public void changeTab(GachaHeader.Tabs newtab)
	{
		// Each tab's alias is the path of its active image, so the old image is hidden before the
		// new one is shown; when both are the same tab, the second call leaves it shown.
		MenuUtil.Active(base.gameObject, this.curTab.GetAlias(), false);
		MenuUtil.Active(base.gameObject, newtab.GetAlias(), true);
		this.curTab = newtab;
	}

	public GachaHeader.Tabs getCurTab()
	{
		return this.curTab;
	}

	private void initBackButton()
	{
		GameObject backButton = base.gameObject.transform.Find("btn_back").gameObject;
		if (backButton != null)
		{
			ButtonObject component = backButton.GetComponent<ButtonObject>();
			if (component != null)
			{
				component.callBack = new ButtonObject.callbackButton(this.selectCallback);
				component.enableBack();
			}
		}
	}

	private void initBedge()
	{
		int normalGachaPlayCount = SCAPI_GachaList.GetNormalGachaPlayCount();
		if (0 < normalGachaPlayCount)
		{
			// Counts above 99 are shown as 99, so 150 becomes "99"; a count of zero or less hides
			// the badge instead.
			normalGachaPlayCount = ((normalGachaPlayCount <= 99) ? normalGachaPlayCount : 99);
			MenuUtil.Active(base.gameObject, "tabs/pos/tab_normal/badge_root", true);
			MenuUtil.LabelText(base.gameObject, "tabs/pos/tab_normal/badge_root/pos/num", normalGachaPlayCount.ToString(), false);
		}
		else
		{
			MenuUtil.Active(base.gameObject, "tabs/pos/tab_normal/badge_root", false);
		}
	}

	private void initTab()
	{
		this.changeTab(this.curTab);
		this.initBedge();
	}

	public void updateGemValues()
	{
		this.initBedge();
		int gachaPoint = SaveData.Data.GachaPoint;
		MenuUtil.LabelText(base.gameObject, GachaHeader.prefab_point, gachaPoint.ToString(), false);
		// The gem label shows gift and bought gems together, so 30 gift plus 70 bought shows 100.
		gachaPoint = SaveData.Data.GiftPoint + SaveData.Data.BuyPoint;
		MenuUtil.LabelText(base.gameObject, GachaHeader.prefab_gem, gachaPoint.ToString(), false);
	}

	public void selectCallback(int idx, int param)
	{
		Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.HOME_ROOT, true, 20, null);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
	}

	public void onButtonShop()
	{
		Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.SHOP_ROOT, false, 20, null);
		Menu.Instance.bShopDCMode = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
	}

	public void onTabPremium()
	{
		this.changeTab(GachaHeader.Tabs.Rare);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
	}

	public void onTabNormal()
	{
		this.changeTab(GachaHeader.Tabs.Normal);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
	}

	public void onTabTicket()
	{
		this.changeTab(GachaHeader.Tabs.Ticket);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
	}

	private void Start()
	{
		this.gRoot = base.gameObject.transform.parent.GetComponent<GachaRoot>();
	}
}
