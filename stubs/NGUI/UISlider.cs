// Stands in for NGUI.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A value from 0 to 1 that the player drags; a change runs the onChange list.
/// </summary>
public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}
