/// <summary>
/// Damage-bonus condition tied to the current wave, which holds when that wave's kind matches
/// waveType.
/// </summary>
public class DiverDamageUp_WaveType_Base : DiverDamageUp_Base
{
	public virtual EnemiesData.CATEGORY waveType
	{
		get
		{
			return EnemiesData.CATEGORY.ZAKO;
		}
	}

	public override bool IsExecution()
	{
		int enemyWaveCount = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.EnemyWaveCount;
		MapData.WaveSet waveSet = SingletonMonoBehaviour<RootController>.Instance.mapData.WaveSets[enemyWaveCount];
		// A wave whose type string is "boss" counts as BOSS, and any other string counts as ZAKO.
		if (waveSet.type == "boss")
		{
			if (this.waveType == EnemiesData.CATEGORY.BOSS)
			{
				return true;
			}
		}
		else if (this.waveType == EnemiesData.CATEGORY.ZAKO)
		{
			return true;
		}
		return false;
	}
}
