/// <summary>
/// Power bonus for BLUE only, and only while the current wave is a boss wave.
/// </summary>
public class DiverPowerUp_WaveTypeBoss_Blue : DiverPowerUp_WaveType_Base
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
			return EnemiesData.CATEGORY.BOSS;
		}
	}
}
