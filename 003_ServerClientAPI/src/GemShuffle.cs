/*
 * Buff that reshuffles the board whenever a connected group of the target element reaches
 * TargetCount during input; it calls ShuffleDefaultRate with an empty element list and ignores the
 * traversed blocks.
 */
using System.Collections.Generic;

/// <summary>
/// ブロックシャッフルバフ
/// </summary>
public class GemShuffle : TraversedOverCount {

	protected override void TraversedAction(List<BlockObject> traversedBlocks)
	{
		SingletonMonoBehaviour<GameFieldObject>.Instance.ShuffleDefaultRate(new List<ELEMENT>());
	}

	protected override string PaneName { get { return "GemShuffle"; } }

    public override string GetPopupMessage()
    {
		// The format receives remaining turns, the localized gem name and the count.
		string element = SingletonMonoBehaviour<MessageData>.Instance.Get("game", "gem_" + ElementUtil.Suffix(TargetElement));
		return string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("game", "popup_gem_shuffle"), RemainTurn, element, TargetCount);
	}
}
