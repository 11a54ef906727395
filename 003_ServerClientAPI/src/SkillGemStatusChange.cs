/*
 * Runs in two steps: one Update call starts the cut-in, and the next asks the enemy attack manager
 * to clear attack blocks across the field, passing the stored type string through unchanged. Every
 * cell is visited, or only cells whose gem matches elemSrc when a source element was accepted.
 * StartSkill arms the skill, and Update returns IDLE until the texture is loaded and the cut-in
 * has started. It returns DIRECT once the clearing pass has run.
 */
using System;
using UnityEngine;

public class SkillGemStatusChange : Skill
{
    private String type;
    private ELEMENT elemSrc = ELEMENT.NONE;
    public SkillGemStatusChange(int skillID, int imageID, int elementID, ELEMENT elemSrc, String type )
    {
        this.Id = skillID;
        this.ElementID = elementID;
        this.createCutin(skillID, imageID, elementID);
        this.type = type;
        // elemSrc stays NONE unless the given element passes IsLessMulti, so a rejected source
        // element makes Update clear every cell instead of filtering by element.
        if (ElementUtil.IsLessMulti(elemSrc))
        {
            this.elemSrc = elemSrc;
        }
    }
    ~SkillGemStatusChange()
    {
    }

    public override void StartSkill()
    {
        b_Active = true;
        b_Ready = false;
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
        // The first ready call only starts the cut-in and falls through to IDLE, and the next call
        // does the work and deactivates the skill.
        if (b_Ready == false)
        {
            b_Ready = true;
            this.startCutin();
        }
        else
        {
            b_Active = false;
            GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
            int width = FIELD_W;
            int height = FIELD_H2;
            if (ElementUtil.IsNone(this.elemSrc))
            {
                // y stops before height - 1, so with FIELD_H2 rows only rows 0 to FIELD_H2 - 2 are
                // visited.
                for (int y = 0; y < height - 1; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        this.ClearEnemyAtkBlock(x, y, this.type);
                    }
                }
            }
            else
            {
                for (int y = 0; y < height - 1; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        if (field.GemManager.fieldBlocks[x, y].getElement() == this.elemSrc)
                        {
                            this.ClearEnemyAtkBlock(x, y, this.type);
                        }
                    }
                }
            }
            return RESULT.DIRECT;
        }
        return RESULT.IDLE;
    }
    private void ClearEnemyAtkBlock(int x, int y, String type)
    {
        SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, type);
    }

}
