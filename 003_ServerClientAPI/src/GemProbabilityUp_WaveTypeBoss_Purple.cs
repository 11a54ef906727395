/*
 * A PURPLE gem rate boost that GemProbabilityUp_WaveType_Base applies only when the current wave
 * set's type is "boss".
 */
using UnityEngine;

public class GemProbabilityUp_WaveTypeBoss_Purple : GemProbabilityUp_WaveType_Base
{
	public GemProbabilityUp_WaveTypeBoss_Purple()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.PURPLE; }
	}

	public override EnemiesData.CATEGORY waveType
	{
		get { return EnemiesData.CATEGORY.BOSS; }
	}
}
