/// <summary>
/// Full-row chain power bonus that matches only GREEN.
/// </summary>
public class DiverPowerUp_HorizontalChain_Green : DiverPowerUp_HorizontalChain_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.GREEN;
		}
	}
}
