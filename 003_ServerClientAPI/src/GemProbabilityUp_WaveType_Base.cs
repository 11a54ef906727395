/*
 * Gates the gem rate boost on the current wave. The set at EnemyWaveCount in mapData.WaveSets is
 * looked up: BOSS skills fire only on "boss" waves, ZAKO skills fire on all other waves, and any
 * other category never fires.
 */
using UnityEngine;

public class GemProbabilityUp_WaveType_Base : GemProbabilityUp_Base
{
	public GemProbabilityUp_WaveType_Base()
	{
	}

	public virtual EnemiesData.CATEGORY waveType
	{
		get
		{
			return EnemiesData.CATEGORY.ZAKO;
		}
	}

	public override void Invoke()
	{
		int waveCount = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.EnemyWaveCount;
		MapData.WaveSet ws = SingletonMonoBehaviour<RootController>.Instance.mapData.WaveSets[waveCount];
		if (ws.type == "boss")
		{
			if (waveType == EnemiesData.CATEGORY.BOSS)
			{
				base.Invoke();
			}
		}
		else if (waveType == EnemiesData.CATEGORY.ZAKO)
		{
			base.Invoke();
		}
	}
}
