using System;
using UnityEngine;

/// <summary>
/// A text field on a label. A touch (OnClick, or onTouch) opens the keyboard; text typed goes to
/// InputString, cut to MaxText characters, and shows on the label. Close (the keyboard's done) ends
/// the input and calls callBack(InputString, callBackParam).
/// </summary>
public class InputObject : MonoBehaviour
{
	public delegate void callbackInput(string str, int param);

	public callbackInput callBack = null;
	public int callBackParam = 0;
	public Action onFocus = null;

	public int MaxText = 0;
	public TouchScreenKeyboardType keyboardType;
	/// <summary>
	/// When true a touch clears the text before the keyboard opens.
	/// </summary>
	public bool TouchEraseString = false;

	private string inputString = string.Empty;
	private bool bKeyboard = false;
	private bool bEnable = true;

	public string InputString
	{
		get { return inputString; }
		set
		{
			inputString = value;
			if (inputString != null && MaxText > 0 && inputString.Length > MaxText)
			{
				inputString = inputString.Substring(0, MaxText);
			}
			UILabel label = GetComponent<UILabel>();
			if (label != null && bKeyboard)
			{
				label.text = inputString;
			}
		}
	}

	public bool IsShowKeyboard()
	{
		return bKeyboard;
	}

	public void InputEnable()
	{
		bEnable = true;
	}

	public void InputDisable()
	{
		bEnable = false;
		bKeyboard = false;
	}

	public void onTouch()
	{
		if (!bEnable || bKeyboard)
		{
			return;
		}
		if (TouchEraseString)
		{
			inputString = string.Empty;
		}
		bKeyboard = true;
		if (onFocus != null)
		{
			onFocus();
		}
	}

	/// <summary>
	/// Closes the keyboard and hands the text over.
	/// </summary>
	public void Close()
	{
		if (!bKeyboard)
		{
			return;
		}
		bKeyboard = false;
		if (callBack != null)
		{
			callBack(inputString, callBackParam);
		}
	}

	void OnClick()
	{
		onTouch();
	}
}
