using UnityEngine;

/// <summary>
/// A switch that is tapped or flicked. On release it calls callBack(dir, callBackParam, time): dir is
/// the sign of the drag along x (0 for a tap), time how long it was held. IsTap is true while it is
/// held, GetDir the drag so far.
/// </summary>
public class FlickButtonObject : MonoBehaviour
{
	public delegate void callbackFlick(int dir, int param, float time);

	public static bool ButtonLock = false;
	public static bool ButtonLockScene = false;

	public callbackFlick callBack = null;
	public int callBackParam = 0;

	private bool bPress = false;
	private float dragX = 0f;
	private float pressTime = 0f;

	public bool IsTap()
	{
		return bPress;
	}

	public float GetDir()
	{
		return dragX;
	}

	void OnPress(bool pressed)
	{
		if (pressed)
		{
			if (ButtonLock || ButtonLockScene)
			{
				return;
			}
			bPress = true;
			dragX = 0f;
			pressTime = 0f;
		}
		else if (bPress)
		{
			bPress = false;
			if (callBack != null)
			{
				int dir = dragX > 0f ? 1 : (dragX < 0f ? -1 : 0);
				callBack(dir, callBackParam, pressTime);
			}
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (bPress)
		{
			dragX += delta.x;
		}
	}

	void Update()
	{
		if (bPress)
		{
			pressTime += Time.deltaTime;
		}
	}
}
