using UnityEngine;

/// <summary>
/// Joins an event prefab to whoever opened it: callBackStart(callBackStringParam) starts the
/// prefab's event when it starts, and the prefab calls callBack(callBackParam) when it is done.
/// </summary>
public class EventObject : MonoBehaviour
{
	public delegate void callbackEvent(int param);
	public delegate void callbackEventStart(string param);

	public callbackEvent callBack = null;
	public int callBackParam = 0;
	public callbackEventStart callBackStart = null;
	public string callBackStringParam = null;

	void Start()
	{
		if (callBackStart != null)
		{
			callBackStart(callBackStringParam);
		}
	}
}
