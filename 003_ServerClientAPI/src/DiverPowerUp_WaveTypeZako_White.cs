/// <summary>
/// Power bonus for WHITE only, and only while the current wave is not a boss wave.
/// </summary>
public class DiverPowerUp_WaveTypeZako_White : DiverPowerUp_WaveType_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.WHITE;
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
