/*
 * Owns the team of divers for a puzzle field and the visuals tied to their charge points.
 * Initialize builds the diver list, or keeps it on reload, and re-registers the divers with the
 * over-dive skill manager. It also recreates the leader skill. The combo and multi-gem handlers
 * scale each diver's main and sub charge into a separate combo charge. They animate the change on
 * the diver's charge label and can trigger the leader-skill or combo cut-in. Other managers read
 * heal adjustments and the active skill diver from here.
 */
using UnityEngine;

public class GameFieldDiverManager : GameFieldManager<GameFieldDiverManager>
{
	public DiverManager diver_manager { get; set; }

	public DiverObject skillAttackDiver { get; set; }
	public CheckedLong skillAttackDiverAttackPower { get; set; }
	public CheckedLong skillAttackDiverAttackCount { get; set; }
	public DiverObject skillBlockDeleteDiver { get; set; }

	public string skillSETag { get; set; }

	[SerializeField]
	private GameObject l_skill_root;

	public LeaderSkill leaderSkill { get; set; }

	/// <summary>
	/// Both waits are frame counts, scaled by the time-scale multiplier once when this component is
	/// created.
	/// </summary>
	int GameWait_CountUpCombo = (int)(20f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	int GameWait_LeaderSkillDelay = (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());


	public void Initialize(bool Reload = false)
	{
		// On reload the existing divers and their state are kept. The over-dive skill manager and
		// leader skill are still rebuilt from them.
		if (!Reload)
		{
			diver_manager = new DiverManager();
			diver_manager.CreateDiversList();
			diver_manager.SetDiversLockAll(true);
		}

		SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.Initialize(diver_manager.GetDivers());

		leaderSkill = LeaderSkill.Create(l_skill_root);
	}

	public CheckedLong LeaderHealRate(CheckedLong point)
	{
		// A berserk-type leader skill cancels all healing. Every other type passes the value
		// through unchanged.
		if (leaderSkill.IsType(LeaderSkill.LeaderSkillType.BERSERK_TYPE))
		{
			return CheckedLong.Zero;
		}
		else
		{
			return point;
		}
	}

	public int ExplosiveHealPoint()
	{
		int point = 0;
		foreach (DiverObject diver in diver_manager.GetDivers())
		{
			if (diver.buffHealTurnLeft > 0)
			{
				point += ExplosiveHealPoint(diver);
			}
		}
		return point;
	}

	public int ExplosiveHealPoint(DiverObject diver)
	{
		// The heal buff is a percentage of the diver's own heal point, truncated. For example, 800
		// at 25 gives 200.
		return (int)(diver.Healpoint * diver.buffHealRate / 100f);
	}

	public void DeleteChargeNumber()
	{
		for (int i = 0; i < diver_manager.GetDiverNum(); i++)
		{
			if (diver_manager.Diver(i).ChargePoint > (CheckedLong)0L)
			{
				MenuUtil.SetTrigger(diver_manager.Diver(i).ChargeNumber, null, "end");
			}
			if (diver_manager.Diver(i).ChargePointSub > (CheckedLong)0L)
			{
				MenuUtil.SetTrigger(diver_manager.Diver(i).ChargeNumberSub, null, "end");
			}
		}
	}

	/// <summary>
	/// For each charged slot, the total of charge plus combo is multiplied by skillPow. The combo
	/// part is then stored so that charge plus combo equals the new total. For example, charge 100,
	/// combo 20 and skillPow 2 give a total of 240, stored as combo 140, and the label counts up
	/// from 120 to 240.
	/// </summary>
	public void CalcSkillPow(ComboInfo info)
	{
		bool activateLeaderSkillCutin = false;

		// Queues the leader-skill delay before the labels start counting.
		SingletonMonoBehaviour<GameFieldObject>.Instance.SetEvent(null, 0, GameWait_LeaderSkillDelay);
        for (int diver_index = 0; diver_index < diver_manager.GetDiverNum(); diver_index++)
        {
            var diver = diver_manager.Diver(diver_index);
			for (DiverObject.ELEMENT_TYPE type = DiverObject.ELEMENT_TYPE.MAIN; type < DiverObject.ELEMENT_TYPE.MAX; ++type)
			{
				var current_points = diver.GetChargePoint(type);
				if (current_points > CheckedLong.Zero)
				{
					activateLeaderSkillCutin = true;

					var current_points_combo = current_points + diver.GetChargePointCombo(type);
					var new_points_combo = current_points_combo * info.skillPow;
					diver.SetChargePointCombo(type, new_points_combo - current_points);

					var leaderSkillValueObj = diver.GetChargeNumber(type);
					var chargeValue = MenuUtil.LabelNumber(leaderSkillValueObj, "pos/charge_value", new_points_combo - current_points_combo, new_points_combo, (int)GameWait_CountUpCombo);
					chargeValue.color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[(int)diver.GetElement(type)];
					MenuUtil.SetTrigger(leaderSkillValueObj, null, "combo");
				}
			}
        }

		// The cut-in plays only if at least one diver had charge in some slot.
		if (activateLeaderSkillCutin)
		{
			leaderSkill.CutIn(info.slotID);
		}
    }

	/// <summary>
	/// Adds charge × (multi_level × dmgRateCombo) to each charged slot's combo value. For example,
	/// level 5 at 0.1 gives a rate of 0.5, so a charge of 100 adds 50 and the label counts from 100
	/// to 150 when combo was 0. The cut-in shows 1 + rate, here ×1.5.
	/// </summary>
	public void CalcBreakMultiGem(ComboInfo info)
	{
		float multi_level = (float)info.multi_level;
		float rate = multi_level * SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo;

		// マルチジェムが入った時、カットイン表示
		SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartComboCutIn(1.0f + rate);

		for (int diver_index = 0; diver_index < diver_manager.GetDiverNum(); diver_index++)
		{
			var diver = diver_manager.Diver(diver_index);
			for (DiverObject.ELEMENT_TYPE type = DiverObject.ELEMENT_TYPE.MAIN; type < DiverObject.ELEMENT_TYPE.MAX; ++type)
			{
				var points = diver.GetChargePoint(type);
				if (points > CheckedLong.Zero)
				{
					var rate_point = points * rate;
					diver.SetChargePointCombo(type, diver.GetChargePointCombo(type) + rate_point);

					CheckedLong new_point = points + diver.GetChargePointCombo(type);

					var leaderSkillValueObj = diver.GetChargeNumber(type);
					var chargeValue = MenuUtil.LabelNumber(leaderSkillValueObj, "pos/charge_value", new_point - rate_point, new_point, (int)GameWait_CountUpCombo);
					chargeValue.color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[(int)diver.GetElement(type)];
					MenuUtil.SetTrigger(leaderSkillValueObj, null, "combo");
				}
			}
		}

		if (diver_manager.ChargePoint > (CheckedLong)0)
		{
			// The team-level charge totals get the same bonus, truncated to a whole number.
			CheckedLong pointPlus = (long)(rate * (long)diver_manager.ChargePoint);
			diver_manager.ChargePointCombo += pointPlus;
		}
		if (diver_manager.ChargePointSub > (CheckedLong)0)
		{
			CheckedLong pointPlus = (long)(rate * (long)diver_manager.ChargePointSub);
			diver_manager.ChargePointComboSub += pointPlus;
		}
	}

	public void StartLeaderSkillDefenceAnimation()
	{
		l_skill_root.GetComponent<Animator>().SetTrigger("ls_def");
	}

	/// <summary>
	/// True only when the current skill diver holds a skill whose exact runtime type is
	/// SkillMultiSkill, not a subclass. That skill must also be active and have unexecuted parts
	/// left.
	/// </summary>
	public bool isMultiSkill()
	{
		if (skillAttackDiver == null)
			return false;

		if (skillAttackDiver.skill == null)
			return false;

		if (skillAttackDiver.skill.GetType() != typeof(SkillMultiSkill))
			return false;

		if (!skillAttackDiver.skill.isActive)
			return false;

		SkillMultiSkill mskill = (SkillMultiSkill)skillAttackDiver.skill;
		if (mskill.UnexecutedSkillCount() == 0)
			return false;

		return true;
	}
}
