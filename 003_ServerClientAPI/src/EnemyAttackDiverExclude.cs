/*
 * Excludes divers from the party. SetEnemyAttackParam reads the target count, diver type, race
 * type, the ignoreNotApplicableDiver flag and the element. SetEnemyAttackStart asks the diver
 * manager for matching divers. If excluding all of them would leave no usable diver, the last one
 * is kept. An effect is sent from the enemy to each remaining target, and its callback marks that
 * diver excluded and plays one of three damage sounds. Party attack power and healing are then
 * recalculated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// モンスターが一定ターンに一定数の確率ダイバーの除外を発動する
/// </summary>
public class EnemyAttackDiverExclude : EnemyAttack
{
	public int enemyIndex;

	private int targetCount;

	private DiverObject.DIVER_TYPE targetDiverType;

    private int targetRaceType;
	
	private bool ignoreNotApplicableDiver;
	
	private ELEMENT targetElement;

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		this.enemyIndex = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyIndex(enmy_guid);
		// Defaults: one target of any diver type, and divers that do not match are not ignored.
		this.targetCount = 1;
		this.targetDiverType = DiverObject.DIVER_TYPE.NONE;
		this.ignoreNotApplicableDiver = false;
		if (param_str != null)
		{
			string typeText = StringParser.Parse(param_str, "type");
			if (typeText != null)
			{
				this.targetDiverType = StringParser.String2DiverType(typeText, DiverObject.DIVER_TYPE.NONE);
			}
            string raceTypeText = StringParser.Parse(param_str, "race_type");
            if (raceTypeText != null)
            {
                this.targetRaceType = StringParser.String2Int(raceTypeText);
            }
            string countText = StringParser.Parse(param_str, "tgt_count");
			if (countText != null)
			{
				int int_val;
				// A tgt_count that is not an integer keeps the default of 1.
				if (int.TryParse(countText, out int_val))
				{
					this.targetCount = int_val;
				}
			}
		}
		string ignoreText = StringParser.Parse(param_str, "ignoreNotApplicableDiver");
		if (ignoreText != null)
		{
			// A value that is not "true" or "false" makes TryParse set the flag to false.
			bool.TryParse(ignoreText, out this.ignoreNotApplicableDiver);
		}
		this.targetElement = elem;
	}

	public override void SetEnemyAttackStart()
	{
        DiverManager dm = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		List<DiverObject> list = dm.GetDivers();
        List<DiverObject> diverListConditional = dm.GetDiverListConditional(this.targetCount, this.targetDiverType, this.targetRaceType, this.targetElement, this.ignoreNotApplicableDiver);
		// 使用可能なダイバーがいなくなる場合は最後の一人を対象から外す。
		if (list.Except(diverListConditional).All(d => d.Status == DiverObject.STATUS.EXCLUDE))
		{
			diverListConditional = diverListConditional.Take(diverListConditional.Count - 1).ToList();
		}
		foreach (DiverObject diverObject in diverListConditional)
		{
			SingletonMonoBehaviour<GameFieldObject>.Instance.CreateEffectToDiverForStar(this.enemyIndex, diverObject.Index, delegate(Vector3 pos, CheckedLong dmg, int param)
			{
                // param carries the diver index passed to CreateEffectToDiverForStar, which
                // selects the diver to mark.
                dm.Diver(param).SetStatusExclude(true);
				// The upper bound of the integer Random.Range is exclusive, so this picks 0, 1 or
				// 2.
				int se = UnityEngine.Random.Range(0, 3);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Damage", se);
			});
        }
		SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.CalcPartyAttackPower();
        SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.CalcPartyHealPoint();
    }
}
