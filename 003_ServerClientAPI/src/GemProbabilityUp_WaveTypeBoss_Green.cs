/*
 * A GREEN gem rate boost that GemProbabilityUp_WaveType_Base applies only when the current wave
 * set's type is "boss".
 */
using UnityEngine;

public class GemProbabilityUp_WaveTypeBoss_Green : GemProbabilityUp_WaveType_Base
{
	public GemProbabilityUp_WaveTypeBoss_Green()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.GREEN; }
	}

	public override EnemiesData.CATEGORY waveType
	{
		get { return EnemiesData.CATEGORY.BOSS; }
	}
}
