/*
 * Returns a multiplier for incoming damage of an element, or 1.0 when no guard applies. GUARD_N
 * uses the first generic parameter's HP thresholds or element, or else elems[0]. ELEMENT2_DMG_N
 * matches either of two elements. Any guard that applies plays the slot's defence animation and a
 * sound.
 */
using UnityEngine;
using System.Linq;

public class DamageGuard : RateUpSkill
{
	private const string GUARD_SE_NAME = "dvrskl_barriar";
	
	private const string LS_DEF = "ls_def";
	private const string FS_DEF = "fs_def";


	/// <summary>
	/// ダメージ軽減率を返す
	/// </summary>
	/// <returns>The rate.</returns>
	/// <param name="elem">Element.</param>
	public float GuardRate(ELEMENT elem)
	{
		var rate = 1.0f;		
		switch (skillData.type) {
			
			// ダメージ軽減
			case LeaderSkill.LeaderSkillType.GUARD_N:
				// Met thresholds multiply by param.rate directly, while the element branch reads
				// rate as a percentage reduction and applies only when both thresholds are 0.
				if (skillData.genericParam.Count > 0) {

					// 条件
					GenericParam param = skillData.genericParam.First();

					// ダイバーの体力割合
					var dvrHP = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
					var dvrGauge = (float)dvrHP.Hitpoint / dvrHP.MaxHitpoint;
					
					bool active = false;
					// 条件を満たしたら発動
					if (param.greaterRate != 0 && dvrGauge >= param.greaterRate) {
						rate *= param.rate;
						active = true;
					}
					if (param.lessRate != 0 && dvrGauge <= param.lessRate) {
						rate *= param.rate;
						active = true;
					}
					
					// 対応属性か？
					if (param.color0 == elem || param.color0 == ELEMENT.ANY) {
						if (param.greaterRate == 0 && param.lessRate == 0) {
							rate *= (1.0f - param.rate / 100);
							active = true;
						}
					}
					
					if (active) {
						GuardPerformance();
					}
				}
		        else if (skillData.elems[0] == elem || skillData.elems[0] == ELEMENT.ANY ) {
					rate *= (1.0f - skillData.rate / 100); // スキル条件満たしているなら防げる
					
					GuardPerformance();
				}
			break;
			
			// 属性2つダメージ軽減
			case LeaderSkill.LeaderSkillType.ELEMENT2_DMG_N:
				// Only elems[0] and elems[1] are compared here, with no ANY wildcard, so two
				// elements must be present.
				if (skillData.elems[0] == elem || skillData.elems[1] == elem) {
					rate *= (1.0f - skillData.rate / 100); // スキル条件満たしているなら防げる
					
					GuardPerformance();
				}
			break;
		}
		return rate;
	}

	/// <summary>
	/// ガードした時の演出
	/// </summary>
	private void GuardPerformance(){
		// ガードアニメーションの再生
		if (skillData.index == 0) {
			// Slot index 0 plays the leader animation; any other index plays the friend one.
			MenuUtil.SetTrigger(l_skill_root, null, LS_DEF);
		} else {
			MenuUtil.SetTrigger(l_skill_root, null, FS_DEF);
		}
		
		// SE再生
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(GUARD_SE_NAME, true);

	}
}
