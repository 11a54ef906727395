/*
 * A heal skill that starts its cut-in on one Update call and applies its effect on the next. It
 * computes the heal in one of three ways: the base amount scaled by a rate for the owner diver's
 * type, a percentage of the diver manager's MaxHitpoint read from skill data, or the fixed
 * heal_point. With no target element, the amount goes straight to the diver manager and DIRECT is
 * returned. Otherwise, matching field gems are only marked BLOCK_SKILL_RESERVE and FIELD is
 * returned.
 */
using UnityEngine;

public class SkillHeal : Skill
{
    /// <summary>
    /// Also reported, truncated to int, by SkillElementPower, and can be replaced between uses
    /// through ResetHealPoint.
    /// </summary>
    private float heal_point;
    private ELEMENT elemSc;
    private bool b_DiverHealPoint = false;
    private bool b_HealHPPercent = false;  // HPを指定％回復する
    private DiverObject ownerDiver;

    public SkillHeal(int skillID, int imageID, int elementID, DiverObject ownerDiver, ELEMENT elemSc, float heal_point, bool diver_heal_point=false, bool healHPPercent=false )
    {
        this.Id = skillID;
        this.ElementID = elementID;
        this.createCutin(skillID, imageID, elementID);
        this.elemSc = elemSc;
        this.heal_point = heal_point;
        this.b_DiverHealPoint = diver_heal_point;
        this.b_HealHPPercent = healHPPercent;
        this.ownerDiver = ownerDiver;
    }

    public void ResetHealPoint(float healPoint)
    {
        this.heal_point = healPoint;
    }

    ~SkillHeal()
    {
    }
    public override void StartSkill()
    {
        b_Active = true;
        b_Ready = false;
    }
    public override ELEMENT SkillElement()
    {
        return ELEMENT.LIFE;
    }
    public override int SkillElementPower()
    {
        return (int)heal_point;
    }
    public override RESULT Update()
    {
        if (b_Active == false)
        {
            return RESULT.IDLE;
        }
        if (this.IsLoadTexture == false)
        {
            return RESULT.IDLE;
        }
        if (b_Ready == false)
        {
            // Returning IDLE right after starting the cut-in makes the heal land on the following
            // call, not on this one.
            this.startCutin();
            b_Ready = true;
            return RESULT.IDLE;
        }
        else
        {
            b_Active = false;

            float calcHealPoint;
            if (this.b_DiverHealPoint)
            {
                // Example: a heal_point of 100 and a rate of 1.5 give 150, which is cast to int
                // when applied.
                var healRate = RateUpSkill.HealRate((ELEMENT)this.ElementID, ELEMENT.NONE, this.ownerDiver.DiverType, null);
                calcHealPoint = this.heal_point * healRate;
            }
            else if (this.b_HealHPPercent)
            {
                // 指定％回復
                float healRate = float.Parse(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[this.Id].genericParamDic[0]["rate"]);
                // The rate is parsed from the "rate" entry of the first generic parameter set for
                // this skill ID. A rate of 30 with MaxHitpoint 2000 gives 600, and float.Parse
                // throws if the text is not a number.
                calcHealPoint = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.MaxHitpoint * (healRate / 100f);
            }
            else
            {
                // 指定の回復量
                calcHealPoint = this.heal_point;
            }


            if (elemSc == ELEMENT.NONE)
            {
                // When NoHeal is set, only the diver-rate heal is suppressed, and fixed or
                // percentage heals are still applied.
                if (!SingletonMonoBehaviour<GameSystem>.Instance.NoHeal)
                {
                    // The int cast truncates, so a computed 149.9 heals 149.
                    SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint((int)calcHealPoint, false);
                }
                else
                {
                    if (!this.b_DiverHealPoint)
                    {
                        SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint((int)calcHealPoint, false);
                    }
                }

                return RESULT.DIRECT;
            }

            GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
            int width = FIELD_W;
            int height = FIELD_H2;
            for (int y = 0; y < height - 1; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Cells for which Test reports the item or lock flags are skipped, even if
                    // their element matches.
                    if (field.GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM| BlockObject.BLOCK_STATUS.BLOCK_LOCK) == false)
                    {
                        if (field.GemManager.fieldBlocks[x, y].getElement() == elemSc)
                        {
                            BlockObject block = this.getBlock(x, y);
                            // Only marks the block here, and no hit points change on this path.
                            block.Set(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
                        }
                    }
                }
            }
            return RESULT.FIELD;
        }
    }

}
