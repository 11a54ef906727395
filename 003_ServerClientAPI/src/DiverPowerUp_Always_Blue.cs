/// <summary>
/// Unconditional power bonus that applies only when the element is BLUE.
/// </summary>
public class DiverPowerUp_Always_Blue : DiverPowerUp_Always_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.BLUE;
		}
	}
}
