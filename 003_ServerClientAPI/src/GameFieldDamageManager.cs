/*
 * Works out how much damage and healing one finished set of combos will produce, and records the
 * damage as an estimate on each diver. CalcEstimateComboDamage drives the whole pass. It first
 * rebuilds the per-element counts of cleared gems and the multi-gem multiplier, then prices every
 * diver's damage and the team's healing from those counts. Damage for one diver is built up in a
 * fixed chain: base attack, flat and percentage power-ups, then a series of multipliers. The
 * multi-gem multiplier is kept in a field between calls, so it must be computed before the damage
 * and heal steps read it.
 */
using System.Collections.Generic;
using System;

public class GameFieldDamageManager : GameFieldManager<GameFieldDamageManager>
{
	private GameFieldDiverManager diverManager = null;
	private GameFieldGoddessManager goddessManager = null;
	private GameFieldOverDiveSkillManager odSkillManager = null;

	// 現在付加かかっているマルチジェムのレートを保持
	private float multiGemRate = 0.0f;

	private void Awake()
	{
		diverManager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance;
		goddessManager = SingletonMonoBehaviour<GameFieldGoddessManager>.Instance;
		odSkillManager = SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance;
	}

	/// <summary>
	/// The steps run in a set order. The estimates are cleared and the element counts reset before
	/// anything is counted. multiGemRate is set before damage and healing, because both pass
	/// through CalcMultiGemRate. The per-element counts filled by CalcComboCount feed
	/// CalcDamagePoint and the LIFE count used for healing. The Begin/End pair wraps the
	/// SetDiversActiveElement calls made while damage is priced.
	/// </summary>
	public void CalcEstimateComboDamage(ComboInfoLists ComboCtx, ref CheckedLong dmg, ref CheckedLong heal)
	{
		// 予測値初期化
		diverManager.diver_manager.ClearChargePointEstimate(true);

		// 編集開始化
		diverManager.diver_manager.BeginDiversActiveElement();

		// 属性別ジェム繋げた数を初期化
		ComboCtx.ResetElementCount();

		// マルチジェムなどで入った補正値を含めて、組み立てたコンボ数を属性別消した数に再計算
		multiGemRate = CalcComboCount(ComboCtx);

		// ダメージ予測値を計算
		dmg = CalcDamagePoint(ComboCtx);

		// 回復予測値を計算
		heal = CalcHealPoint(ComboCtx.ElementCount[(int)ELEMENT.LIFE], true);

		// 編集終了化
		diverManager.diver_manager.EndDiversActiveElement();

		// 予測値保存
		CriticalAtk.predictionDmg = dmg;
	}

	/// <summary>
	/// Skips null blocks, non-gems and blocks on void-field cells. A power gem counts as its
	/// powerGem value, and any other gem counts as 1. Only MULTI gems whose specialPow exceeds
	/// ComboDefaultPow add to the rate. For example, multi gems with specialPow 3 and 2 and a
	/// dmgRateCombo of 0.1 give 5 × 0.1 + 1 = 1.5. With no such gems the result is exactly 1.
	/// </summary>
	private float CalcComboCount(ComboInfoLists ComboCtx)
	{
		float comboRateAdd = 0.0f;

		for (var i = 0; i < ComboCtx.ComboInfoList.Count; i++)
		{
			var info = ComboCtx.ComboInfoList[i];
			for (var j = 0; j < info.blocks.Count; j++)
			{
				var block = info.blocks[j];
				if (block == null) continue;

				// ジェムでない場合は除外
				if (!ElementUtil.IsGem(block.element)) continue;

				// 属性付与無効対象
				if (SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.IsVoidField(block.GetX(), block.GetY())) continue;

				// 属性別の消した数を挿入
				ComboCtx.ElementCount[(int)block.element] += (block.powerGem > 0) ? block.powerGem : 1;

				// マルチジェムだった場合はコンボ数を足しこむ
				if (block.element == ELEMENT.MULTI && block.specialPow > ComboCtx.ComboDefaultPow)
				{
					comboRateAdd += block.specialPow;
				}
			}
		}

		return comboRateAdd * SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo + 1;
	}

	public int CalcComboCountAll(ComboInfoLists ComboCtx)
	{
		int combo_count = 0;
		// Walks the integer range of enum values from WHITE through PURPLE. Each element in that
		// range is marked active, even when its count is zero.
		for (int i = (int)ELEMENT.WHITE; i <= (int)ELEMENT.PURPLE; i++)
		{
			combo_count += ComboCtx.ElementCount[i];

			// ElementCountを1属性分を試案し終わったので、ダメージ計算で使用する場合は属性をセット
			diverManager.diver_manager.SetDiversActiveElement((ELEMENT)i);
		}

		return combo_count;
	}

	public CheckedLong CalcMultiGemRate(CheckedLong point)
	{
		// At a rate of exactly 1 the value is returned as it is. Any other rate scales it, so 200
		// at rate 1.5 becomes 300.
		if (multiGemRate != 1.0f)
		{
			point *= multiGemRate;
		}
		return point;
	}

	// 敵にどれだけダメージを与えたか
	// スキル割合、リーダースキル
	public CheckedLong CalcDamagePoint(ComboInfoLists ComboCtx)
	{
		CheckedLong dmg = CheckedLong.Zero;

		// In the any-element mode, every main diver is priced against the total count of all
		// colours. Otherwise, each element's count prices only the divers whose main or sub
		// element matches it.
		if (SingletonMonoBehaviour<GameSystem>.Instance.field.IsCalcDamageAnyElement())
		{
			int gemCount = CalcComboCountAll(ComboCtx);
			if (0 < gemCount)
			{
				List<int> mainIndexes = new List<int>();
				diverManager.diver_manager.GetDiversIndexAll(ref mainIndexes);

				if (0 < mainIndexes.Count)
				{
					dmg += CalcDamageDiverList(mainIndexes, gemCount, true);
				}
			}
		}
		else
		{
			for (int i = 0; i <= (int)ELEMENT.PURPLE; i++)
			{
				if (ComboCtx.ElementCount[i] > 0)
				{
					List<int> mainIndexes = new List<int>();
					List<int> subIndexes = new List<int>();
					diverManager.diver_manager.GetDiversIndex((ELEMENT)i, ref mainIndexes, ref subIndexes);

					if (0 < mainIndexes.Count)
					{
						dmg += CalcDamageDiverList(mainIndexes, ComboCtx.ElementCount[i], true);
					}

					// Sub-element divers are priced with isMain false, so the OD and leader-skill
					// lookups use their ElementSub.
					if (0 < subIndexes.Count)
					{
						dmg += CalcDamageDiverList(subIndexes, ComboCtx.ElementCount[i], false);
					}

					// An element is marked active only when at least one of its gems was cleared,
					// unlike CalcComboCountAll.
					diverManager.diver_manager.SetDiversActiveElement((ELEMENT)i);
				}
			}
		}
		return dmg;
	}

	public CheckedLong CalcDamageDiverList(List<int> list, int count, bool isMain)
	{
		CheckedLong dmg = CheckedLong.Zero;

		if ((null != list) && (0 < list.Count))
		{
			for (int i = 0; i < list.Count; i++)
			{
				int diverId = list[i];
				// Every diver is priced with isEstimate true, so each call also applies the
				// multi-gem rate and adds to that diver's ChargePointEstimate.
				dmg += CalcDamagePerDiver(count, diverId, true, isMain);
			}
		}

		return dmg;
	}

	/// <summary>
	/// Attack is kept as an int through the flat and percentage power-ups, then widened to
	/// CheckedLong for the multipliers. The multipliers come in this order: goddess ATK_ANY_BLOCK
	/// skill, OD damage-up, leader skill, goddess buff and gem count. When isEstimate is true, the
	/// multi-gem rate is applied last and the result is added to the diver's running
	/// ChargePointEstimate.
	/// </summary>
	public CheckedLong CalcDamagePerDiver(int gemCount, int dIndex, bool isEstimate, bool isMain = true)
	{
		int attack = 0;

		DiverObject diver = diverManager.diver_manager.Diver(dIndex);

		// * 攻撃力
		attack = (int)diver.AttackPower;
		attack = CalcCustomSkillAddPower(diver, attack);
		attack = CalcODSkillPower(isMain, dIndex, attack);

		CheckedLong dmg = (long)attack;

		if (SingletonMonoBehaviour<GameFieldObject>.Instance.GoddessSkillExecuted)
		{
			if (SingletonMonoBehaviour<GameFieldObject>.Instance.GoddessSkill.Skill == GoddessSkill.SKILL.ATK_ANY_BLOCK)
			{
				dmg *= SingletonMonoBehaviour<GameFieldObject>.Instance.GoddessSkill.GetRate();
			}
		}

		// 能力上昇スキル
		dmg = CalcODSkillDamage(dmg, dIndex, isMain);

		// * リーダースキル計算
		dmg = CalcLeaderSkillRate(isMain, diver, dmg);

		// * ご加護ボーナス
		dmg = CalcGoddessSkillRate(diver, dmg);

		// * 消去ボーナス
		dmg = CalcGemComboDamage(gemCount, dmg);

		// マルチジェムの倍率を加味
		if (isEstimate)
		{
			dmg = CalcMultiGemRate(dmg);
			diver.ChargePointEstimate += dmg;
		}

		return dmg;
	}

	private CheckedLong CalcODSkillDamage(CheckedLong currentDamage, int diverIndex, bool isMain)
	{
		var diver = diverManager.diver_manager.Diver(diverIndex);
		
		// The rate is a percentage keyed by the diver's main or sub element. A rate of 150 scales
		// damage by 1.5, and a rate of 0 or less leaves it unchanged.
		var rate = SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.Invoke<DiverDamageUp_Base>((int)(isMain ? diver.Element : diver.ElementSub));
		
		if (0 < rate)
		{
			currentDamage *= rate * 0.01f;
		}

		return currentDamage;
	}

	/// <summary>
	/// Each power-up step gets the current value and returns a replacement, which is used only when
	/// it is positive, so the order of steps decides the result. In the percentage step, a rate of
	/// 120 on 1000 gives (int)(1000 × 1.2) = 1200, truncated toward zero.
	/// </summary>
	public int CalcODSkillPower(bool isMain, int diverIndex, int damage)
	{
		DiverObject diver = diverManager.diver_manager.Diver(diverIndex);

		// マスタリーレベル
		int fixedDamage = odSkillManager.Invoke<DiverStatusUp_FixedValue_Attack>(s => s.targetDiverIndex == diverIndex, damage);
		if (0 < fixedDamage)
		{
			damage = fixedDamage;
		}

		// マスタリーレベル属性
		fixedDamage = odSkillManager.Invoke<DiverStatusUP_FixedValue_AttackElement_ForDiver>(s => s.targetDiverIndex == diverIndex && (s.Element == diver.Element || s.Element == diver.ElementSub), damage);
		if (0 < fixedDamage)
		{
			damage = fixedDamage;
		}

		// マスタリーレベル
		fixedDamage = odSkillManager.Invoke<DiverStatusUp_FixedValue_AttackElement>(s => s.Element == diver.Element || s.Element == diver.ElementSub, damage);
		if (0 < fixedDamage)
		{
			damage = fixedDamage;
		}

		int rate = odSkillManager.Invoke<DiverPowerUp_Base>((int)(isMain ? diver.Element : diver.ElementSub));
		if (0 < rate)
		{
			damage = (int)(damage * (rate * 0.01f));
		}

		// マスタリーレベル
		int rateDamage = odSkillManager.Invoke<DiverStatusUp_PercentageValue_Attack>(s => s.targetDiverIndex == diverIndex, damage);
		if (0 < rateDamage)
		{
			damage = rateDamage;
		}

		// マスタリーレベル属性
		rateDamage = odSkillManager.Invoke<DiverStatusUP_PercentageValue_AttackElement>(s => s.Element == diver.Element || s.Element == diver.ElementSub, damage);
		if (0 < rateDamage)
		{
			damage = rateDamage;
		}

		// マスタリーレベル属性
		rateDamage = odSkillManager.Invoke<DiverStatusUP_PercentageValue_AttackElement_ForDiver>(s => s.targetDiverIndex == diverIndex && (s.Element == diver.Element || s.Element == diver.ElementSub), damage);
		if (0 < rateDamage)
		{
			damage = rateDamage;
		}

		return damage;
	}

	public int CalcCustomSkillAddPower(DiverObject diver, int atk)
	{
		int plusAtk = 0;
		// Returns atk unchanged when IsNullOrEmpty reports the list as null or empty. Only
		// positive skill_atk values are summed.
		if (diver.CustomOverdiveSkill.IsNullOrEmpty()) return atk;

		foreach (var skill in diver.CustomOverdiveSkill)
		{
			if (0 < skill.skill_atk) plusAtk = plusAtk + skill.skill_atk;
		}
		atk += plusAtk;

		return atk;
	}

	public CheckedLong CalcLeaderSkillRate(bool isMain, DiverObject diver, CheckedLong damage)
	{
		float skillRate = RateUpSkill.AtkRate((isMain ? diver.Element : diver.ElementSub), diver.DiverType, diver);
		damage *= skillRate;

		return damage;
	}

	public CheckedLong CalcGoddessSkillRate(DiverObject diver, CheckedLong damage)
	{
		if (goddessManager.IsGoddessExist())
		{
			int attackElement = (int)GetCurrentGoddessElement();
			// Only the diver's main element is compared. A MULTI goddess buffs every diver.
			if (attackElement == (int)diver.Element || attackElement == (int)ELEMENT.MULTI)
			{
				damage *= goddessManager.GetGoddessBuffRate();
			}
		}
		return damage;
	}

	public CheckedLong CalcGemComboDamage(int count, CheckedLong damage)
	{
		float rate = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateGem;
		// One gem leaves damage unchanged. Five gems at a dmgRateGem of 0.25 scale it by 1 + 4 ×
		// 0.25 = 2.
		if (count != 1)
		{
			damage *= (1.0f + (((float)count - 1) * rate));
		}
		return damage;
	}

	public CheckedLong CalcExplosivePowerDamage(DiverObject diver, CheckedLong damage)
	{
		// Applies only while the attack buff has turns left. The percentage is applied before the
		// flat bonus, so 1000 at rate 150 with buffAtkDmg 200 gives 1700.
		if (0 < diver.buffAtkTurnLeft)
		{
			damage = (long)((long)damage * ((float)diver.buffAtkRate * 0.01));
			damage += (long)diver.buffAtkDmg;
		}
		return damage;
	}

	/// <summary>
	/// The order of steps matters. The combo count and multi-gem rate scale the base heal, and the
	/// explosive bonus is added after them, so it is not multiplied. The leader skill and the field
	/// buff then act on that sum. A count of zero returns 0 before any of these steps.
	/// </summary>
	public CheckedLong CalcHealPoint(int count, bool isEstimate)
	{
		if ((count == 0)) return (CheckedLong)0L;

		CheckedLong heal = (CheckedLong)(long)diverManager.diver_manager.Healpoint;
		heal = CalcGemComboHeal(count, heal);

		if (isEstimate)
		{
			heal = CalcMultiGemRate(heal);
		}

		heal = CalcExplosiveHealDamage(heal);
		heal = CalcLeaderSkillHealRate(heal);

		// 回復量変化バフ
		var buff = FieldBuff.GetInstance<HealRateChange>();
		if (buff.IsBuffActivate)
		{
			heal = buff.CalcHealUpAll(heal);
		}

		return heal;
	}

	public CheckedLong CalcGemComboHeal(int count, CheckedLong point)
	{
		float rate = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateGem;
		// There is no count check here. A count of 1 still gives a factor of exactly 1, and a
		// count of 0 never arrives because CalcHealPoint returns early.
		point *= (1.0f + (((float)count - 1) * rate));
		return point;
	}

	public CheckedLong CalcExplosiveHealDamage(CheckedLong point)
	{
		int bonus = diverManager.ExplosiveHealPoint();
		if (0 < bonus)
		{
			point += (long)bonus;
		}
		
		return point;
	}

	public CheckedLong CalcLeaderSkillHealRate(CheckedLong point)
	{
		if (point != diverManager.LeaderHealRate(point))
		{
			point = diverManager.LeaderHealRate(point);
		}
		return point;
	}

	public static ELEMENT GetCurrentGoddessElement()
	{
		// Slot 0 yields NONE. Otherwise the goddess's attribution code is mapped to an element,
		// and any code not listed falls through to RED.
		if (SaveData.Data.setGoddess == 0) return ELEMENT.NONE;

		switch (SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[SaveData.Data.setGoddess].attribution)
		{
			case 1: return ELEMENT.WHITE;
			case 2: return ELEMENT.RED;
			case 3: return ELEMENT.BLUE;
			case 4: return ELEMENT.GREEN;
			case 5: return ELEMENT.PURPLE;
			case 99: return ELEMENT.MULTI;
		}
		return ELEMENT.RED;
	}

	/// <summary>
	/// Same start as CalcDamagePerDiver with isMain true: base attack, custom skill attack and OD
	/// power-ups, with none of the later multipliers.
	/// </summary>
	public int CalcAttackPower(int diverIndex)
	{
		int attack = 0;
		DiverObject diver = diverManager.diver_manager.Diver(diverIndex);

		attack = (int)diver.AttackPower;
		attack = CalcCustomSkillAddPower(diver, attack);
		attack = CalcODSkillPower(true, diverIndex, attack);

		return attack;
	}

}
