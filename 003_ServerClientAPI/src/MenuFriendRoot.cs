using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root of the friend screens, on the friend header, which stays while its windows change. It
/// fetches the friend list and fills the window that is open: the friends (each can be removed),
/// the received requests (each accepted or declined, or all at once: StateToBulkActions starts the
/// bulk answer, each request is then checked for accept or reject, ResetCheck clears the checks,
/// AllRejects checks every request for reject and RequestToAssentsOrRejects sends them) and the
/// invite page (the invite links, and the search by user id whose rows open the user's profile,
/// which sends the friend request).
/// </summary>
public class MenuFriendRoot : MonoBehaviour
{
	/// <summary>
	/// A reward of the friend features (for inviting or being invited).
	/// </summary>
	public class RewardItem
	{
		public int item_category;
		public int item_id;
		public int item_icon;
	}

	// MenuFriendList.setFriendButton の表示種別
	private const int PAGE_FRIEND = 1000;
	private const int PAGE_REQUEST = 2000;
	private const int PAGE_SEARCH = 3000;

	// 一覧の行(MenuFriendList)
	[SerializeField]
	private GameObject prefabFriendList = null;

	/// <summary>
	/// The window the rows were made for; -1 makes Update fill the open window again.
	/// </summary>
	private int shownTab = -1;
	private bool bBulkActions = false;
	private List<MenuFriendList> rows = new List<MenuFriendList>();

	void Start()
	{
		SetButton(gameObject, "tab/btn_list", (int)Constant.SUB_MENU.FRIEND_LIST, callBackTab);
		SetButton(gameObject, "tab/btn_notice", (int)Constant.SUB_MENU.FRIEND_NOTICE, callBackTab);
		SetButton(gameObject, "tab/btn_invite", (int)Constant.SUB_MENU.FRIEND_INVITE, callBackTab);
		RequestFriendList();
	}

	/// <summary>
	/// Once no request runs, a window that opened (or a list that came again) gets its rows.
	/// </summary>
	void Update()
	{
		MenuSubRoot sub = Menu.MenuSubRoot;
		if (ServerClient.Instance.IsBusy() || sub.Tab == shownTab || !sub.IsMenuTask(sub.Tab))
		{
			return;
		}
		shownTab = sub.Tab;
		GameObject window = sub.MenuList[shownTab];
		switch ((Constant.SUB_MENU)shownTab)
		{
		case Constant.SUB_MENU.FRIEND_LIST:
			SetRows(window, "scroll/grid", SaveData.Data.friendList, PAGE_FRIEND);
			break;
		case Constant.SUB_MENU.FRIEND_NOTICE:
			SetRows(window, "scroll/grid", SaveData.Data.noticeList, PAGE_REQUEST);
			break;
		case Constant.SUB_MENU.FRIEND_INVITE:
			SetButton(window, "invite/btn_line", 0, callBackInvite);
			SetButton(window, "invite/btn_twitter", 1, callBackInvite);
			SetButton(window, "invite/btn_other", 2, callBackInvite);
			window.transform.Find("search/input/input_txt").GetComponent<InputObject>().callBack = callBackSearch;
			ServerClient.Instance.Request(ServerClient.SEQ.FRIEND_INVITE_URL);
			break;
		}
	}

	private void RequestFriendList()
	{
		ServerClient.Instance.Request(ServerClient.SEQ.FRIEND_LIST, "0/0");
		shownTab = -1;
	}

	private void SetButton(GameObject obj, string path, int param, ButtonObject.callbackButton callBack)
	{
		ButtonObject button = obj.transform.Find(path).GetComponent<ButtonObject>();
		button.callBackParam = param;
		button.callBack = callBack;
	}

	/// <summary>
	/// One row a user, in the grid at path in the window; the rows' buttons answer here by index.
	/// </summary>
	private void SetRows(GameObject window, string path, List<SaveData.FriendInfo> list, int page)
	{
		foreach (MenuFriendList row in rows)
		{
			if (row != null)
			{
				Destroy(row.gameObject);
			}
		}
		rows.Clear();
		bBulkActions = false;

		GameObject grid = window.transform.Find(path).gameObject;
		for (int i = 0; i < list.Count; i++)
		{
			MenuFriendList row = NGUITools.AddChild(grid, prefabFriendList).GetComponent<MenuFriendList>();
			row.initWithFriendInfo(list[i]);
			row.setFriendButton(page);
			row.setParent(gameObject);
			SetButton(row.gameObject, "base/btn/btn_lift", i, callBackDelete);
			SetButton(row.gameObject, "base/btn/btn_yes", i, callBackAssent);
			SetButton(row.gameObject, "base/btn/btn_no", i, callBackReject);
			rows.Add(row);
		}
		grid.GetComponent<UIGrid>().Reposition();
	}

	void callBackTab(int idx, int param)
	{
		if (Menu.MenuSubRoot.Tab == param)
		{
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.MenuSubRoot.ChangeMenu(param);
	}

	void callBackDelete(int idx, int param)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		ServerClient.Instance.Request(ServerClient.SEQ.FRIEND_DELETE, rows[param].GetFriendInfo().FriendListID);
		RequestFriendList();
	}

	/// <summary>
	/// In the bulk answer a request's yes and no only check it; otherwise each is sent at once.
	/// </summary>
	void callBackAssent(int idx, int param)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		if (bBulkActions)
		{
			rows[param].CheckItem(true);
			return;
		}
		ServerClient.Instance.Request(ServerClient.SEQ.FRIEND_ACCEPT, rows[param].GetFriendInfo().FriendListID);
		RequestFriendList();
	}

	void callBackReject(int idx, int param)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		if (bBulkActions)
		{
			rows[param].CheckItem(false);
			return;
		}
		ServerClient.Instance.Request(ServerClient.SEQ.FRIEND_DECLINE, rows[param].GetFriendInfo().FriendListID);
		RequestFriendList();
	}

	/// <summary>
	/// The invite link of the channel (0 LINE, 1 Twitter, 2 other), once FRIEND_INVITE_URL gave it.
	/// </summary>
	void callBackInvite(int idx, int param)
	{
		string[] urls = { SCAPI_FriendInviteUrl.Data.Line, SCAPI_FriendInviteUrl.Data.Twitter, SCAPI_FriendInviteUrl.Data.Other };
		if (string.IsNullOrEmpty(urls[param]))
		{
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		SYVERIOApplication.OpenURL(urls[param]);
	}

	void callBackSearch(string str, int param)
	{
		if (string.IsNullOrEmpty(str) || ServerClient.Instance.IsBusy())
		{
			return;
		}
		ServerClient.Instance.Request(ServerClient.SEQ.FRIEND_SEARCH, str);
		StartCoroutine(ShowSearch(Menu.MenuSubRoot.MenuList[shownTab]));
	}

	/// <summary>
	/// The users found; a row's profile (MenuFriendList.onSelect) offers the friend request.
	/// </summary>
	private IEnumerator ShowSearch(GameObject window)
	{
		while (ServerClient.Instance.IsBusy())
		{
			yield return null;
		}
		SetRows(window, "search/scroll/grid", SaveData.friendSearchList, PAGE_SEARCH);
	}

	public void StateToBulkActions()
	{
		bBulkActions = true;
		ResetCheck();
	}

	public void ResetCheck()
	{
		foreach (MenuFriendList notice in rows)
		{
			notice.ResetCheck();
		}
	}

	public void AllRejects()
	{
		if (!bBulkActions)
		{
			return;
		}
		foreach (MenuFriendList notice in rows)
		{
			notice.RejectCheck();
		}
	}

	/// <summary>
	/// The friend list ids of the requests checked for accept and for reject, joined by ','.
	/// </summary>
	public void RequestToAssentsOrRejects()
	{
		if (!bBulkActions)
		{
			return;
		}
		List<int> assents = new List<int>();
		List<int> rejects = new List<int>();
		foreach (MenuFriendList notice in rows)
		{
			SaveData.FriendInfo info = notice.GetFriendInfo();
			if (info == null)
			{
				continue;
			}
			if (notice.IsChecked(true))
			{
				assents.Add(info.FriendListID);
			}
			else if (notice.IsChecked(false))
			{
				rejects.Add(info.FriendListID);
			}
		}
		if (assents.Count == 0 && rejects.Count == 0)
		{
			return;
		}
		// 承認と拒否の申請IDをまとめて送り、フレンド一覧を取り直す
		ServerClient.Instance.Request(ServerClient.SEQ.FRIEND_BULK_ACCEPT_DECLINE, assents, rejects);
		RequestFriendList();
		bBulkActions = false;
	}
}
