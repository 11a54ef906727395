/*
 * A LIFE gem rate boost in the ZAKO category, so it applies only on waves not typed "boss".
 */
using UnityEngine;

public class GemProbabilityUp_WaveType_Life : GemProbabilityUp_WaveType_Base
{
	public GemProbabilityUp_WaveType_Life()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.LIFE; }
	}

	public override EnemiesData.CATEGORY waveType
	{
		get { return EnemiesData.CATEGORY.ZAKO; }
	}
}
