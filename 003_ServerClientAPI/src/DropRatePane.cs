/*
 * Shows the gem drop-rate buff's pane. While the GemDropRateChange buff is active it shows the
 * rate object, arrow, target gem sprite, frame tint and turn count; otherwise it hides the object.
 */
using UnityEngine;

public class DropRatePane : RateChangePaneBase
{	
	[SerializeField]
	private GameObject DropRateObject;
	[SerializeField]
	private UILabel DropRateTurn;
	[SerializeField]
	private UISprite DropRateFrame;
	[SerializeField]
	private UISprite DropRateGem;

	/// <summary>
	/// With bSkipSprite true only the turn text, e.g. "2/3", is refreshed; the arrow, sprite and
	/// tint stay as they were.
	/// </summary>
	public void SetDropRateUI(bool isUp, bool bSkipSprite = false)
	{
		GemDropRateChange buff = FieldBuff.GetInstance<GemDropRateChange>();

		if (buff.IsBuffActivate)
		{
			DropRateObject.SetActive(true);
			if(bSkipSprite == false)
			{
				SetRateArrowDirection(isUp);

				// Only the first target element is shown, so the list must not be empty; an
				// element outside these cases keeps the previous sprite and tint.
				switch (SingletonMonoBehaviour<GameFieldGemManager>.Instance.ColorDropUpTargetElementList[0])
				{
				case ELEMENT.WHITE:
					DropRateGem.spriteName = "h_light";
					DropRateFrame.color = new Color (0.3424f, 0.3451f, 0.3126f);
					break;
				case ELEMENT.RED:
					DropRateGem.spriteName = "h_red";
					DropRateFrame.color = new Color (0.505f, 0.2257f, 0.2693f);
					break;
				case ELEMENT.BLUE:
					DropRateGem.spriteName = "h_blue";
					DropRateFrame.color = new Color (0.2532f, 0.2857f, 0.4611f);
					break;
				case ELEMENT.GREEN:
					DropRateGem.spriteName = "h_green";
					DropRateFrame.color = new Color (0.2726f, 0.4622f, 0.2652f);
					break;
				case ELEMENT.PURPLE:
					DropRateGem.spriteName = "h_dark";
					DropRateFrame.color = new Color (0.3973f, 0.1037f, 0.499f);
					break;
				case ELEMENT.LIFE:
					DropRateGem.spriteName = "h_life_p";
					DropRateFrame.color = new Color (0.4434f, 0.4731f, 0.0835f);
					break;
				}
			}

			DropRateTurn.text = buff.RemainTurn + "/" + buff.MaxTurn;
		}
		else
		{
			InactiveDropRateUI();
		}
	}
	
	private void InactiveDropRateUI()
	{
		DropRateObject.SetActive(false);
	}
}
