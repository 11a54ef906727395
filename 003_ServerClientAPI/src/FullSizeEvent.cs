using System;
using UnityEngine;

/// <summary>
/// The full-size event scene. Its animation calls Cal01State03 and Cal02State03 when the left and
/// the right character leave, and these hand over to the callbacks the event manager set.
/// </summary>
public class FullSizeEvent : MonoBehaviour
{
	public Action cal01state03Callback = null;
	public Action cal02state03Callback = null;

	void Cal01State03()
	{
		if (cal01state03Callback != null)
		{
			cal01state03Callback();
		}
	}

	void Cal02State03()
	{
		if (cal02state03Callback != null)
		{
			cal02state03Callback();
		}
	}
}
