/// <summary>
/// Damage bonus for every element, only while the current wave is not a boss wave.
/// </summary>
public class DiverDamageUp_WaveTypeZako_All : DiverDamageUp_WaveType_Base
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
			return EnemiesData.CATEGORY.ZAKO;
		}
	}
}
