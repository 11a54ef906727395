// Stands in for NGUI.
using UnityEngine;

/// <summary>
/// The top of a UI tree, with the screen size the UI is laid out for.
/// </summary>
public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280;
	public int manualHeight = 720;
}
