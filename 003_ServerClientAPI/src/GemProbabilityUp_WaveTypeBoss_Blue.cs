/*
 * A BLUE gem rate boost that GemProbabilityUp_WaveType_Base applies only when the current wave
 * set's type is "boss".
 */
using UnityEngine;

public class GemProbabilityUp_WaveTypeBoss_Blue : GemProbabilityUp_WaveType_Base
{
	public GemProbabilityUp_WaveTypeBoss_Blue()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.BLUE; }
	}

	public override EnemiesData.CATEGORY waveType
	{
		get { return EnemiesData.CATEGORY.BOSS; }
	}
}
