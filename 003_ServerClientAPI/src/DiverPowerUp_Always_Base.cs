/// <summary>
/// Power bonus whose condition always holds, so only element matching decides.
/// </summary>
public class DiverPowerUp_Always_Base : DiverPowerUp_Base
{
	public override bool IsExecution()
	{
		return true;
	}
}
