/// <summary>
/// Column chain power bonus that matches every element.
/// </summary>
public class DiverPowerUp_VerticalChain_All : DiverPowerUp_VerticalChain_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.ANY;
		}
	}
}
