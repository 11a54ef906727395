/// <summary>
/// Unconditional power bonus that applies only when the element is GREEN.
/// </summary>
public class DiverPowerUp_Always_Green : DiverPowerUp_Always_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.GREEN;
		}
	}
}
