/// <summary>
/// Column chain power bonus that matches only PURPLE.
/// </summary>
public class DiverPowerUp_VerticalChain_Purple : DiverPowerUp_VerticalChain_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.PURPLE;
		}
	}
}
