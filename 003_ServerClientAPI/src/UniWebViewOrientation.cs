/// <summary>
/// Orientation of the webview.
/// </summary>
public enum UniWebViewOrientation {
	Portrait,
	LandScape,
}
