/*
 * Abstract element-specific fixed-value attack-up; Load sets the attack-up effect prefab and the
 * "goddess_app" sound.
 */
using UnityEngine;

public abstract class DiverStatusUp_FixedValue_AttackElement : DiverStatusUp_FixedValue_Base
{
	public abstract ELEMENT Element { get; }

	protected override void Load()
	{
		this.effectPrefab = (Resources.Load("INGame/fx_atk_up") as GameObject);
		this.seName = "goddess_app";
	}
}
