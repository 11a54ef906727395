using UnityEngine;

/// <summary>
/// A group of buttons reporting through one callback: a click on the idx-th UIButton under this
/// object (in hierarchy order) calls callBack(idx, callBackParam). enableBack(idx) makes the back key
/// (Escape) click button idx.
/// </summary>
public class ButtonsObject : MonoBehaviour
{
	public delegate void callbackButton(int idx, int param);

	public callbackButton callBack = null;
	public int callBackParam = 0;

	private int backIndex = -1;

	void Start()
	{
		UIButton[] buttons = GetComponentsInChildren<UIButton>(true);
		for (int i = 0; i < buttons.Length; i++)
		{
			int idx = i;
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
