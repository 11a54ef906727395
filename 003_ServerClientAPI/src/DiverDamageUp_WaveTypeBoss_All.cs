/// <summary>
/// Damage bonus for every element, only while the current wave is a boss wave.
/// </summary>
public class DiverDamageUp_WaveTypeBoss_All : DiverDamageUp_WaveType_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.ANY;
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
