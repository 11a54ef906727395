/*
 * Scales attack by the divers' hit point ratio, truncated to an integer percentage. It multiplies
 * in the rate of each generic parameter whose threshold is met, or else uses the single
 * greater_rate or less_rate field.
 */
using UnityEngine;

public class Beast : RateUpSkill
{
	protected override float AtkRate(ELEMENT elem, DiverObject diver)
	{
		var rate = 1.0f;

		// ダイバーの現在体力割合を取得
		int dvrGage = (int)(100.0f * SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint / SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.MaxHitpoint);

		// 二つの条件判定
		if (skillData.genericParam.Count > 0) {

			// Here thresholds are fractions: 45 of 100 HP gives 45, then 0.45. A parameter with
			// both thresholds met multiplies its rate twice.
			var tmpDvrGage = dvrGage / 100.0f;
			foreach (var Param in skillData.genericParam){
				
				// ダイバーのゲージが条件値以上
				if(Param.greaterRate != 0 && tmpDvrGage >= Param.greaterRate) {
					rate *= Param.rate;
				}
				// ダイバーのゲージが条件値以下
				if(Param.lessRate != 0 && tmpDvrGage <= Param.lessRate) {
					rate *= Param.rate;
				}


			}


		} else if (skillData.greater_rate > 0) {
			// ダイバーのゲージが条件値以上
			if (dvrGage >= skillData.greater_rate) {
				rate *= skillData.rate;
			}
		} else {
			// ダイバーのゲージが条件値以下
			if (dvrGage <= skillData.less_rate) {
				rate *= skillData.rate;
			}
		}
		return rate;
	}
}
