/*
 * A RED gem rate boost in the ZAKO category, so it applies only on waves not typed "boss".
 */
using UnityEngine;

public class GemProbabilityUp_WaveType_Red : GemProbabilityUp_WaveType_Base
{
	public GemProbabilityUp_WaveType_Red()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.RED; }
	}

	public override EnemiesData.CATEGORY waveType
	{
		get { return EnemiesData.CATEGORY.ZAKO; }
	}
}
