/// <summary>
/// Damage bonus for WHITE only, and only while the current wave is a boss wave.
/// </summary>
public class DiverDamageUp_WaveTypeBoss_White : DiverDamageUp_WaveType_Base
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
			return EnemiesData.CATEGORY.BOSS;
		}
	}
}
