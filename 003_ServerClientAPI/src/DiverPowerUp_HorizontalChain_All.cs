/// <summary>
/// Full-row chain power bonus that matches every element.
/// </summary>
public class DiverPowerUp_HorizontalChain_All : DiverPowerUp_HorizontalChain_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.ANY;
		}
	}
}
