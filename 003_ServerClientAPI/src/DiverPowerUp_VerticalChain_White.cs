/// <summary>
/// Column chain power bonus that matches only WHITE.
/// </summary>
public class DiverPowerUp_VerticalChain_White : DiverPowerUp_VerticalChain_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.WHITE;
		}
	}
}
