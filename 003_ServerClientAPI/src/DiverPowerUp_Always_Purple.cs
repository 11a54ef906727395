/// <summary>
/// Unconditional power bonus that applies only when the element is PURPLE.
/// </summary>
public class DiverPowerUp_Always_Purple : DiverPowerUp_Always_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.PURPLE;
		}
	}
}
