/// <summary>
/// Unconditional power bonus that applies to every element.
/// </summary>
public class DiverPowerUp_Always_All : DiverPowerUp_Always_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.ANY;
		}
	}
}
