/// <summary>
/// Column chain power bonus that matches only BLUE.
/// </summary>
public class DiverPowerUp_VerticalChain_Blue : DiverPowerUp_VerticalChain_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.BLUE;
		}
	}
}
