/*
 * Fixed-value diver status-up that reports ATTACK as its type and loads the attack-up effect and
 * "goddess_app" sound.
 */
using UnityEngine;

public class DiverStatusUp_FixedValue_Attack : DiverStatusUp_FixedValue_Base_ForDiver
{
	public override DiverObject.STATUS_TYPE type
	{
		get
		{
			return DiverObject.STATUS_TYPE.ATTACK;
		}
	}

	protected override void Load()
	{
		this.effectPrefab = (Resources.Load("INGame/fx_atk_up") as GameObject);
		this.seName = "goddess_app";
	}
}
