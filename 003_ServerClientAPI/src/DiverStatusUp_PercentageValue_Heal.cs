/*
 * A HEAL-type percentage boost. Invoke raises Healpoint by skill_parameter percent, and Load
 * supplies the fx_rec_up prefab and the liferecovery sound.
 */
using UnityEngine;

public class DiverStatusUp_PercentageValue_Heal : DiverStatusUp_PercentageValue_Base
{
	public DiverStatusUp_PercentageValue_Heal()
	{
	}

	public override DiverObject.STATUS_TYPE type
	{
		get { return DiverObject.STATUS_TYPE.HEAL; }
	}
	
	protected override void Load()
	{
		this.effectPrefab = Resources.Load("INGame/fx_rec_up") as GameObject;
		this.seName = "liferecovery";
	}
}
