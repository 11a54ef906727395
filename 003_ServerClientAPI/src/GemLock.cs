/*
 * Buff that, during input, locks random blocks taken from a connected group of the target element
 * once that group reaches TargetCount; the group is found by the search in TraversedOverCount.
 * After the first lock in a turn, currentTurnLocked makes later calls return, until TurnCount
 * clears it. Locking also stops once the board holds TargetCountMax locked blocks. LockLevel, the
 * flag and the maximum are appended to the base genericData on suspend and are parsed back before
 * base.Resume runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ブロックLockバフ
/// </summary>
public class GemLock : TraversedOverCount
{
	private bool currentTurnLocked = false;

	public int LockLevel { get; set; }

	public int TargetCountMax { get; set; }

	protected override string PaneName { get { return "GemLock"; } } 

    public override string GetPopupMessage()
    {
		string element = SingletonMonoBehaviour<MessageData>.Instance.Get("game", "gem_" + ElementUtil.Suffix(TargetElement));
		return string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("game", "popup_gem_lock"), RemainTurn, element, TargetCount);
	}

	protected override void TraversedAction(List<BlockObject> traversedBlocks)
	{
		if(currentTurnLocked)
		{
			return;
		}

		int traversedStartTargetIndex = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyAliveList().First();

		var target = traversedBlocks.TakeRandom(TargetCount);
		foreach (var item in target)
		{
			// The board's locked count is checked again before each lock. For example, with
			// TargetCountMax 3 and two blocks already locked, only one more is locked.
			if(SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks.Cast<BlockObject>().Count(b => b.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK)) >= TargetCountMax)
			{
				return;
			}

			FieldAction.GemLock(item, LockLevel);

			currentTurnLocked = true;
		}
	}

    /// <summary>
    /// ターン終了時の処理
    /// </summary>
    public override void TurnCount()
    {
        base.TurnCount();

        currentTurnLocked = false;
    }

    #region 中断データ

    public override SuspendData Suspend()
    {
        SuspendData data = base.Suspend();
        // The text is appended with +=, so the targetElement and targetCount tags written by the
        // base Suspend are kept.
        data.genericData += string.Format("[turn:{0}]", LockLevel) 
            + string.Format("[flag:{0}]", currentTurnLocked) 
            + string.Format("[max:{0}]", TargetCountMax);

        return data;
    }

    public override void Resume(SuspendData data)
    {
        LockLevel = StringParser.String2Int(StringParser.Parse(data.genericData, "turn"));
        TargetCountMax = StringParser.String2Int(StringParser.Parse(data.genericData, "max"));
        // These are restored before base.Resume, which may call SetBuff when turns remain.
        currentTurnLocked = StringParser.String2Flag(StringParser.Parse(data.genericData, "flag"));

        base.Resume(data);
    }
	#endregion

}
