/*
 * A buff pane whose rate arrow sprite points up or down.
 */
using UnityEngine;

public class RateChangePaneBase : FieldBuffPanePartsBase
{
	[SerializeField]
	private UISprite rateArrow;

	public enum ArrowDirection
	{
		Up,
		Down,
	}

	public void SetRateArrowDirection(ArrowDirection dir)
	{
		switch(dir)
		{
		case ArrowDirection.Up:
			rateArrow.spriteName = "arrow";
			break;
		case ArrowDirection.Down:
			rateArrow.spriteName = "arrow_down";
			break;
		}
	}

	/// <summary>
	/// true maps to Up and false to Down; e.g. DamageRateChange passes Rate &gt;= 100.
	/// </summary>
	public void SetRateArrowDirection(bool isUp)
	{
		ArrowDirection dir = isUp ? ArrowDirection.Up : ArrowDirection.Down;
		SetRateArrowDirection(dir);
	}
}
