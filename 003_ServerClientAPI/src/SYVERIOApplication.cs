using UnityEngine;

/// <summary>
/// Opens pages outside the game, in the device's browser.
/// </summary>
public static class SYVERIOApplication
{
	public static void OpenURL(string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			return;
		}
		Application.OpenURL(url);
	}
}
