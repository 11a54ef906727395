using UnityEngine;

/// <summary>
/// Reports touches on its object: callBackTouch(touch, drag, callBackParam) on press, on each drag
/// and on release.
/// </summary>
public class TouchInfoObject : MonoBehaviour
{
	public delegate void callbackTouchInfo(bool touch, Vector3 dir, int param);

	public callbackTouchInfo callBackTouch = null;
	public int callBackParam = 0;

	void OnPress(bool pressed)
	{
		if (callBackTouch != null)
		{
			callBackTouch(pressed, Vector3.zero, callBackParam);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (callBackTouch != null)
		{
			callBackTouch(true, new Vector3(delta.x, delta.y, 0f), callBackParam);
		}
	}
}
