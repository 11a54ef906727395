// Stands in for NGUI.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A checkbox: a click turns it over and a change runs the onChange list. Toggles sharing a
/// non-zero group are radio buttons: turning one on turns the others off.
/// </summary>
public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();

	/// <summary>
	/// The toggle whose onChange list is running.
	/// </summary>
	public static UIToggle current;

	public int group = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mIsActive;

	public bool value
	{
		get { return mIsActive; }
		set
		{
			if (mIsActive == value) return;
			if (value && group != 0)
			{
				foreach (UIToggle other in list.ToArray())
					if (other != this && other.group == group) other.value = false;
			}
			mIsActive = value;
			UIToggle before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}

	void OnEnable() { list.Add(this); }

	void OnDisable() { list.Remove(this); }

	/// <summary>
	/// A click turns the toggle over; one of a group only turns on.
	/// </summary>
	void OnClick()
	{
		if (!enabled) return;
		value = group != 0 ? true : !value;
	}
}
