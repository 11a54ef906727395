/*
 * Raises specialPow on field gems of the listed colors. After StartSkill, Update plays the cut-in
 * and then handles each color in srcColorList. For each color it takes num random matching blocks,
 * or all of them when num is 0, and multiplies or adds to their power. It spawns a change effect
 * at each gem's grid position, and one sound plays at the end.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Skill_GemPowerUp : Skill
{
	private List<ELEMENT> srcColorList;			// 変化対象の色リスト
	private float rate;							// 攻撃力増加率
	private int num;							// 変化数(0は盤面全てを示す)
	private string type;

	public Skill_GemPowerUp(int skillID, int imageID, int elementID, SkillsData.SkillData skillData) {
		Id = skillID;
		ElementID = elementID;
		createCutin(skillID, imageID, elementID);

		srcColorList = string2ElementList(skillData.src_color);
		// dmg_rate is a percentage clamped at 0, so 150 becomes 1.5 and -20 becomes 0.
		rate = Mathf.Max(0f, skillData.dmg_rate / 100.0f);
		num = skillData.num;
		type = skillData.type;
	}

	public override void StartSkill() {
		b_Active = true;
		b_Ready = false;
	}

	public override RESULT Update() {
		if (!b_Active) {
			return RESULT.IDLE;
		}
		if (!IsLoadTexture) {
			return RESULT.IDLE;
		}
		if (!b_Ready) {
			startCutin();
			b_Ready = true;
		} else {
			b_Active = false;
			foreach (ELEMENT color in srcColorList) {
				// Only cells of this color for which IsBlock() holds are considered.
				var p1 = SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks.WithIndex().Where(x => x.Element.element == color && x.Element.IsBlock());
				// Ordering by fresh Guids shuffles the matches before Take. p1 is re-run for
				// Count, so num 0 takes every match.
				var gp2 = p1.OrderBy(x => Guid.NewGuid()).Take(num == 0 ? p1.Count() : num);

				foreach (var item in gp2) {
					if (type.Contains("multiply")) {
						// In "multiply" mode the result is truncated: specialPow 10 with rate 1.5
						// becomes 15, and 7 with rate 0.5 becomes 3.
						float tmpPower = item.Element.specialPow * rate;
						item.Element.specialPow = (int)tmpPower;
					} else {
						// Otherwise rate is divided by the combo damage rate and floored before
						// being added. Rate 1.5 with dmgRateCombo 0.5 adds 3.
						int tmpPower = Mathf.FloorToInt(Mathf.Max(0, rate) / (float)SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo);
						item.Element.specialPow += tmpPower;
					}

					Vector3 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(item.X, item.Y);
					SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.CHANGE, pos, ELEMENT.WHITE);
				}
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_convert", true);

			return RESULT.DIRECT;
		}
		return RESULT.IDLE;
	}
}
