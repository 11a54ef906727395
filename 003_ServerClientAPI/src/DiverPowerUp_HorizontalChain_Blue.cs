/// <summary>
/// Full-row chain power bonus that matches only BLUE.
/// </summary>
public class DiverPowerUp_HorizontalChain_Blue : DiverPowerUp_HorizontalChain_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.BLUE;
		}
	}
}
