/*
 * Displays one entry in the present box: its subject, message, item icon and a countdown to
 * expiry. Initialize stores the present and the click callback, reuses or creates the item icon,
 * chooses which labels the blinking notice cycles through, and restarts UpdateTimer to run every 5
 * seconds. The OK button passes the present and this object to the callback. Repeat clicks are
 * blocked except for mail presents.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class present_list : MonoBehaviour
{
	/// <summary>
	/// A present that expires within this many days has the limit label added to the blink cycle.
	/// </summary>
	const int _maxdays = 90;

	[SerializeField]
	UILabel title;
	[SerializeField]
	BlinkingObject _blinkingNotice;
	[SerializeField]
	UILabel _lblDesc;
	[SerializeField]
	UILabel _lblLimit;
	[SerializeField]
	GameObject iconParent;
	[SerializeField]
	GameObject simpleItemForMenu;

	ServerClientAPI.ResponseData.PresentBoxList present;
	Action<ServerClientAPI.ResponseData.PresentBoxList, GameObject> callback;
	bool isClicked;

	public void Initialize(ServerClientAPI.ResponseData.PresentBoxList present, Action<ServerClientAPI.ResponseData.PresentBoxList, GameObject> callback)
	{
		this.present = present;
		this.callback = callback;

		title.text = present.present_subject;

		_lblDesc.text = MenuUtil.ReplaceTagToBR(present.present_message);

		SimpleItemForMenu item = null;
		// The first existing icon child is reused, so calling Initialize again on a reused row
		// does not add more icons.
		if (0 < iconParent.transform.GetChildCount())
		{
			item = iconParent.transform.GetChild(0).GetComponent<SimpleItemForMenu>();
		}
		else
		{
			item = NGUITools.AddChild(iconParent, simpleItemForMenu).GetComponent<SimpleItemForMenu>();
		}
		item.initItemWithPresentInfo(present);
		isClicked = false;

		if ((bool)_blinkingNotice)
		{
			DateTime expired = ServerClient.Instance.GetDateTime(present.expired_at);
			var diff = expired - DateTime.UtcNow;
			// For example, a present expiring in 30 days blinks both the description and the
			// limit, while one expiring in 120 days blinks only the description.
			_blinkingNotice.list = diff.Days <= _maxdays ? new List<UIWidget>() { _lblDesc, _lblLimit } : new List<UIWidget>() { _lblDesc }; ;
		}

		// Any earlier timer is cancelled so that UpdateTimer never runs twice over on the same
		// row.
		if (IsInvoking())
		{
			CancelInvoke();
		}
		InvokeRepeating("UpdateTimer", 0.0f, 5.0f);
	}

	public void ResetInvoke()
	{
		// The timer is restarted only if it was already running. The blink then restarts at index
		// 1 with only the first widget visible.
		if (IsInvoking())
		{
			CancelInvoke();
			InvokeRepeating("UpdateTimer", 0.0f, 5.0f);
			_blinkingNotice.currentIndex = 1;
			_blinkingNotice.tween.ResetToBeginning();
			for (int i = 0; i < _blinkingNotice.list.Count; i++)
			{
				_blinkingNotice.list[i].gameObject.SetActive(i == 0);
			}
		}
	}

	protected virtual void UpdateTimer()
	{
		if (!gameObject || present == null)
		{
			return;
		}
		DateTime datetime = ServerClient.Instance.GetDateTime(present.expired_at);
		var diff = datetime - System.DateTime.UtcNow;
		if ((bool)_lblLimit)
		{
			MessageData msgData = MessageData.Instance;
			// The largest non-zero unit is shown. For example, 2 days 5 hours shows 2 days, and 30
			// seconds shows 1 minute because of the Max(1, ...).
			if (0 < diff.Days)
			{
				_lblLimit.text = msgData.Get("menu", "mission_receive_limit") + string.Format(msgData.Get("menu", "dc_sale_days"), diff.Days);
			}
			else if (0 < diff.Hours)
			{
				_lblLimit.text = msgData.Get("menu", "mission_receive_limit") + string.Format(msgData.Get("menu", "dc_sale_hours"), diff.Hours);
			}
			else if (0 < diff.Ticks)
			{
				_lblLimit.text = msgData.Get("menu", "mission_receive_limit") + string.Format(msgData.Get("menu", "dc_sale_minutes"), Mathf.Max(1, diff.Minutes));
			}
			else
			{
				// Once the present has expired, the limit label is dropped from the blink list and
				// hidden.
				if ((bool)_blinkingNotice)
				{
					_blinkingNotice.list.Clear();
					_blinkingNotice.list = new List<UIWidget>() { _lblDesc };
					_lblLimit.gameObject.SetActive(false);
				}
			}
		}
	}

	public void OnClickOkButton()
	{
		if (isClicked)
		{
			return;
		}

		// Non-mail presents lock further clicks, while mail can be opened again.
		if (present.GetPresentCategory() != Constant.PresentBox.PresentCategory.MAIL)
		{
			isClicked = true;
		}

		callback.Call(present, gameObject);
	}
}
