/// <summary>
/// Column chain power bonus that matches only GREEN.
/// </summary>
public class DiverPowerUp_VerticalChain_Green : DiverPowerUp_VerticalChain_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.GREEN;
		}
	}
}
