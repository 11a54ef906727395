// Stands in for NGUI.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a list of callbacks for each event its object gets (OnClick, OnPress).
/// </summary>
public class UIEventTrigger : MonoBehaviour
{
	/// <summary>
	/// The trigger whose callbacks are running.
	/// </summary>
	public static UIEventTrigger current;

	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void Run(List<EventDelegate> list)
	{
		UIEventTrigger before = current;
		current = this;
		EventDelegate.Execute(list);
		current = before;
	}

	void OnPress(bool pressed) { Run(pressed ? onPress : onRelease); }

	void OnClick() { Run(onClick); }
}
