/// <summary>
/// Column chain power bonus that matches only RED.
/// </summary>
public class DiverPowerUp_VerticalChain_Red : DiverPowerUp_VerticalChain_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.RED;
		}
	}
}
