/*
 * Abstract base for buffs that act when the board holds a connected group of same-element blocks
 * of at least TargetCount. While the buff is active and the game is in INPUT status, Update scans
 * the whole board and finds each connected group of normal blocks that match TargetElement, or of
 * any element when TargetElement is ANY. It passes the blocks of each large enough group to the
 * subclass's TraversedAction. Subclasses supply PaneName and the action; this class handles the
 * buff pane, the turn display, and saving TargetElement and TargetCount as tagged genericData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 指定数以上のブロック接続時にアクションを発生するバフ
/// 可読性向上クラスです。
/// </summary>
public abstract class TraversedOverCount : FieldBuff
{
	/// <summary>
	/// The name GetBuffPane uses to find the subclass's own pane.
	/// </summary>
	protected abstract string PaneName { get; }

	/// <summary>
	/// 「ブロックシャッフル」「ロック」のような影響を与えるブロックがクリアできるかどうかのリスト
	/// </summary>
	protected abstract void TraversedAction(List<BlockObject> traversedBlocks);


    /// ターゲット要素
    public ELEMENT TargetElement { get; set; }

    /// <summary>
    /// ターゲットカウント数
    /// </summary>
	public int TargetCount { get; set; }

	public override FieldBuffPanePartsBase GetBuffPane()
	{
		return SingletonMonoBehaviour<FieldBuffPane>.Instance.GetBuffPane(PaneName);
	}

	protected override void RemoveBuff()
	{
		FieldBuffPanePartsBase faBpp = GetBuffPane();
        SingletonMonoBehaviour<FieldBuffPane>.Instance.SetPaneActive(faBpp, false);
	}

	protected override void SetBuff()
	{
		FieldBuffPanePartsBase faBpp = GetBuffPane();
        SingletonMonoBehaviour<FieldBuffPane>.Instance.SetPaneActive(faBpp, true);
        faBpp.SetTurn(remainTurn, setTurn);

		// Only a GemColorPane is tinted with the target element's colour; other pane types keep
		// their look.
		GemColorPane gemColorPane = faBpp as GemColorPane;
		if(gemColorPane != null)
		{ 
			gemColorPane.ChangeUIColor(ElementUtil.GetElementColor(TargetElement));
		}
		
	}
	
    public override void Update()
    {
		if(!IsBuffActivate) {
			return;
		}

        GameFieldObject gmo = GameFieldObject.Instance;
        GameFieldGemManager gm = gmo.GemManager;

		if(gmo.GameStatus != GameFieldObject.GAME_STATUS.INPUT) {
			return;
		}

		ActionIfTraversedOverCount();
    }

	/// <summary>
	/// 指定数以上のブロック接続時にアクションを発生する
	/// </summary>
	protected void ActionIfTraversedOverCount()
	{
        GameFieldObject gmo = GameFieldObject.Instance;
		GameFieldGemManager gm = gmo.GemManager;
		
		List<int> linkPosXY = new List<int>();
		List<int> foundPosXYList = new List<int>();
		
		// ブロック移動やロックなどの影響を受けてない状態の盤面(adjacent含む更新済み)
		gm.TraverseContainMulti(false);
		// Find flags are cleared before the scan, and again after it, so searches before and after
		// this one do not see stale marks.
		gm.ClearFindFlag();
		
		BlockObject block;
		var fieldBlocks = gm.fieldBlocks;
		var fieldwide = fieldBlocks.GetLength(0);
		var fieldhigh = fieldBlocks.GetLength(1);
		for (int k = 0; k < fieldwide; k++)
		{
			for (int j = 0; j < fieldhigh; j++)
			{
				block = fieldBlocks[k, j];
				
				// Only normal-element blocks start or join a search.
				if(!ElementUtil.IsNormal(block.element))
					continue;
					
				// Positions already found in a searched group are skipped, so each group
				// triggers the action only once.
				if(foundPosXYList.Contains(block.PackedXY()) || (TargetElement != ELEMENT.ANY && block.element != TargetElement))
					continue;
					
				// 一致するブロック抽出
				linkPosXY.Clear();
				// linkPosXY receives the packed positions of every same-element block connected to
				// this one, including the block itself.
				gm.TraverseSameBlock(ref linkPosXY, block.GetX(), block.GetY(), block.element, false);
				foundPosXYList.AddRange(linkPosXY);

				// For example, with TargetCount 5, a group of 4 is skipped, while a group of 6
				// triggers the action with those blocks whose Y is below 8. The action can fire
				// once for each qualifying group in a scan.
				if (linkPosXY.Count >= TargetCount) {
					List<BlockObject> traversedBlocks = new List<BlockObject> ();
					traversedBlocks.AddRange (gm.fieldBlocks.Cast<BlockObject> ()
						.Where (x => x.GetY () < 8) //天井は含まれない・・・？
						.Where (i => linkPosXY.Contains (i.PackedXY ())));
                    TraversedAction(traversedBlocks);
				}
			}
		}
		gm.ClearFindFlag();
	}

	public override void TurnCount()
	{
		base.TurnCount();
		
		FieldBuffPanePartsBase fbpp = GetBuffPane();
		fbpp.SetTurn(remainTurn, setTurn);
	}
	
	#region 中断データ

    public override void Resume(SuspendData data)
    {
        base.Resume(data);
		TargetElement = (ELEMENT)StringParser.String2Int(StringParser.Parse(data.genericData, "targetElement"));
		TargetCount = StringParser.String2Int(StringParser.Parse(data.genericData, "targetCount"));
		
        // The pane is shown again only while turns remain.
        if (data.remainTurn > 0) {
            this.SetBuff();
        }
    }

    public override SuspendData Suspend()
    {
        SuspendData data = base.Suspend();
        // For example, element value 2 and count 5 give "[targetElement:2][targetCount:5]". This
        // overwrites the base genericData, and subclasses such as GemLock append their own tags.
        data.genericData = string.Format("[targetElement:{0}]", (int)TargetElement) 
		+ string.Format("[targetCount:{0}]", TargetCount);
        return data;
    }
	#endregion
}
