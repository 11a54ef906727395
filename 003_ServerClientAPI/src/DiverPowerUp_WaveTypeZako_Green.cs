/// <summary>
/// Power bonus for GREEN only, and only while the current wave is not a boss wave.
/// </summary>
public class DiverPowerUp_WaveTypeZako_Green : DiverPowerUp_WaveType_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.GREEN;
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
