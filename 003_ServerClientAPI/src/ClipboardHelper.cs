/*
 * Forwards clipboard text writes and reads to UniPasteBoard's SetClipBoardString and
 * GetClipBoardString.
 */
using UnityEngine;

//ã‚¯ãƒªãƒƒãƒ—ãƒœãƒ¼ãƒ‰
public static class ClipboardHelper
{
	public static void SetString(string value){
		UniPasteBoard.SetClipBoardString(value);
	}
	public static string GetString(){
		return UniPasteBoard.GetClipBoardString ();
	}
}
