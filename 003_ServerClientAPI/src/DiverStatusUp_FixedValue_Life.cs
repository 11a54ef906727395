/*
 * A LIFE-type fixed boost. Load supplies the fx_hp_up prefab and the sys_login sound that
 * InvokeEffect plays over the diver's face icon.
 */
using UnityEngine;

public class DiverStatusUp_FixedValue_Life : DiverStatusUp_FixedValue_Base_ForDiver
{
	public DiverStatusUp_FixedValue_Life()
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
