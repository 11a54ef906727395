/*
 * A BLUE gem rate boost in the ZAKO category, so it applies only on waves not typed "boss".
 */
using UnityEngine;

public class GemProbabilityUp_WaveType_Blue : GemProbabilityUp_WaveType_Base
{
	public GemProbabilityUp_WaveType_Blue()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.BLUE; }
	}

	public override EnemiesData.CATEGORY waveType
	{
		get { return EnemiesData.CATEGORY.ZAKO; }
	}
}
