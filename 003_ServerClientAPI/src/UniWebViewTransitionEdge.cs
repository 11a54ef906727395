using UnityEngine;

/// <summary>
/// Transition edge used in show/hide method in UniWebView.
/// </summary>
public enum UniWebViewTransitionEdge {
	None,
	Top,
	Left,
	Bottom,
	Right,
}
