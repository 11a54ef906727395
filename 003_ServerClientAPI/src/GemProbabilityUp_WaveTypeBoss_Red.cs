/*
 * A RED gem rate boost that GemProbabilityUp_WaveType_Base applies only when the current wave
 * set's type is "boss".
 */
using UnityEngine;

public class GemProbabilityUp_WaveTypeBoss_Red : GemProbabilityUp_WaveType_Base
{
	public GemProbabilityUp_WaveTypeBoss_Red()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.RED; }
	}

	public override EnemiesData.CATEGORY waveType
	{
		get { return EnemiesData.CATEGORY.BOSS; }
	}
}
