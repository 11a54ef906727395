/*
 * Fills one row of the friend menu from a friend's save data and tracks its assent or reject check
 * state. initWithFriendInfo, initWithCooperator and initWithProfileMessage each spawn the face
 * icon, set the grade sprite, element colors and user name, then add their own content: stats with
 * rank and last play time, five attribute-leader slot icons, or the user's message. setParent
 * finds or creates the user-profile popup that onSelect later opens, so it must run first. The
 * check methods keep the assent and reject checks exclusive, graying out the side not chosen.
 */
using UnityEngine;
using System.Collections.Generic;
public class MenuFriendList : MonoBehaviour
{
	[SerializeField]
	private GameObject prefabDiverMain;

	[SerializeField]
	private GameObject prefabDiverSimple;

    /// <summary>
    /// Each side has a check and a grayout; CheckItems and ResetCheck set all four together.
    /// </summary>
    [SerializeField]
    private GameObject m_assentCheck;

    [SerializeField]
    private GameObject m_assentGrayout;

    [SerializeField]
    private GameObject m_rejectCheck;

    [SerializeField]
    private GameObject m_rejectGrayout;

    [SerializeField]
    private GameObject m_overlap;

    [SerializeField]
    private UILabel _lblUserMessage;


    /// <summary>
    /// Slot parents for the five attribute-leader icons, indexed 0 to 4 by setCooperatorList; a
    /// null slot is skipped.
    /// </summary>
    [SerializeField]
    private List<GameObject> cooperatorList = new List<GameObject>();

    private enum PageType
    {
        Friend = 1000,
        Request = 2000,
        Search = 3000,
    }
    
    private SaveData.DiverInfo dInfo;
    private SaveData.FriendInfo fInfo;
    private DiversData.DiverData dData;
    private GameObject map_user_info;
    private GameObject map_user_window;
    private GameObject root;
    private GameObject parent;
    private int index;
    
    // Use this for initialization
    void Awake()
    {
        root = transform.Find("base").gameObject;
        parent = null;

        dInfo = new SaveData.DiverInfo();
        fInfo = new SaveData.FriendInfo();
        dData = new DiversData.DiverData();
		// Popup prefab that setParent instantiates when no window exists yet under the parent.
		map_user_info = Resources.Load( "popup_user_info" ) as GameObject;
        map_user_window = null;
		index = 0;
    }

    public void initWithFriendInfo(SaveData.FriendInfo info)
    {
        fInfo = info;
        dInfo = SaveData.GetFriendInfoToDiverInfo(info);
        // DiverID must be a key of DiverSets, since the indexer throws when it is missing.
        dData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];

        GameObject g = NGUITools.AddChild(gameObject.transform.Find("base/diver_icon/pos").gameObject, prefabDiverMain);
        g.SendMessage("initWithDiverInfo", dInfo);
		g.SendMessage("setMiniMode");
		g.SendMessage("showStarLeft", true);
		if(0 < info.MasterCnt)
		{
			g.SendMessage("setFrameMaster", info.MasterCnt);
		}
        
        // e.g. GradeLevel 5 gives sprite grade_05.
        MenuUtil.SpriteName(root, "grade", string.Format("grade_{0:00}", info.GradeLevel));
        MenuUtil.WidgetColor(root, "background", SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor(dData.attribution));
		MenuUtil.WidgetColor(root, "states/bg", SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor(dData.attribution));
        MenuUtil.WidgetColor(root, "name", SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementDarkColor(dData.attribution));
        MenuUtil.LabelText(root, "name/txt", info.UserName, false);
		MenuUtil.LabelText(root, "info/rank", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_rank_title"), info.Rank), false);

		// The last-play text is produced by ServerClient from PlayTime, then inserted into a
		// localized format string.
		string _lastPlayString = SingletonMonoBehaviour<ServerClient>.Instance.GetLastPlayString(info.PlayTime);
		MenuUtil.LabelText(root, "info/lastplay", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_last_play"), _lastPlayString), false);

        setStates();

    }
    
    
    private void setStates()
    {
        MenuUtil.LabelText(root, "states/level/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_level"), dInfo.Level), false);
        SkillsData.SkillData s = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[dData.skill_id];
        MenuUtil.LabelText(root, "states/skilllevel/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_skilllevel"), dInfo.SkillLevel, s.max_lv), false);
		MenuUtil.LabelText(root, "states/hp/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_hp"), dInfo.hp), false);
        MenuUtil.LabelText(root, "states/atk/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_atk"), dInfo.atk), false);
		MenuUtil.LabelText(root, "states/heal/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_heal"), dInfo.heal), false);
	}

	/// <summary>
	/// Same header as initWithFriendInfo, minus the stat panel color and labels; instead it fills
	/// the five leader slots.
	/// </summary>
	public void initWithCooperator(SaveData.FriendInfo info)
	{
		fInfo = info;
		dInfo = SaveData.GetFriendInfoToDiverInfo(info);
		dData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];
		
		GameObject g = NGUITools.AddChild(gameObject.transform.Find("base/diver_icon/pos").gameObject, prefabDiverMain);
		g.SendMessage("initWithDiverInfo", dInfo);
		g.SendMessage("setMiniMode");
		g.SendMessage("showStarLeft", true);
		if(0 < info.MasterCnt)
		{
			g.SendMessage("setFrameMaster", info.MasterCnt);
		}
		
		MenuUtil.SpriteName(root, "grade", string.Format("grade_{0:00}", info.GradeLevel));
		MenuUtil.WidgetColor(root, "background", SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor(dData.attribution));
		MenuUtil.WidgetColor(root, "name", SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementDarkColor(dData.attribution));
		MenuUtil.LabelText(root, "name/txt", info.UserName, false);
		
		setCooperatorList(info.attributeLeader);
	}
	
	/// <summary>
	/// Takes diver0 to diver4 in slot order; an ID of zero or less shows the empty-slot icon, and
	/// any other ID must exist in DiverSets. cooperatorList needs five entries, since it is indexed
	/// up to 4.
	/// </summary>
	private void setCooperatorList(ServerClientAPI.ResponseData.AttributeLeader leader)
	{
		int[] divers = {leader.diver0.diver_id,leader.diver1.diver_id,leader.diver2.diver_id,leader.diver3.diver_id,leader.diver4.diver_id};
		for(int i = 0; i < divers.Length; i++)
		{
			if (null != cooperatorList[i])
			{
				FaceIconSimpleObject icon = NGUITools.AddChild(cooperatorList[i], prefabDiverSimple).GetComponent<FaceIconSimpleObject>();
				if (0 < divers[i])
				{
					DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[divers[i]];
					icon.SetFaceIcon(data.image_id);
					// The int attribution values are cast straight to ELEMENT.
					icon.SetAttribute((ELEMENT)data.attribution);
					icon.SetSubAttribute((ELEMENT)data.attribution_sub);
					icon.SetRarity(data.rarity);
				}
				else
				{
					icon.SetNoDiver();
				}
			}
		}
	}

	/// <summary>
	/// Header only, plus the user's message when a message label is assigned.
	/// </summary>
	public void initWithProfileMessage(SaveData.FriendInfo info)
	{
		fInfo = info;
		dInfo = SaveData.GetFriendInfoToDiverInfo(info);
		dData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];
		
		GameObject g = NGUITools.AddChild(gameObject.transform.Find("base/diver_icon/pos").gameObject, prefabDiverMain);
		g.SendMessage("initWithDiverInfo", dInfo);
		g.SendMessage("setMiniMode");
		g.SendMessage("showStarLeft", true);
		if(0 < info.MasterCnt)
		{
			g.SendMessage("setFrameMaster", info.MasterCnt);
		}
		
		MenuUtil.SpriteName(root, "grade", string.Format("grade_{0:00}", info.GradeLevel));
		MenuUtil.WidgetColor(root, "background", SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor(dData.attribution));
		MenuUtil.WidgetColor(root, "name", SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementDarkColor(dData.attribution));
		MenuUtil.LabelText(root, "name/txt", info.UserName, false);

		if (null != _lblUserMessage)
		{
			_lblUserMessage.text = info.UserMessage;
		}
	}
	
	/// <summary>
	/// Friend shows only lift; Request shows yes and no; Search or any other value hides all
	/// buttons plus diver_icon/fb and select.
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
    /// Reuses a popup_user_info(Clone) child of g so rows share one window; only a newly created
    /// window is moved to the prefab's layer.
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
			MenuUtil.SetLayer(map_user_window, map_user_info.layer);
        }
    }
	
	public void onSelect()
	{
		// Ignores selection while ServerClient reports it is busy.
		if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() )
			return;
		
		MenuUtil.SetBool(map_user_window, null, "switch", true);
		
		// Null friend info falls back to the player's own user ID.
		int userID = (fInfo == null) ? SaveData.Data.USER_ID : fInfo.UserID;
		map_user_window.SendMessage("initUserProfile", userID);
	}

	/// <summary>
	/// Returns the empty placeholder from Awake until one of the init methods runs.
	/// </summary>
	public SaveData.FriendInfo GetFriendInfo()
	{
		return fInfo;
	}

    public void OverlapActived()
    {
        m_overlap.SetActive(true);
    }

    /// <summary>
    /// Uses activeInHierarchy, so it reports false whenever the row or a parent is inactive, even
    /// if the check itself is active.
    /// </summary>
    public bool IsChecked(bool isAssent)
    {
        return (isAssent ? m_assentCheck : m_rejectCheck).activeInHierarchy;
    }

    /// <summary>
    /// Shows one side's check and grays the other side; e.g. true turns on the assent check and the
    /// reject grayout and turns off the reject check and the assent grayout.
    /// </summary>
    private void CheckItems(bool isAssent)
    {
        m_assentCheck.SetActive(isAssent);
        m_rejectCheck.SetActive(!isAssent);

        m_assentGrayout.SetActive(!isAssent);
        m_rejectGrayout.SetActive(isAssent);
    }

    /// <summary>
    /// Toggles: choosing an already checked side clears everything, otherwise that side becomes
    /// checked and the other grayed, so CheckItem(true) twice ends with nothing checked.
    /// </summary>
    public void CheckItem(bool isAssent)
    {
        if (IsChecked(isAssent))
        {
            ResetCheck();
        }
        else
        {
            CheckItems(isAssent);
        }
    }
    /// <summary>
    /// Clears both checks and both grayouts, leaving neither side chosen.
    /// </summary>
    public void ResetCheck()
    {
        m_assentCheck.SetActive(false);
        m_rejectCheck.SetActive(false);

        m_assentGrayout.SetActive(false);
        m_rejectGrayout.SetActive(false);
    }
    /// <summary>
    /// Sets the reject side unconditionally, without the toggle in CheckItem.
    /// </summary>
    public void RejectCheck()
    {
        CheckItems(false);
    }
}
