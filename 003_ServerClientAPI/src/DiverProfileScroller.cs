using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The side scroll of the diver profile popup ("menu_sub_root/scroll_side"): a flick sideways on it
/// shows the profile of the previous or next diver of its list in the open profile window. The Set*
/// calls say which diver is shown and what the list's numbers are (the player's diver indices, a
/// friend's party slots, friends, notices, or master diver ids).
/// </summary>
public class DiverProfileScroller : MonoBehaviour
{
	// 一覧送りとみなす横移動量
	private const float FLICK_DISTANCE = 100f;

	private List<int> list = new List<int>();
	private int current = -1;
	private Func<int, SaveData.DiverInfo> diverInfo = SaveData.GetDiverInfoIndex;
	private GameObject child = null;
	private MenuPopup popup = null;
	private DiverProfileWindow.callbackProfile callback = null;
	private bool bScroll = true;
	private bool bPress = false;
	private float dragX = 0f;

	public bool IsSpecialForGachaProbability = false;

	public void CreateList(List<int> list, List<int> subList = null)
	{
		this.list = list != null ? new List<int>(list) : new List<int>();
		current = this.list.Count > 0 ? 0 : -1;
		bScroll = true;
	}

	public void SetChildObject(GameObject prefab, GameObject child)
	{
		this.child = child;
	}

	public void SetCallback(DiverProfileWindow.callbackProfile callback, int param)
	{
		this.callback = callback;
	}

	private void Select(int number, MenuPopup popup, Func<int, SaveData.DiverInfo> info)
	{
		this.popup = popup;
		diverInfo = info;
		current = list.IndexOf(number);
		if (popup != null && popup.Object != null)
		{
			child = popup.Object;
		}
	}

	public void SetDiverIndex(int diverIndex, MenuPopup popup, int curMenuID = -1)
	{
		Select(diverIndex, popup, SaveData.GetDiverInfoIndex);
	}

	public void SetDiverInfoSelect(int diverIndex, int partyIndex, int memberIndex)
	{
		Select(diverIndex, null, SaveData.GetDiverInfoIndex);
	}

	public void SetDiverID(int diverID, MenuPopup popup, bool hideSound = false)
	{
		Select(diverID, popup, MasterDiver);
	}

	public void SetDiverIDForGachaProbability(SaveData.DiverInfo info, MenuPopup popup)
	{
		Select(info.DiverID, popup, MasterDiver);
	}

	public void SetFriendPartyID(int slot, MenuPopup popup)
	{
		Select(slot, popup, i => SaveData.friendPartySets[i]);
	}

	public void SetFriendID(int friendIndex, MenuPopup popup)
	{
		Select(friendIndex, popup, i => FriendDiver(SaveData.Data.friendList[i]));
	}

	public void SetFriendNoticeID(int noticeIndex, MenuPopup popup)
	{
		Select(noticeIndex, popup, i => FriendDiver(SaveData.Data.noticeList[i]));
	}

	private static SaveData.DiverInfo MasterDiver(int diverID)
	{
		SaveData.DiverInfo info = new SaveData.DiverInfo();
		info.DiverID = diverID;
		info.Level = 1;
		return info;
	}

	private static SaveData.DiverInfo FriendDiver(SaveData.FriendInfo friend)
	{
		SaveData.DiverInfo info = new SaveData.DiverInfo();
		info.DiverID = friend.DiverID;
		info.InventoryDID = friend.InventoryDID;
		info.Level = friend.Level;
		info.SkillLevel = friend.SkillLevel;
		return info;
	}

	public int GetCurrentListIndex()
	{
		return current;
	}

	public void EnableScroll()
	{
		bScroll = true;
	}

	public void DisableScroll()
	{
		bScroll = false;
	}

	public void Close()
	{
		list.Clear();
		current = -1;
		child = null;
		popup = null;
		callback = null;
	}

	/// <summary>
	/// Closes the profile window the scroll shows and forgets the list.
	/// </summary>
	public void DestroyObject()
	{
		if (child != null)
		{
			Destroy(child);
		}
		Close();
	}

	/// <summary>
	/// Shows the diver dir places on in the list (the list goes round).
	/// </summary>
	public void Move(int dir)
	{
		if (!bScroll || list.Count < 2 || current < 0 || child == null)
		{
			return;
		}
		current = (current + dir + list.Count) % list.Count;
		SaveData.DiverInfo info = diverInfo(list[current]);
		DiversData.DiverData data;
		if (info == null || !SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.TryGetValue(info.DiverID, out data))
		{
			return;
		}
		DiverProfileWindow window = child.GetComponent<DiverProfileWindow>();
		if (window == null)
		{
			return;
		}
		window.initWithDiverProfile(window.makeDiverProfileWithDiverInfoData(info, data));
		if (callback != null)
		{
			window.callBack = callback;
		}
	}

	void OnPress(bool pressed)
	{
		if (pressed)
		{
			bPress = true;
			dragX = 0f;
			return;
		}
		if (!bPress)
		{
			return;
		}
		bPress = false;
		if (dragX <= -FLICK_DISTANCE)
		{
			Move(1);
		}
		else if (dragX >= FLICK_DISTANCE)
		{
			Move(-1);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (bPress)
		{
			dragX += delta.x;
		}
	}
}
