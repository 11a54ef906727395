/// <summary>
/// Power bonus for PURPLE only, and only while the current wave is not a boss wave.
/// </summary>
public class DiverPowerUp_WaveTypeZako_Purple : DiverPowerUp_WaveType_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.PURPLE;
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
