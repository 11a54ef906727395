using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root of the friend screens. On the notice list it runs the bulk answer: StateToBulkActions
/// starts it, each notice (MenuFriendList) is then checked for accept or reject, ResetCheck clears
/// the checks, AllRejects checks every notice for reject and RequestToAssentsOrRejects sends them.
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

	private bool bBulkActions = false;

	private MenuFriendList[] Notices()
	{
		return GetComponentsInChildren<MenuFriendList>();
	}

	public void StateToBulkActions()
	{
		bBulkActions = true;
		ResetCheck();
	}

	public void ResetCheck()
	{
		foreach (MenuFriendList notice in Notices())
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
		foreach (MenuFriendList notice in Notices())
		{
			notice.RejectCheck();
		}
	}

	/// <summary>
	/// The friend list ids of the notices checked for accept and for reject, joined by ','.
	/// </summary>
	public void RequestToAssentsOrRejects()
	{
		if (!bBulkActions)
		{
			return;
		}
		List<int> assents = new List<int>();
		List<int> rejects = new List<int>();
		foreach (MenuFriendList notice in Notices())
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
		ServerClient.Instance.Request(ServerClient.SEQ.FRIEND_LIST);
		bBulkActions = false;
		ResetCheck();
	}
}
