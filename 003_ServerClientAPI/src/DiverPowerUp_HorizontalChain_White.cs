/// <summary>
/// Full-row chain power bonus that matches only WHITE.
/// </summary>
public class DiverPowerUp_HorizontalChain_White : DiverPowerUp_HorizontalChain_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.WHITE;
		}
	}
}
