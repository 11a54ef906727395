/*
 * A TraversedOverCount buff whose action breaks every traversed block, asks the gem manager to use
 * the default drop rate once, and returns the game to block checking.
 */
using UnityEngine;
using System.Collections.Generic;

public class GemBreak : TraversedOverCount
{
    protected override string PaneName
    {
        get { return "GemBreak"; }
    }
    
	public override string GetPopupMessage()
	{
		// The gem's name is looked up by the message key "gem_" plus the element's suffix.
		return string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("game", "popup_gem_break"), RemainTurn, SingletonMonoBehaviour<MessageData>.Instance.Get("game", "gem_" + TargetElement.Suffix()), TargetCount);
	}

	protected override void TraversedAction(List<BlockObject> traversedBlocks)
	{
		foreach(BlockObject block in traversedBlocks)
		{
			FieldAction.GemBreak(block);
		}
		SingletonMonoBehaviour<GameFieldGemManager>.Instance.DropDefaultRateOnce = true;
		SingletonMonoBehaviour<GameFieldObject>.Instance.GameStatus = GameFieldObject.GAME_STATUS.BLOCK_CHECK_TO_INPUT;
	}
}
