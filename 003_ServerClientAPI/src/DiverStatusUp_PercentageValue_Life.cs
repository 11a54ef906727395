/*
 * A LIFE-type percentage boost whose Load supplies the fx_hp_up prefab and the sys_login sound for
 * InvokeEffect.
 */
using UnityEngine;

public class DiverStatusUp_PercentageValue_Life : DiverStatusUp_PercentageValue_Base
{
	public DiverStatusUp_PercentageValue_Life()
	{
	}

	public override DiverObject.STATUS_TYPE type
	{
		get { return DiverObject.STATUS_TYPE.LIFE; }
	}
	
	protected override void Load()
	{
		this.effectPrefab = Resources.Load("INGame/fx_hp_up") as GameObject;
		this.seName = "sys_login";
	}
}
