/*
 * Fills one cooperator row in a menu list from a friend's save data. initWithFriendInfo spawns the
 * diver face icon, colors the panel by the diver's element, lays out the over-dive skill icons,
 * and then fills the stat labels through setStates. Rows under one parent share a single
 * user-profile popup, which setParent finds or creates; it must run before onSelect or the icon
 * callbacks touch that window. The face icon's two callbacks open either that user profile or a
 * diver profile popup through MenuSubRoot. Layer changes made to the shared popup are undone by a
 * close callback that removes itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MenuCooperatorList : MonoBehaviour
{
	[SerializeField]
	private UIGrid _odskillGrid;
	[SerializeField]
	private GameObject _odSkillItemPrefab;
	[SerializeField]
	private GameObject customSkillObj;
	[SerializeField]
	private List<OverDiveSkillItem> customSkillList;
	/// <summary>
	/// Resources path of the face-icon prefab instantiated under base/diver_icon/pos.
	/// </summary>
	private static readonly string prefab_diver = "menu/menu_diver/diver_info";
	
	private SaveData.DiverInfo dInfo;
	private SaveData.FriendInfo fInfo;
	private DiversData.DiverData dData;
	/// <summary>
	/// Popup prefab loaded in Awake; its layer is the one the shared window is raised to while
	/// shown.
	/// </summary>
	private GameObject map_user_info;
	/// <summary>
	/// Shared popup window, null until setParent finds or creates it.
	/// </summary>
	private GameObject map_user_window;
	private PopUserInfo map_user_window_info;
	/// <summary>
	/// Layer the window had when setParent ran, restored by the close callback set in
	/// SetPopupUserInfoLayer.
	/// </summary>
	private int map_user_window_default_layer;
	private GameObject root;
	private GameObject parent;
	private GameObject diver;
	private int index;
	private MenuPopup MPopup;
	/// <summary>
	/// Page codes that setFriendButton compares as plain ints.
	/// </summary>
	private enum PageType
	{
		Friend = 1000,
		Request = 2000,
		Search = 3000,
	}
	
	// Use this for initialization
	void Awake()
	{
		// Every label, sprite and button path used below is resolved relative to this base child.
		root = transform.Find("base").gameObject;
		parent = null;

		// Empty placeholders so members used before initWithFriendInfo see non-null data.
		dInfo = new SaveData.DiverInfo();
		fInfo = new SaveData.FriendInfo();
		dData = new DiversData.DiverData();
		map_user_info = Resources.Load( "popup_user_info" ) as GameObject;
		map_user_window = null;
		index = 0;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (MPopup != null)
		{
			MPopup.Update();
		}
	}
	
	public void initWithFriendInfo(SaveData.FriendInfo info)
	{
		fInfo = info;
		dInfo = SaveData.GetFriendInfoToDiverInfo(info);
		// DiverID must be a key of DiverSets, since the dictionary indexer throws when it is
		// missing.
		dData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];

		GameObject g = NGUITools.AddChild(gameObject.transform.Find("base/diver_icon/pos").gameObject, Resources.Load(prefab_diver) as GameObject);
		diver = g;
		g.SendMessage("initWithDiverInfo", dInfo);
		g.SendMessage("setMiniMode");
		g.SendMessage("showStarLeft", true);
		// The master frame is applied only for a positive master count; zero keeps the default
		// frame.
		if (0 < info.MasterCnt)
		{
			g.SendMessage("setFrameMaster", info.MasterCnt);
		}

		ButtonObject b = g.GetComponent<ButtonObject>();
		if(b != null)
		{
			// Presses on the face icon route to callBackFaceIcon, which opens the user profile;
			// taps route to CallBackDiverInfo, which opens the diver profile.
			b.callBackParam = 0;
			b.callBack = callBackFaceIcon;
			b.callBackTap = CallBackDiverInfo;
		}
		// Two-digit sprite name, e.g. GradeLevel 3 gives grade_03 and 12 gives grade_12.
		MenuUtil.SpriteName(root, "grade", string.Format("grade_{0:00}", info.GradeLevel));
		// Background and stat panel take the element color; the name bar takes its darker variant.
		MenuUtil.WidgetColor(root, "background", SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor(dData.attribution));
		MenuUtil.WidgetColor(root, "states/bg", SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor(dData.attribution));
		MenuUtil.WidgetColor(root, "name", SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementDarkColor(dData.attribution));
		MenuUtil.LabelText(root, "name/txt", info.UserName, false);


		// Sizing depends only on the total count, so every item in one call gets the same scale:
		// up to 5 stay at scale 1 in 120-wide cells, 6 shrink to 0.8 in 100-wide cells, 7 or more
		// shrink to 0.7 in 85-wide cells.
		for(int i = 0; i < info.overDiveSkill.Count; i++)
		{
			GameObject skillItemObj = NGUITools.AddChild(_odskillGrid.gameObject, _odSkillItemPrefab);
			// Each item is named after its release_od value.
			skillItemObj.name = info.overDiveSkill[i].release_od.ToString();
			if (info.overDiveSkill.Count <= 5)
			{
				skillItemObj.transform.localScale = Vector3.one;
				_odskillGrid.cellWidth = 120f;
			}else if(info.overDiveSkill.Count == 6)
			{
				skillItemObj.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
				_odskillGrid.cellWidth = 100f;
			}else if(info.overDiveSkill.Count == 7)
			{
				skillItemObj.transform.localScale = new Vector3(0.7f,0.7f,0.7f);
				_odskillGrid.cellWidth = 85f;
			}else if(info.overDiveSkill.Count >= 8)
			{
				skillItemObj.transform.localScale = new Vector3(0.7f,0.7f,0.7f);
				_odskillGrid.cellWidth = 85f;
				_odskillGrid.cellHeight = 79f;
				_odskillGrid.transform.localPosition = new Vector3(_odskillGrid.transform.localPosition.x, 30f, _odskillGrid.transform.localPosition.z);
			}

			OverDiveSkillItem overDiveSkill = skillItemObj.GetComponent<OverDiveSkillItem>();
			overDiveSkill.SetIcon(info.overDiveSkill[i].skill_id);
			if(!info.overDiveSkill[i].skill_released)
			{
				overDiveSkill.lockItem();
			}
			// Locked or not, every item has tapping disabled, so these icons are display-only.
			overDiveSkill.DisableTap();
		}
		// Asks the UIGrid to lay out the newly added children again with the cell sizes set above.
		_odskillGrid.repositionNow = true;
		for(int i = 0; i < info.customOverDiveSkill.Count; i++)
		{
			DiversData.JSON_CustomOverDiveSkill custom = info.customOverDiveSkill[i];
			// customSkillList is indexed in step with customOverDiveSkill, so it needs at least as
			// many slots as there are custom skills; slots past that count are left as the prefab
			// set them.
			OverDiveSkillItem customItem = customSkillList[i];
			customItem.gameObject.SetActive(true);
			customItem.setLock(!custom.skill_released);
			// Only released custom skills get an icon and lose tapping; locked ones just show the
			// lock.
			if(custom.skill_released)
			{
				customItem.SetIcon(custom.skill_id);
				customItem.DisableTap();
			}
		}
		// With exactly one custom skill, its container is shifted to (-40, -40).
		if(info.customOverDiveSkill.Count == 1)
		{
			customSkillObj.transform.localPosition = new Vector2(-40, -40);
		}


		// Activates the child under friend whose name is the string form of info.Type.
		MenuUtil.Active(root, string.Format("friend/{0}", info.Type), true);
		// e.g. a GachaPoint of 10 displays +10.
		MenuUtil.LabelText(root, "point/value", string.Format("+{0}", info.GachaPoint), false);
		
		setStates();
	}
	
	/// <summary>
	/// Fills the level, skill level, HP, attack and heal labels from dInfo with localized format
	/// strings; the skill level line also shows the skill's max_lv from SkillSets.
	/// </summary>
	private void setStates()
	{
		MenuUtil.LabelText(root, "states/level/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_level"), dInfo.Level), false);
		if( !SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets.ContainsKey(dData.skill_id) )
		{
			Debug.LogError("Skill not found : " + dData.skill_id);
		}
		SkillsData.SkillData s = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[dData.skill_id];
		MenuUtil.LabelText(root, "states/skilllevel/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_skilllevel"), dInfo.SkillLevel, s.max_lv), false);
		MenuUtil.LabelText(root, "states/hp/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_hp"), dInfo.hp), false);
		MenuUtil.LabelText(root, "states/atk/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_atk"), dInfo.atk), false);
		MenuUtil.LabelText(root, "states/heal/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_heal"), dInfo.heal), false);
	}
	
	/// <summary>
	/// Friend shows only the lift button, Request shows yes and no; Search and any unlisted value
	/// hide all four buttons and also the diver_icon/fb and select children.
	/// </summary>
	public void setFriendButton(int i)
	{
		switch (i)
		{
		case (int)PageType.Friend:
			MenuUtil.Active(root, "btn/btn_lift", true);
			MenuUtil.Active(root, "btn/btn_no", false);
			MenuUtil.Active(root, "btn/btn_yes", false);
			MenuUtil.Active(root, "btn/btn_demand", false);
			break;
		case (int)PageType.Request:
			MenuUtil.Active(root, "btn/btn_lift", false);
			MenuUtil.Active(root, "btn/btn_no", true);
			MenuUtil.Active(root, "btn/btn_yes", true);
			MenuUtil.Active(root, "btn/btn_demand", false);
			break;
		case (int)PageType.Search:
		default:
			MenuUtil.Active(root, "btn/btn_lift", false);
			MenuUtil.Active(root, "btn/btn_no", false);
			MenuUtil.Active(root, "btn/btn_yes", false);
			MenuUtil.Active(root, "btn/btn_demand", false);

			MenuUtil.Active(root, "diver_icon/fb", false);
			MenuUtil.Active(root, "select", false);
			break;
		}

		index = i;
	}
	
	/// <summary>
	/// Reuses a popup_user_info(Clone) child of g, the name Unity gives an instantiated copy, so
	/// rows under one parent share one window; otherwise it instantiates the prefab there.
	/// </summary>
	public void setParent(GameObject g)
	{
		parent = g;

		if (g.transform.Find("popup_user_info(Clone)"))
		{
			map_user_window = g.transform.Find("popup_user_info(Clone)").gameObject;
		}
		else
		{
			map_user_window = NGUITools.AddChild(parent, map_user_info);
			
		}
		map_user_window_default_layer = map_user_window.layer;
		// Caches the PopUserInfo only when none is held yet; later calls keep the first component.
		map_user_window_info = map_user_window_info ?? map_user_window.GetComponent<PopUserInfo>();
		MenuUtil.SetLayer(map_user_window, map_user_window_default_layer);
	}
	
	/// <summary>
	/// Sets the shared window's switch bool, raises it to the prefab layer, then asks it to load a
	/// profile; with no friend info it loads the player's own user ID.
	/// </summary>
	public void onSelect()
	{
		if (bViewPopWindow)
		{
			return;
		}
		MenuUtil.SetBool(map_user_window, null, "switch", true);
		SetPopupUserInfoLayer();
		int userID = (fInfo == null) ? SaveData.Data.USER_ID : fInfo.UserID;
		map_user_window.SendMessage("initUserProfile", userID);
	}

	public void callBackFaceIcon(int n, int i)
	{
		onSelect();
	}

	private bool bViewPopWindow = false;
	
	/// <summary>
	/// Cooperator index CallBackDiverInfo uses to fetch the friend record; -1 until a caller
	/// assigns it.
	/// </summary>
	public int diverIndex = -1;
	public void CallBackDiverInfo(int n, int i)
	{
		// Does nothing while the user profile window's switch bool, set by onSelect, is on.
		if (MenuUtil.GetBool(map_user_window, null, "switch"))
		{
			return;
		}
		// The layer change and close callback are applied before the active-popup check, so they
		// are set even when no popup gets created.
		SetPopupUserInfoLayer();
		
		if(MenuSubRoot.MPopup.IsActive())
			return;
		
		GameObject objClickedBase = UnityEngine.GameObject.Find("menu_sub_root/scroll_side");
		
		if (MenuSubRoot.MPopup.CreatePopup(objClickedBase, 3, false))
		{
			DiverProfileWindow _dProfileWindow = MenuSubRoot.MPopup.Object.GetComponent<DiverProfileWindow>();
			
			// This local fInfo comes from diverIndex, not from the row's fInfo field; the local
			// dData below likewise hides the field.
			SaveData.FriendInfo fInfo = SaveData.GetCooperatorIndex(diverIndex);

			SaveData.DiverInfo _dInfo = SaveData.GetFriendInfoToDiverInfo(fInfo);
			DiversData.DiverData dData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[_dInfo.DiverID];
			DiverProfile dProfile = _dProfileWindow.makeDiverProfileWithDiverInfoData(_dInfo, dData);
			_dProfileWindow.initWithDiverProfile(dProfile);
			
			// For hero diver IDs the window shows the friend's user name as the diver name.
			if(Constant.Common.HERO_ID.Any(x => x == _dInfo.DiverID))
				_dProfileWindow.setDiverName(fInfo.UserName);
			
			_dProfileWindow.hideLock();
			_dProfileWindow.hideSound();
		}
	}
	
	void CallBackClose(int idx, int parm)
	{
		if(MenuSubRoot.MPopup != null)
			Menu.MenuSubRoot.ClosePopup();
	}
	
	/// <summary>
	/// Returns true when str contains ALL or the name of the diver's main or sub element;
	/// attribution must be 0 to 4, mapping 0 to WHITE through 4 to PURPLE, and a negative sub
	/// attribution means none. E.g. attribution 1, sub -1 and "RED_BLUE" gives true through RED.
	/// </summary>
	public bool isElement(string str)
	{
		if(str.Contains( "ALL"))
			return true;
		
		bool flag = false;
		
		string[] EnumAttribution = {	"WHITE",
									"RED",
									"BLUE",
									"GREEN",
									"PURPLE"};
		
		string str_selectAttribution = EnumAttribution[dData.attribution];
		
		if(str.Contains(str_selectAttribution))
			flag = true;
		
		if(dData.attribution_sub < 0)
			return flag;
		
		str_selectAttribution = EnumAttribution[dData.attribution_sub];
		
		if(str.Contains(str_selectAttribution))
			flag = true;
		
		return flag;
	}
	
	/// <summary>
	/// Needs initWithFriendInfo first, since diver is the icon it created; clears the click and
	/// press handlers on its UIEventTrigger.
	/// </summary>
	public void hideButton()
	{
		UIEventTrigger t = diver.GetComponent<UIEventTrigger>();
		t.onClick = null;
		t.onPress = null;
	}
	
	/// <summary>
	/// Moves the shared window to the prefab's layer and installs a close callback that restores
	/// the saved default layer and then clears itself, so each raise is undone once.
	/// </summary>
	private void SetPopupUserInfoLayer()
	{
		MenuUtil.SetLayer(map_user_window, map_user_info.layer);
		map_user_window_info.SetCloseCallback(() =>
		{
			MenuUtil.SetLayer(map_user_window, map_user_window_default_layer);
			map_user_window_info.SetCloseCallback(null);
		});
	}
}
