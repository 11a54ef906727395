// Stands in for NGUI.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Put on the camera that shows the UI; hands touches to the objects touched as messages
/// (OnClick, OnPress, OnDrag…). Input does nothing here: the code or a test fires events with
/// <see cref="Notify"/>.
/// </summary>
public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> list = new List<UICamera>();

	/// <summary>
	/// The camera of the first enabled UICamera, or null when there is none.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera cam in list)
			{
				if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy)
				{
					Camera c = cam.GetComponent<Camera>();
					if (c != null) return c;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Sends the event to the object: calls each of its components' methods of that name, with
	/// the argument when there is one.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	void OnEnable() { list.Add(this); }

	void OnDisable() { list.Remove(this); }
}
