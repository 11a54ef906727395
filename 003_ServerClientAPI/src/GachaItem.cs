/*
 * Builds one gacha entry in the gacha menu: a banner, made either of downloaded parts or of one
 * banner image, and one or two play buttons with their labels, prices and affordability.
 * Initialize stores the server's GachaInfo, lays out the banner and updates the remaining-play
 * counter. While the object is active, it also picks the button layout through setButton, which
 * fills listButtons; makeButtons then styles each button and builds a parallel listButtonsInfo.
 * Index 0 is the single play unless the gacha is multi-only, and later indices are multi plays;
 * getPoint, getCount and getPrice share this rule. Button presses hand the matching ButtonInfo to
 * GachaRoot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GachaItem : MonoBehaviour
{
	/// <summary>
	/// The value is cast straight from gacha_type, so gacha_type 1 is Normal, 3 is NormalEvent and
	/// 6 is Ticket; each alias is the sprite name for the button background.
	/// </summary>
	private enum Type
	{
		[Alias("btn_twotone_g")]
		None,
		[Alias("btn_twotone_b")]
		Normal,
		[Alias("btn_twotone_r")]
		Rare,
		[Alias("btn_twotone_p")]
		NormalEvent,
		[Alias("btn_twotone_e")]
		RareEvent,
		[Alias("btn_twotone_r")]
		Beginner,
		[Alias("btn_twotone_r")]
		Ticket
	}

	/// <summary>
	/// Values start at 1, so the count returned by getButtonCount casts directly to the path of its
	/// layout under buttons.
	/// </summary>
	private enum Buttons
	{
		[Alias("buttons/onebutton")]
		One = 1,
		[Alias("buttons/twobuttons")]
		Two,
		[Alias("buttons/threebuttons")]
		Three
	}

	[SerializeField]
	private GameObject prefabPopupProbability;

	[SerializeField]
	private CompositeToggle toggleBeginner;

	[SerializeField]
	private UILabel labelGachaDescription;

	[SerializeField]
	private UILabel labelGachaOnePlay;

	[SerializeField]
	private UIViewGachaStepupGauge viewGachaStepupGauge;

	[SerializeField]
	private UILabel labelRemainingCount;

	[SerializeField]
	private GameObject goRemainingCount;

	[SerializeField]
	private UIPanel bannerPartsBase;

	[SerializeField]
	private GameObject bannerParts;

	public GachaRoot root;

	private GachaRoot.GachaInfo gachaInfo;

	private List<GameObject> listButtons;

	private List<GachaRoot.ButtonInfo> listButtonsInfo;

	private GachaItem.Type eType;

	private GameObject goFilstSale;

	public GameObject bannerObject;

	public GameObject buttonsObject;

	public GachaItem()
	{
	}

	private void Awake()
	{
		// GachaRoot is found by the name of the cloned menu root in the scene, so that menu must
		// exist when the item wakes; play-button presses are then routed to selectCallback.
		this.root = GameObject.Find("menu_gacha_root(Clone)").GetComponent<GachaRoot>();
		this.goFilstSale = (UnityEngine.Resources.Load("gacha_firstsale") as GameObject);
		this.gachaInfo = new GachaRoot.GachaInfo();
		this.listButtons = new List<GameObject>();
		this.listButtonsInfo = new List<GachaRoot.ButtonInfo>();
		this.eType = GachaItem.Type.None;
		ButtonsObject component = base.gameObject.transform.Find("buttons").gameObject.GetComponent<ButtonsObject>();
		component.callBackParam = 0;
		component.callBack = new ButtonsObject.callbackButton(this.selectCallback);
	}

	public void hideItems()
	{
		if (null != this.bannerObject)
		{
			this.bannerObject.SetActive(false);
		}
		if (null != this.buttonsObject)
		{
			this.buttonsObject.SetActive(false);
		}
	}

	public void Initialize(GachaRoot.GachaInfo info)
	{
		this.gachaInfo = info;
		base.gameObject.name = info.data.id.ToString();
		if (this.gachaInfo.data.gacha_banner_parts != null && this.gachaInfo.data.gacha_banner_parts.Count > 0)
		{
			Vector4 finalClipRegion = this.bannerPartsBase.finalClipRegion;
			// Each part is added as a child of the clipping panel, and its texture is requested
			// from WebFileManager; LoadTextureCoroutine places the part once the texture has
			// arrived.
			foreach (ServerClientAPI.ResponseData.GachaDataBannerParts part in this.gachaInfo.data.gacha_banner_parts)
			{
				GameObject bannerPart = NGUITools.AddChild(this.bannerPartsBase.gameObject, this.bannerParts);
				bannerPart.SetActive(true);
				if (!string.IsNullOrEmpty(part.url))
				{
					SingletonMonoBehaviour<WebFileManager>.Instance.Texture(bannerPart, null, part.url, part.isDiver ? WebFileManager.TYPE.DIVER : WebFileManager.TYPE.BANNER);
					UITexture texture = bannerPart.GetComponent<UITexture>();
					if (texture != null)
					{
						SingletonMonoBehaviour<RootController>.Instance.StartCoroutine(this.LoadTextureCoroutine(texture, part));
					}
				}
				if (part.isShowLimitDate)
				{
					GachaItemBannerLimitDate limitDate = bannerPart.GetComponent<GachaItemBannerLimitDate>();
					limitDate.SetString(this.gachaInfo.data.gacha_end_at);
					// Uses the same mapping as the banner textures: x minus 275 and y minus 260,
					// with y negated, so a part at (300, 200) is placed at (25, 60).
					limitDate.transform.localPosition = new Vector3((float)(part.x - 275), (float)((part.y - 260) * -1), 0f);
					limitDate.SetDepth(part.priority);
				}
			}
		}
		else if (!string.IsNullOrEmpty(this.gachaInfo.data.gacha_banner_url))
		{
			// Without banner parts, the single banner URL fills the banners/banner widget.
			SingletonMonoBehaviour<WebFileManager>.Instance.Texture(base.gameObject, "banners/banner", info.data.gacha_banner_url, WebFileManager.TYPE.BANNER);
		}
		ButtonObject bannerButton = base.gameObject.transform.Find("banners/banner").gameObject.GetComponent<ButtonObject>();
		bannerButton.callBackParam = 0;
		bannerButton.callBack = new ButtonObject.callbackButton(this.selectBanner);
		this.UpdateRemainingCount();
		// Buttons and the step-up gauge are built only while the item is active;
		// UpdateRemainingCount may have just deactivated it when no plays remain.
		if (base.gameObject.activeSelf)
		{
			this.setButton(this.getButtonCount(info));
			this.viewGachaStepupGauge.Setup(info.data.is_step_show == 1, info.data.step_current, info.data.step_max);
		}
	}

	private void UpdateTicketGachaShow()
	{
		ServerClientAPI.ResponseData.GachaData data = this.gachaInfo.data;
		// A gacha with payment method 3 is hidden when the player holds no tickets and the view
		// type is 0.
		if (data.gacha_payment_method == 3 && data.user_ticket_amount == 0 && data.gacha_ticket_view_type == 0)
		{
			base.gameObject.SetActive(false);
		}
	}

	private void UpdateRemainingCount()
	{
		ServerClientAPI.ResponseData.GachaData data = this.gachaInfo.data;
		this.goRemainingCount.SetActive(false);
		// No counter is shown in the tutorial, and a limit of 0 or less shows none either.
		if (!this.root.isTutorial())
		{
			if (0 < data.gacha_play_limit_count)
			{
				// Remaining plays are the limit minus single plays minus multi plays times their
				// draw count; with a limit of 30, 5 singles and 2 multis of 10, 5 remain.
				int i = data.gacha_play_limit_count - data.gachaPlayCountOnce - data.gacha_play_count_multiple * data.gachaPlayCountMultiple;
				if (i <= 0)
				{
					base.gameObject.SetActive(false);
					return;
				}
				this.goRemainingCount.SetActive(true);
				// Six or more shows white, 4 or 5 yellow and 1 to 3 red, so the 5 above shows
				// yellow.
				this.labelRemainingCount.color = ((6 > i) ? ((4 <= i) ? Color.yellow : Color.red) : Color.white);
				// Limits above 99999 keep the counter hidden, even though its color has been set.
				if (data.gacha_play_limit_count > 99999)
				{
					this.goRemainingCount.SetActive(false);
				}
				else
				{
					this.labelRemainingCount.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "remaining_gacha_count"), i);
				}
			}
		}
	}

	public void setButton(int idx)
	{
		for (int i = 0; i < base.transform.Find("buttons").childCount; i++)
		{
			base.transform.Find("buttons").GetChild(i).gameObject.SetActive(false);
		}
		this.listButtons.Clear();
		GachaItem.Buttons buttons = (GachaItem.Buttons)idx;
		Transform transform = base.transform.Find(buttons.GetAlias());
		transform.gameObject.SetActive(true);
		// The children of the chosen layout, in order, become the play buttons, so child i is
		// button i.
		for (int i = 0; i < transform.childCount; i++)
		{
			this.listButtons.Add(transform.GetChild(i).gameObject);
		}
		this.makeButtons();
	}

	private void makeButtons()
	{
		MessageData instance = SingletonMonoBehaviour<MessageData>.Instance;
		this.eType = (GachaItem.Type)this.gachaInfo.data.gacha_type;
		this.listButtonsInfo.Clear();
		if (0 < this.listButtons.Count)
		{
			string gacha_button_color = this.gachaInfo.data.gacha_button_color;
			for (int i = 0; i < this.listButtons.Count; i++)
			{
				GameObject button = this.listButtons[i];
				// With no custom color, the sprite named by eType is used; otherwise the base
				// sprite is turned off and the ColorButton overlay is tinted, staying gray when
				// the string does not parse as an HTML color.
				if (string.IsNullOrEmpty(gacha_button_color))
				{
					MenuUtil.SpriteName(button, null, this.eType.GetAlias());
				}
				else
				{
					button.GetComponent<UISprite>().enabled = false;
					Transform transform = button.transform.Find("ColorButton");
					transform.gameObject.SetActive(true);
					Color black = Color.gray;
					if (ColorUtility.TryParseHtmlString(gacha_button_color, out black))
					{
						transform.GetComponent<UISprite>().color = black;
					}
					Transform transform2 = button.transform.Find("ColorButtonFrame");
					transform2.gameObject.SetActive(true);
				}
				MenuUtil.SpriteName(button, "Table/img/grm_img", this.getGachaIcon(i));
				UIButton component = button.GetComponent<UIButton>();
				component.normalSprite = null;
				// The toggle and description depend only on the gacha, so every pass writes the
				// same values; checkGachaTicket, called next, may overwrite the description.
				if (this.gachaInfo.data.non_free_gem_flag == 1)
				{
					this.toggleBeginner.booleanValue = true;
					this.labelGachaDescription.text = string.Format(instance.Get("menu", "gr_dc_display"), SaveData.Data.BuyPoint, SaveData.Data.GiftPoint);
				}
				else
				{
					this.toggleBeginner.booleanValue = false;
					this.labelGachaDescription.text = string.Empty;
				}
				this.checkGachaTicket(i);
				this.checkSale(i);
				// Index 0 uses the single-play text unless the gacha is multi-only; gacha_type 6
				// writes into the ticket sub-labels instead of the plain ones.
				string key = ((i != 0) || (this.gachaInfo.data.gacha_multiple_only_flag != 0)) ? "gr_btn_multi" : "gr_btn_once";
				MenuUtil.LabelText(button, (this.gachaInfo.data.gacha_type != 6) ? "time_txt" : "ticket/time_txt", string.Format(instance.Get("menu", key), this.getCount(i)), false);
				MenuUtil.LabelText(button, (this.gachaInfo.data.gacha_type != 6) ? "Table/info_txt" : "ticket/info_txt", string.Format(instance.Get("menu", this.getValueText(i)), this.getPrice(i)), false);
				// In the tutorial the master id comes from GachaRoot instead of the gacha data.
				int master_id = (!this.root.isTutorial()) ? this.gachaInfo.data.id : this.root.getTutorialID();
				GachaRoot.ButtonInfo item = this.setButtonInfo(master_id, this.getPoint(i), this.getPrice(i), i, this.getPointType(i), SaveData.IsCardMax(true, this.getCount(i)), this.getCount(i), this.gachaInfo.data.gacha_type, this.gachaInfo.data.gacha_ticket_name, this.gachaInfo.data.non_free_gem_flag, this.gachaInfo.data.seq);
				// checkAccess may relabel the button, so it runs after the labels above.
				this.checkAccess(i, button);
				this.listButtonsInfo.Add(item);
			}
		}
	}

	private void checkGachaTicket(int index)
	{
		// Tickets apply when the gacha accepts them and either it is ticket-only or the player
		// holds some; getPoint and getPrice test the same condition.
		if (0 < this.gachaInfo.data.gacha_ticket_usable && (0 < this.gachaInfo.data.gacha_ticket_only_flag || 0 < this.gachaInfo.data.user_ticket_amount))
		{
			MenuUtil.Active(this.listButtons[index], "ticket", true);
			if (!string.IsNullOrEmpty(this.gachaInfo.data.gacha_button_color))
			{
				GameObject ticket = this.listButtons[index].transform.Find("ticket").gameObject;
				ticket.GetComponent<UISprite>().enabled = false;
				Transform transform = ticket.transform.Find("ColorButton");
				transform.gameObject.SetActive(true);
				Color black = Color.gray;
				if (ColorUtility.TryParseHtmlString(this.gachaInfo.data.gacha_button_color, out black))
				{
					transform.GetComponent<UISprite>().color = black;
				}
				Transform transform2 = ticket.transform.Find("ColorButtonFrame");
				transform2.gameObject.SetActive(true);
			}
			this.listButtons[index].transform.Find("ticket/gacha_ticket/bg").GetComponent<UISprite>().color = SaveData.GetIconSpriteColor(this.gachaInfo.data.gacha_ticket_icon);
			this.labelGachaDescription.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_ticket_now"), this.gachaInfo.data.gacha_ticket_name, this.gachaInfo.data.user_ticket_amount);
			this.labelGachaOnePlay.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_ticket_one"), this.gachaInfo.data.gacha_ticket_amount);
		}
		else
		{
			MenuUtil.Active(this.listButtons[index], "ticket", false);
		}
	}

	private void checkAccess(int i, GameObject g)
	{
		bool affordable = this.getPoint(i) >= this.getPrice(i);
		// Only gacha types 1 and 3 and ticket-only gachas can be greyed out here; for other gachas
		// the check only decides the light effects.
		if (this.gachaInfo.data.gacha_type == 1 || this.gachaInfo.data.gacha_type == 3 || 0 < this.gachaInfo.data.gacha_ticket_only_flag)
		{
			if (0 < i)
			{
				// A multi button that cannot be paid for, or that would draw fewer than 2, is
				// relabelled as a 10-draw at ten times getPrice, so 3 draws priced 300 shows 10
				// draws for 3000; it is then treated as unaffordable.
				if (this.getPoint(i) < this.getPrice(i) || 2 > this.getCount(i))
				{
					affordable = false;
					int multiDrawCount = 10;
					MenuUtil.LabelText(g, (this.gachaInfo.data.gacha_type != 6) ? "time_txt" : "ticket/time_txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_btn_multi"), multiDrawCount), false);
					MenuUtil.LabelText(g, (this.gachaInfo.data.gacha_type != 6) ? "Table/info_txt" : "ticket/info_txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", this.getValueText(i)), this.getPrice(i) * multiDrawCount), false);
				}
			}
			// Unaffordable buttons get the gray None sprite and a shadow; on ticket-only gachas
			// the ticket graphic is also grayed.
			if (!affordable)
			{
				MenuUtil.SpriteName(this.listButtons[i], null, GachaItem.Type.None.GetAlias());
				MenuUtil.Active(this.listButtons[i], "shadow", !affordable);
				if (0 < this.gachaInfo.data.gacha_ticket_only_flag)
				{
					MenuUtil.SpriteName(this.listButtons[i], null, GachaItem.Type.None.GetAlias());
					MenuUtil.WidgetColor(this.listButtons[i], "ticket/gacha_ticket", Color.gray);
				}
			}
		}
		// The light effects show only when affordable is still true.
		MenuUtil.Active(this.listButtons[i], "light", affordable);
		MenuUtil.Active(this.listButtons[i], "light2", affordable);
	}

	private void checkSale(int i)
	{
		if (!this.root.isTutorial())
		{
			MenuUtil.Active(this.listButtons[i], "first_sale", false);
			if (i == 0)
			{
				// The single button's first-sale mark needs the sale flag, a pending first single
				// play and no single plays made; multi buttons need only the flag and a pending
				// first multi play.
				if (0 < this.gachaInfo.data.gacha_first_play_once_sale_flag && this.gachaInfo.data.isFirstPlayOnce && this.gachaInfo.data.gachaPlayCountOnce == 0)
				{
					MenuUtil.Active(this.listButtons[i], "first_sale", true);
				}
			}
			else
			{
				if (0 < this.gachaInfo.data.gacha_first_play_multiple_sale_flag && this.gachaInfo.data.isFirstPlayMultiple)
				{
					MenuUtil.Active(this.listButtons[i], "first_sale", true);
				}
			}
		}
	}

	private int getPointType(int i)
	{
		int result = this.gachaInfo.data.gacha_payment_method;
		// Returns 3 whenever tickets apply, else the gacha's payment method; this test asks
		// GachaRoot for the ticket count, while getPoint uses user_ticket_amount.
		if (0 < this.gachaInfo.data.gacha_ticket_usable && (0 < this.gachaInfo.data.gacha_ticket_only_flag || 0 < this.root.getGachaTicketNum()))
		{
			result = 3;
		}
		return result;
	}

	private int getPoint(int i)
	{
		// Starts from all gems and switches to held tickets when tickets apply. Non-free gem
		// gachas then return only bought gems, and types 1 and 3 use gacha points instead, so the
		// later checks win.
		int points = SaveData.Data.GiftPoint + SaveData.Data.BuyPoint;
		if (0 < this.gachaInfo.data.gacha_ticket_usable && (0 < this.gachaInfo.data.gacha_ticket_only_flag || 0 < this.gachaInfo.data.user_ticket_amount))
		{
			points = this.gachaInfo.data.user_ticket_amount;
		}
		if (this.gachaInfo.data.non_free_gem_flag == 1)
		{
			return SaveData.Data.BuyPoint;
		}
		if (this.gachaInfo.data.gacha_type == 1 || this.gachaInfo.data.gacha_type == 3)
		{
			points = SaveData.Data.GachaPoint;
		}
		return points;
	}

	private int getCount(int i)
	{
		if (i == 0 && this.gachaInfo.data.gacha_multiple_only_flag == 0)
		{
			return 1;
		}
		int count = this.gachaInfo.data.gacha_play_count_multiple;
		// For types 1 and 3, the draw count is what the points buy, at least 1 and at most the
		// multi count; 350 points at 100 each with a multi count of 10 gives 3.
		if (this.gachaInfo.data.gacha_type == 1 || this.gachaInfo.data.gacha_type == 3)
		{
			int countByPoints = this.getPoint(i) / this.gachaInfo.data.gacha_play_price_once;
			if (countByPoints == 0)
			{
				countByPoints = 1;
			}
			if (countByPoints < count)
			{
				count = countByPoints;
			}
		}
		// Type 6 is capped the same way by tickets, so 5 tickets at 2 each with a multi count of
		// 10 gives 2.
		if (this.gachaInfo.data.gacha_type == 6)
		{
			int countByTickets = this.getPoint(i) / this.gachaInfo.data.gacha_ticket_amount;
			if (countByTickets == 0)
			{
				countByTickets = 1;
			}
			if (countByTickets < count)
			{
				count = countByTickets;
			}
		}
		return count;
	}

	private int getPrice(int i)
	{
		int price = 0;
		if (i == 0 && this.gachaInfo.data.gacha_multiple_only_flag == 0)
		{
			// The single-play price becomes the ticket cost when tickets apply, or the first-sale
			// price outside the tutorial while the first single play is pending.
			price = this.gachaInfo.data.gacha_play_price_once;
			if (0 < this.gachaInfo.data.gacha_ticket_usable && (0 < this.gachaInfo.data.gacha_ticket_only_flag || 0 < this.gachaInfo.data.user_ticket_amount))
			{
				price = this.gachaInfo.data.gacha_ticket_amount;
			}
			else
			{
				if (!this.root.isTutorial() && 0 < this.gachaInfo.data.gacha_first_play_once_sale_flag && this.gachaInfo.data.isFirstPlayOnce)
				{
					price = this.gachaInfo.data.gacha_play_price_once_first_sale;
				}
			}
		}
		else
		{
			price = this.gachaInfo.data.gacha_play_price_multiple;
			// Multi-play price for types 1 and 3 scales with the capped count, so 3 draws at 100
			// cost 300. Ticket gachas cost count times tickets per play. Otherwise a pending first
			// multi play outside the tutorial uses the sale price.
			if (this.gachaInfo.data.gacha_type == 1 || this.gachaInfo.data.gacha_type == 3)
			{
				price = this.getCount(i) * this.gachaInfo.data.gacha_play_price_once;
			}
			else
			{
				if (0 < this.gachaInfo.data.gacha_ticket_usable && (0 < this.gachaInfo.data.gacha_ticket_only_flag || 0 < this.gachaInfo.data.user_ticket_amount))
				{
					price = this.getCount(i) * this.gachaInfo.data.gacha_ticket_amount;
				}
				else
				{
					if (!this.root.isTutorial() && 0 < this.gachaInfo.data.gacha_first_play_multiple_sale_flag && this.gachaInfo.data.isFirstPlayMultiple)
					{
						price = this.gachaInfo.data.gacha_play_price_multiple_first_sale;
					}
				}
			}
		}
		return price;
	}

	private string getGachaIcon(int index)
	{
		string[] array = new string[]
		{
			"img_gachapoint",
			"img_gem"
		};
		// Normal gachas show the gacha point icon and every other type shows the gem icon.
		return (this.eType == GachaItem.Type.Normal) ? array[0] : array[1];
	}

	public void selectCallback(int i, int param)
	{
		// The callback index is shifted down by one to address listButtonsInfo, so 1 maps to the
		// first entry.
		int index = i - 1;
		this.root.onGachaButton(this.listButtonsInfo[index], index);
	}

	public void selectBanner(int i, int param)
	{
		// Banners without a link URL do nothing when tapped.
		if (string.IsNullOrEmpty(this.gachaInfo.data.gacha_banner_link_url))
		{
			return;
		}
		Menu.MenuSubRoot.OpenPopup(15, this.gachaInfo.data.gacha_banner_link_url, true);
	}

	private GachaRoot.ButtonInfo setButtonInfo(int master_id, int point, int costMax, int callbackID, int usePointType, bool bCardMax, int gacha_count, int gacha_type, string ticket_name, int non_free_gem_flag, int seq)
	{
		GachaRoot.ButtonInfo result = new GachaRoot.ButtonInfo();
		result.guid = callbackID;
		result.master_id = master_id;
		result.point = point;
		result.costMax = costMax;
		// bAccess is computed from the values passed in, not from the outcome of checkAccess.
		result.bAccess = (point >= costMax);
		result.usePointType = usePointType;
		result.gacha_count = gacha_count;
		result.gacha_type = gacha_type;
		result.ticket_name = ticket_name;
		result.non_free_gem_flag = non_free_gem_flag;
		result.seq = seq;
		return result;
	}

	private string getValueText(int idx)
	{
		// Types 1 and 3 use the point cost text; otherwise the ticket text replaces the multi text
		// when tickets apply.
		if (this.gachaInfo.data.gacha_type == 1 || this.gachaInfo.data.gacha_type == 3)
		{
			return "gr_cost_point";
		}
		string result = "gr_cost_multi";
		if (0 < this.gachaInfo.data.gacha_ticket_usable && (0 < this.gachaInfo.data.gacha_ticket_only_flag || 0 < this.root.getGachaTicketNum()))
		{
			result = "gr_cost_ticket";
		}
		return result;
	}

	public void showItems()
	{
		if (null != this.bannerObject)
		{
			this.bannerObject.SetActive(true);
		}
		if (null != this.buttonsObject)
		{
			this.buttonsObject.SetActive(true);
		}
	}

	private int getButtonCount(GachaRoot.GachaInfo info)
	{
		// One button is shown when the player holds fewer tickets than one play costs, when a
		// multi play draws one card or fewer, or when the gacha is multi-only.
		if (info.data.gacha_ticket_amount > info.data.user_ticket_amount)
		{
			return 1;
		}
		if (info.data.gacha_play_count_multiple <= 1)
		{
			return 1;
		}
		if (info.data.gacha_multiple_only_flag > 0)
		{
			return 1;
		}
		return 2;
	}

	public void OnButtonPercent()
	{
		// The popup object is shared through GachaRoot. Setting its switch flag to true opens it,
		// its layer is taken from the probability prefab, and its close button is rewired on each
		// open.
		GameObject popupObj = this.root.ProabilityPopupObject;
		MenuUtil.SetBool(popupObj, null, "switch", true);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		popupObj.layer = this.prefabPopupProbability.layer;
		ButtonObject component = popupObj.transform.Find("pos/window/btn_close").GetComponent<ButtonObject>();
		if (component != null)
		{
			component.callBack = delegate(int _, int __)
			{
				base.StartCoroutine(this.ClosePopup(popupObj));
			};
			component.enableBack();
		}
		PopupGachaProbability component2 = popupObj.GetComponent<PopupGachaProbability>();
		component2.SetupGachaPopup(this.gachaInfo.data.id);
	}

	private IEnumerator ClosePopup(GameObject obj)
	{
		// Closing clears the popup's data and turns the switch flag off, then waits 0.2 seconds
		// before destroying the object.
		PopupGachaProbability popup = obj.GetComponent<PopupGachaProbability>();
		popup.RemoveData();
		MenuUtil.SetBool(obj, null, "switch", false);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		yield return new WaitForSeconds(0.2f);
		NGUITools.Destroy(obj);
		yield return null;
	}

	private IEnumerator LoadTextureCoroutine(UITexture texture, ServerClientAPI.ResponseData.GachaDataBannerParts data)
	{
		// Waits until the widget has a mainTexture, then sizes the widget to it and applies the
		// part's position, rotation, scale and depth.
		yield return new WaitWhile(delegate()
		{
			return texture.mainTexture == null;
		});
		int width = texture.mainTexture.width;
		int height = texture.mainTexture.height;
		texture.SetDimensions(width, height);
		texture.transform.localPosition = new Vector3((float)(data.x - 275), (float)((data.y - 260) * -1), 0f);
		texture.transform.localRotation = Quaternion.AngleAxis((float)data.rotate, Vector3.back);
		texture.transform.localScale = new Vector3(data.scale, data.scale);
		texture.depth = data.priority;
		yield break;
	}
}
