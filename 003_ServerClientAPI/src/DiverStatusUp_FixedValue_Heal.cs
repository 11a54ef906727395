/*
 * Fixed-value diver status-up that reports HEAL as its type and loads the recovery effect and
 * "liferecovery" sound.
 */
using UnityEngine;

public class DiverStatusUp_FixedValue_Heal : DiverStatusUp_FixedValue_Base_ForDiver
{
	public override DiverObject.STATUS_TYPE type
	{
		get
		{
			return DiverObject.STATUS_TYPE.HEAL;
		}
	}

	protected override void Load()
	{
		this.effectPrefab = (Resources.Load("INGame/fx_rec_up") as GameObject);
		this.seName = "liferecovery";
	}
}
