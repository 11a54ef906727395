/*
 * A WHITE gem rate boost in the ZAKO category, so it applies only on waves not typed "boss".
 */
using UnityEngine;

public class GemProbabilityUp_WaveType_White : GemProbabilityUp_WaveType_Base
{
	public GemProbabilityUp_WaveType_White()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.WHITE; }
	}

	public override EnemiesData.CATEGORY waveType
	{
		get { return EnemiesData.CATEGORY.ZAKO; }
	}
}
