/*
 * A field buff that, while active, breaks the gems next to each selected block in the enabled
 * directions and shows arrow effects over the selection. UpdateEffect keeps one effect object per
 * selected block, keyed by packed coordinate, and lights each arrow that points at a neighbour
 * which would be broken. Invoke performs the breaks and then destroys the effects of the blocks it
 * used. The four direction flags are saved and restored as comma-separated text through Suspend
 * and Resume.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BreakAround : FieldBuff
{
	public bool BreakLeft { get; set; }
	public bool BreakRight { get; set; }
	public bool BreakUp { get; set; }
	public bool BreakDown { get; set; }

	public override void Resume(FieldBuff.SuspendData data)
	{
		base.Resume(data);

		// Flags are parsed only for a buff with turns left, in the order left, right, up, down
		// that Suspend writes, e.g. "True,False,False,True". An expired buff is restored without
		// showing its pane.
		if(data.remainTurn > 0 && !string.IsNullOrEmpty(data.genericData))
		{
			string[] genericData = data.genericData.Split(',');
			
			BreakLeft  = bool.Parse(genericData[0]);
			BreakRight = bool.Parse(genericData[1]);
			BreakUp    = bool.Parse(genericData[2]);
			BreakDown  = bool.Parse(genericData[3]);
			
			SetBuff();
		}
	}
	
	public override FieldBuff.SuspendData Suspend()
	{
		FieldBuff.SuspendData data = base.Suspend();
		data.genericData = string.Format("{0},{1},{2},{3}", BreakLeft, BreakRight, BreakUp, BreakDown);
		return data;
	}

	private GameObject effectPref = new LazyLoadedGameObject("BreakAround");
	// [座標,Effect]
	private Dictionary<int, GameObject> effects = new Dictionary<int, GameObject>();

	/// <summary>
	/// Neighbour blocks already given a lit arrow in the current UpdateEffect pass; it is cleared
	/// at the start of each pass.
	/// </summary>
	private List<BlockObject> targetList = new List<BlockObject>();

	public enum Direction
	{
		Left,
		Right,
		Up,
		Down,
	}

	protected override void RemoveBuff ()
	{
		FieldBuffPanePartsBase pane = GetBuffPane();
		SingletonMonoBehaviour<FieldBuffPane>.Instance.SetPaneActive(pane, false);
	}

	protected override void SetBuff ()
	{
		SetBuffPane();
	}

	public void Invoke()
	{
		GameFieldObject field = SingletonMonoBehaviour<GameFieldObject>.Instance;

		// Up is y + 1 and down is y - 1; e.g. a selection at (3,4) with BreakLeft and BreakUp set
		// tries (2,4) and (3,5).
		var selectedPoints = field.selectedBlocks.Select(b => new { x = b.GetX(), y = b.GetY() });
		foreach(var point in selectedPoints)
		{
			if(BreakLeft)
			{
				BreakGemIfBreakable(point.x - 1, point.y);
			}
			if(BreakRight)
			{
				BreakGemIfBreakable(point.x + 1, point.y);
			}
			if(BreakUp)
			{
				BreakGemIfBreakable(point.x, point.y + 1);
			}
			if(BreakDown)
			{
				BreakGemIfBreakable(point.x, point.y - 1);
			}
		}
		// Effects are removed only after every break is done, by each selected block's packed key.
		foreach(var block in field.selectedBlocks)
		{
			DestroyEffect(block.PackedXY());
		}
	}

	public override void TurnCount()
	{
		base.TurnCount();

		// base.TurnCount may already have deactivated the buff and hidden the pane; the label is
		// still written, showing 0 remaining when the count runs out.
		BreakAroundPane pane = GetBuffPane() as BreakAroundPane;
		pane.SetTurn(remainTurn, setTurn);
	}

	private void BreakGemIfBreakable(int x, int y)
	{
		GameFieldObject field = SingletonMonoBehaviour<GameFieldObject>.Instance;

		// Cells off the field or that are themselves selected are skipped, so one selected block's
		// arrow never breaks another selected block.
		if(field.IsRange (x, y, false) == false)	return ;
		if(true == field.selectedBlocks.Any(b => b.GetX() == x && b.GetY() == y))	return ;

		GameFieldGemManager manager = SingletonMonoBehaviour<GameFieldGemManager>.Instance;
		manager.BreakGem(x, y, true);
		manager.ReleaseBlockObject(x, y);
	}

	private void DestroyEffect(int packedXY)
	{
		if(effects.ContainsKey(packedXY))
		{
			GameObject.Destroy(effects[packedXY]);
			effects.Remove(packedXY);
		}
	}

	private void SetEffectActive(int x, int y, bool active, GameObject effect, Direction dir)
	{
		GameObject edgeObj = null;
		// The coordinate is moved to the neighbour in the given direction, and the matching edge
		// child of the effect's BreakAroundParts is chosen.
		switch(dir)
		{
		case Direction.Left:
			x--;
			edgeObj = effect.GetComponent<BreakAroundParts>().left;
			break;
		case Direction.Right:
			x++;
			edgeObj = effect.GetComponent<BreakAroundParts>().right;
			break;
		case Direction.Up:
			y++;
			edgeObj = effect.GetComponent<BreakAroundParts>().up;
			break;
		case Direction.Down:
			y--;
			edgeObj = effect.GetComponent<BreakAroundParts>().down;
			break;
		}

		GameFieldObject field = SingletonMonoBehaviour<GameFieldObject>.Instance;
		List<BlockObject> selList = SingletonMonoBehaviour<GameFieldObject>.Instance.selList;
		BlockObject[,] fieldBlocks = SingletonMonoBehaviour<GameFieldObject>.Instance.GemManager.fieldBlocks;

		// The range check comes first, so fieldBlocks is never indexed outside the field. The edge
		// shows only when its direction is enabled, the neighbour is unselected and no earlier
		// effect in this pass has claimed it.
		if(active && field.IsRange(x,y,true) && false == selList.Exists(b => b == fieldBlocks[x, y]) && !targetList.Exists(_b => _b == fieldBlocks[x, y]))
		{
			targetList.Add(fieldBlocks[x, y]);
			edgeObj.gameObject.SetActive(active);
		}
		else
		{
			edgeObj.gameObject.SetActive(false);
		}
	}

	public void UpdateEffect()
	{
		GameFieldObject field = SingletonMonoBehaviour<GameFieldObject>.Instance;
		List<BlockObject> selList = SingletonMonoBehaviour<GameFieldObject>.Instance.selList;
		BlockObject[,] fieldBlocks = SingletonMonoBehaviour<GameFieldObject>.Instance.GemManager.fieldBlocks;

		// blocksのblockとblocksResourceのEffectを対応させる
		if(selList.Count > 0)
		{
			foreach(BlockObject block in selList)
			{
				GameObject targetEffect;
				if(effects.TryGetValue(block.PackedXY(), out targetEffect) == false)
				{	// Effect生成
					targetEffect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_OverMask,  effectPref);
					targetEffect.transform.position = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(block.GetX(),block.GetY());
					effects.Add(block.PackedXY(), targetEffect);
				}
			}
		}

		// Stale effects are destroyed in one loop and their keys removed in a second, because
		// removing from a Dictionary while enumerating it with foreach throws.
		var blockPackedXYs = selList.Select<BlockObject, int>(b => b.PackedXY());
		var effectRemovePackedXYs = new List<int>();
		foreach(var effect in effects)
		{
			if(blockPackedXYs.All(i => i != effect.Key))
			{
				GameObject.Destroy(effect.Value);
				effectRemovePackedXYs.Add(effect.Key);
			}
		}
		foreach(var packedXY in effectRemovePackedXYs)
		{
			effects.Remove(packedXY);
		}

		// Claims are rebuilt on each pass; when two selected blocks share an unselected neighbour,
		// the effect reached first in dictionary order shows that arrow and the other hides it.
		targetList.Clear();
		foreach(var effect in effects)
		{
			int x;
			int y;
			BlockObject.UnPackedXY(effect.Key, out x, out y);

			SetEffectActive(x, y, BreakLeft , effect.Value, Direction.Left);
			SetEffectActive(x, y, BreakRight, effect.Value, Direction.Right);
			SetEffectActive(x, y, BreakDown , effect.Value, Direction.Down);
			SetEffectActive(x, y, BreakUp   , effect.Value, Direction.Up);
		}
	}

	private void SetBuffPane()
	{
		// Shows the pane, its remaining/total turns and one arrow per direction, highlighted when
		// that direction is enabled.
		BreakAroundPane pane = GetBuffPane() as BreakAroundPane;
		SingletonMonoBehaviour<FieldBuffPane>.Instance.SetPaneActive(pane, true);
		pane.SetTurn(remainTurn, setTurn);
		pane.SetActiveArrow(Direction.Left,  BreakLeft);
		pane.SetActiveArrow(Direction.Right, BreakRight);
		pane.SetActiveArrow(Direction.Up,    BreakUp);
		pane.SetActiveArrow(Direction.Down,  BreakDown);
	}

	public override FieldBuffPanePartsBase GetBuffPane()
    {
        return SingletonMonoBehaviour<FieldBuffPane>.Instance.GetBuffPane<BreakAroundPane>();
    }

	public override string GetPopupMessage()
	{
		return string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("game", "popup_break_around"), RemainTurn);
	}
}
