/// <summary>
/// Full-row chain power bonus that matches only PURPLE.
/// </summary>
public class DiverPowerUp_HorizontalChain_Purple : DiverPowerUp_HorizontalChain_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.PURPLE;
		}
	}
}
