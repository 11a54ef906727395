/*
 * A LIFE gem rate boost that GemProbabilityUp_WaveType_Base applies only when the current wave
 * set's type is "boss".
 */
using UnityEngine;

public class GemProbabilityUp_WaveTypeBoss_Life : GemProbabilityUp_WaveType_Base
{
	public GemProbabilityUp_WaveTypeBoss_Life()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.LIFE; }
	}

	public override EnemiesData.CATEGORY waveType
	{
		get { return EnemiesData.CATEGORY.BOSS; }
	}
}
