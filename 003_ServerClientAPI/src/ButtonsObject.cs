using UnityEngine;

/// <summary>
/// A group of buttons reporting through one callback: a click on the idx-th UIButton shown under
/// this object when it starts (in hierarchy order, 1 the first) calls callBack(idx, callBackParam).
/// enableBack(idx) makes the back key (Escape) click button idx.
/// </summary>
public class ButtonsObject : MonoBehaviour
{
	public delegate void callbackButton(int idx, int param);

	public callbackButton callBack = null;
	public int callBackParam = 0;

	private int backIndex = -1;

	void Start()
	{
		UIButton[] buttons = GetComponentsInChildren<UIButton>();
		for (int i = 0; i < buttons.Length; i++)
		{
			int idx = i + 1;
			buttons[i].onClick.Add(new EventDelegate(() => onButton(idx)));
		}
	}

	public void onButton(int idx)
	{
		if (ButtonObject.IsLock())
		{
			return;
		}
		if (callBack != null)
		{
			callBack(idx, callBackParam);
		}
	}

	public void enableBack(int idx)
	{
		backIndex = idx;
	}

	public void enableBack()
	{
		enableBack(0);
	}

	public void disableBack()
	{
		backIndex = -1;
	}

	void Update()
	{
		if (backIndex >= 0 && Input.GetKeyDown(KeyCode.Escape))
		{
			onButton(backIndex);
		}
	}
}
