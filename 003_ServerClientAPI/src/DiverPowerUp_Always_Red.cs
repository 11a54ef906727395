/// <summary>
/// Unconditional power bonus that applies only when the element is RED.
/// </summary>
public class DiverPowerUp_Always_Red : DiverPowerUp_Always_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.RED;
		}
	}
}
