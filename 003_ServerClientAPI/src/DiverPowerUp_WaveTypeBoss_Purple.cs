/// <summary>
/// Power bonus for PURPLE only, and only while the current wave is a boss wave.
/// </summary>
public class DiverPowerUp_WaveTypeBoss_Purple : DiverPowerUp_WaveType_Base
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
			return EnemiesData.CATEGORY.BOSS;
		}
	}
}
