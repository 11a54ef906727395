using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A web page inside a popup. On this machine the page opens through Application.OpenURL (the
/// headers set with AddHeader stay with the controller). A link of the game's own scheme in the page
/// comes back through UrlSchemeAction, which hands it to callback(action, menu id, param).
/// </summary>
public class WebViewController : MonoBehaviour
{
	public delegate void callbackWebView(string msg, int id, int param);

	// 表示中のウェブビュー
	private static WebViewController current = null;

	public callbackWebView callback = null;
	public bool useUniWebview = false;
	/// <summary>
	/// Runs when the page is closed (the popup closes itself through it).
	/// </summary>
	public event Func<bool> OnClose;

	private Dictionary<string, string> headers = new Dictionary<string, string>();

	public void ClearHeader()
	{
		headers.Clear();
	}

	public void AddHeader(string key, string value)
	{
		headers[key] = value;
	}

	public void LoadUrl(string url)
	{
		current = this;
		Application.OpenURL(url);
	}

	public void SetVisibility(bool visible)
	{
		if (!visible && current == this)
		{
			current = null;
		}
	}

	/// <summary>
	/// The page's close button.
	/// </summary>
	public void Close()
	{
		SetVisibility(false);
		if (OnClose != null)
		{
			OnClose();
		}
	}

	/// <summary>
	/// A link of the game's scheme: param is "menu id" or "menu id,param"; the open web view's
	/// callback gets it, or the home screen's when none is open.
	/// </summary>
	public static void UrlSchemeAction(string action, string param)
	{
		int id = -1;
		int value = 0;
		string[] args = (param ?? string.Empty).Split(',');
		if (args.Length > 0)
		{
			int.TryParse(args[0], out id);
		}
		if (args.Length > 1)
		{
			int.TryParse(args[1], out value);
		}
		callbackWebView cb = current != null && current.callback != null ? current.callback : null;
		if (cb == null && Menu.MenuSubRoot != null)
		{
			cb = MenuHomeRoot.webViewCallback;
		}
		if (cb != null)
		{
			cb(action, id, value);
		}
	}

	void OnDestroy()
	{
		if (current == this)
		{
			current = null;
		}
	}
}
