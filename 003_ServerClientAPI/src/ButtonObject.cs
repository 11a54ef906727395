using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's button. A click (NGUI's OnClick, or onButton) calls callBack with the button's index
/// (0) and callBackParam; a press held for LONG_TAP_TIME calls callBackTap instead. While a lock is
/// on, the button ignores both unless LockEnable is cleared. enableBack makes the device's back key
/// (Escape) click the button.
/// </summary>
public class ButtonObject : MonoBehaviour
{
	public delegate void callbackButton(int idx, int param);

	/// <summary>
	/// Locks every ButtonObject while an event scene runs.
	/// </summary>
	public static bool ButtonLock = false;
	/// <summary>
	/// Locks every ButtonObject during a scene or screen change.
	/// </summary>
	public static bool ButtonLockScene = false;
	/// <summary>
	/// Locks every ButtonObject while a map event plays.
	/// </summary>
	public static bool ButtonLockEvent = false;

	// 長押しとみなす時間(秒)
	private const float LONG_TAP_TIME = 0.5f;

	// 戻るキーで押されるボタン(最後に登録されたものが優先)
	private static List<ButtonObject> backButtons = new List<ButtonObject>();
	private static int backFrame = -1;

	public callbackButton callBack = null;
	public callbackButton callBackTap = null;
	public int callBackParam = 0;
	/// <summary>
	/// When false the button works through the locks (a maintenance popup's close button).
	/// </summary>
	public bool LockEnable = true;

	private bool bOn = false;
	private bool bPress = false;
	private bool bTapDone = false;
	private float pressTime = 0f;

	public static bool IsLock()
	{
		return ButtonLock || ButtonLockScene || ButtonLockEvent;
	}

	/// <summary>
	/// True once after each click, for screens that poll the button in Update.
	/// </summary>
	public bool IsOn()
	{
		bool on = bOn;
		bOn = false;
		return on;
	}

	public void onButton()
	{
		if (LockEnable && IsLock())
		{
			return;
		}
		bOn = true;
		if (callBack != null)
		{
			callBack(0, callBackParam);
		}
	}

	/// <summary>
	/// Starts a press; the long tap fires from Update once the press has been held long enough.
	/// </summary>
	public void onTap()
	{
		bPress = true;
		bTapDone = false;
		pressTime = 0f;
	}

	public void enableBack()
	{
		backButtons.Remove(this);
		backButtons.Add(this);
	}

	public void disableBack()
	{
		backButtons.Remove(this);
	}

	void OnClick()
	{
		// 長押しが成立した押下は通常のタップにしない
		if (bTapDone)
		{
			bTapDone = false;
			return;
		}
		onButton();
	}

	void OnPress(bool pressed)
	{
		if (pressed)
		{
			onTap();
		}
		else
		{
			bPress = false;
		}
	}

	void Update()
	{
		if (bPress && !bTapDone)
		{
			pressTime += Time.deltaTime;
			if (pressTime >= LONG_TAP_TIME)
			{
				bTapDone = true;
				if (callBackTap != null && !(LockEnable && IsLock()))
				{
					callBackTap(0, callBackParam);
				}
			}
		}

		// 戻るキー: 有効な最後のボタンだけが1フレームに1度押される
		if (backFrame != Time.frameCount && Input.GetKeyDown(KeyCode.Escape))
		{
			backButtons.RemoveAll(b => b == null);
			ButtonObject target = backButtons.FindLast(b => b.gameObject.activeInHierarchy);
			if (target == this)
			{
				backFrame = Time.frameCount;
				onButton();
			}
		}
	}

	void OnDestroy()
	{
		backButtons.Remove(this);
	}
}
