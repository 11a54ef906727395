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
		// Defaults: one target and any diver type unless param_str says otherwise.
		this.targetCount = 1;
		this.targetDiverType = DiverObject.DIVER_TYPE.NONE;
		this.ignoreNotApplicableDiver = false;
		if (param_str != null)
		{
			string text = StringParser.Parse(param_str, "type");
			if (text != null)
			{
				this.targetDiverType = StringParser.String2DiverType(text, DiverObject.DIVER_TYPE.NONE);
			}
            string text2 = StringParser.Parse(param_str, "race_type");
            if (text2 != null)
            {
                this.targetRaceType = StringParser.String2Int(text2);
            }
            string text3 = StringParser.Parse(param_str, "tgt_count");
			if (text3 != null)
			{
				int int_val;
				if (int.TryParse(text3, out int_val))
				{
					this.targetCount = int_val;
				}
			}
		}
		string text4 = StringParser.Parse(param_str, "ignoreNotApplicableDiver");
		if (text4 != null)
		{
			// When TryParse fails, ignoreNotApplicableDiver is set to false.
			bool.TryParse(text4, out this.ignoreNotApplicableDiver);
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
                // The status change happens later, when the effect reaches the diver.
                dm.Diver(param).SetStatusExclude(true);
				int se = UnityEngine.Random.Range(0, 3);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Damage", se);
			});
        }
		// Party totals are recalculated right away, before the delayed effects have excluded
		// anyone.
		SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.CalcPartyAttackPower();
        SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.CalcPartyHealPoint();
    }
}
