/*
 * Pane for the BreakAround buff that tints its four arrow sprites, one per direction, with
 * activeColor when that direction is enabled and with inactiveColor otherwise.
 */
using UnityEngine;

public class BreakAroundPane : FieldBuffPanePartsBase
{
	[SerializeField]
	public UISprite left;
	[SerializeField]
	public UISprite right;
	[SerializeField]
	public UISprite up;
	[SerializeField]
	public UISprite down;

	[SerializeField]
	private Color activeColor = Color.white;
	[SerializeField]
	private Color inactiveColor = Color.gray;

	public void SetActiveArrow(BreakAround.Direction dir, bool active)
	{
		// A direction outside these four cases changes nothing.
		switch(dir)
		{
		case BreakAround.Direction.Left:
			SetColor(left, active);
			break;
		case BreakAround.Direction.Right:
			SetColor(right, active);
			break;
		case BreakAround.Direction.Up:
			SetColor(up, active);
			break;
		case BreakAround.Direction.Down:
			SetColor(down, active);
			break;
		}
	}

	private void SetColor(UISprite sprite, bool active)
	{
		sprite.color = active ? activeColor : inactiveColor;
	}
}
