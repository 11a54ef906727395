/// <summary>
/// Power bonus for BLUE only, and only while the current wave is not a boss wave.
/// </summary>
public class DiverPowerUp_WaveTypeZako_Blue : DiverPowerUp_WaveType_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.BLUE;
		}
	}

	public override EnemiesData.CATEGORY waveType
	{
		get
		{
			return EnemiesData.CATEGORY.ZAKO;
		}
	}
}
