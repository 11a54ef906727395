/// <summary>
/// Full-row chain power bonus that matches only RED.
/// </summary>
public class DiverPowerUp_HorizontalChain_Red : DiverPowerUp_HorizontalChain_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.RED;
		}
	}
}
