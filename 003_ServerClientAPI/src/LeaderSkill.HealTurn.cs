/*
 * Heals the team once per call. Heal starts a coroutine on the given behaviour unless team hit
 * points are already zero or below, and the coroutine heals according to the first generic
 * parameter.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class HealTurn : LeaderSkill
{
	private const float WaitTime = 0.5f;

	private GenericParam param;

	public HealTurn()
	{
	}

	protected override void CallOnLoad(int index)
	{
		base.CallOnLoad(index);
		// Null when the skill has no generic parameters, and in that case the heal does nothing.
		this.param = base.skillData.genericParam.FirstOrDefault<GenericParam>();
	}

	public void Heal(MonoBehaviour behaviour)
	{
		if (SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint <= CheckedLong.Zero)
		{
			return;
		}
		behaviour.StartCoroutine(this.WaitAndHeal());
	}

	private IEnumerator WaitAndHeal()
	{
		// Heals after a half-second wait.
		yield return new WaitForSeconds(WaitTime);
		if (this.param != null)
		{
			switch (this.skillData.genericParam[0].specific)
			{
			case "self":
			{
				// With "self", the heal is this diver's HealpointBase times rate, truncated, so
				// 1200 and 0.5 give 600. "fixed" heals num, and any other spec heals nothing.
				int healpoint = (int)((float)SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(this.skillData.index).HealpointBase * this.param.rate);
				SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint((CheckedLong)(long)healpoint, false);
				break;
			}
			case "fixed":
				SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint((CheckedLong)(long)this.param.num, false);
				break;
			}
		}
		yield break;
	}
}
