/// <summary>
/// Unconditional power bonus that applies only when the element is WHITE.
/// </summary>
public class DiverPowerUp_Always_White : DiverPowerUp_Always_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.WHITE;
		}
	}
}
