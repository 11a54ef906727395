// Stands in for the UniPasteBoard clipboard plug-in: the clipboard is kept in memory, for this
// program alone.
public static class UniPasteBoard
{
	static string clipBoard = string.Empty;

	public static void SetClipBoardString(string text) { clipBoard = text; }

	public static string GetClipBoardString() { return clipBoard; }
}
