/// <summary>
/// Power bonus for RED only, and only while the current wave is a boss wave.
/// </summary>
public class DiverPowerUp_WaveTypeBoss_Red : DiverPowerUp_WaveType_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.RED;
		}
	}

	public override EnemiesData.CATEGORY waveType
	{
		get
		{
			return EnemiesData.CATEGORY.BOSS;
		}
	}
}
