/*
 * Abstract element-specific attack-up for a single diver; Load sets the attack-up effect prefab
 * and the "goddess_app" sound.
 */
using UnityEngine;

public abstract class DiverStatusUP_FixedValue_AttackElement_ForDiver : DiverStatusUp_FixedValue_Base_ForDiver
{
	public abstract ELEMENT Element { get; }

	protected override void Load()
	{
		this.effectPrefab = (Resources.Load("INGame/fx_atk_up") as GameObject);
		this.seName = "goddess_app";
	}
}
