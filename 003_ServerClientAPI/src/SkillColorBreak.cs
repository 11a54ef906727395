/*
 * Runs a skill that marks blocks of one element for removal instead of breaking them directly, and
 * returns FIELD so the field can act on the marks. A positive num marks that many randomly picked
 * blocks of the element. Otherwise every unlocked block of that element above the bottom row is
 * marked.
 */
using UnityEngine;

public class SkillColorBreak : Skill
{
	ELEMENT elemRm = ELEMENT.NONE;
	int num;
	public SkillColorBreak(int skillID,int imageID,int elementID,ELEMENT elemRm,int num)
	{
		this.Id = skillID;
		this.ElementID = elementID;
		
		this.createCutin(skillID,imageID,elementID);

		this.elemRm = elemRm;
		this.num = num;
	}
	
	~SkillColorBreak()
	{	
	}

	public override void StartSkill()
	{
		this.b_Active = true;
		this.b_Ready = false;
		// ELEMENT.NONE is resolved to the element of the diver at Index. That value overwrites
		// elemRm, so later activations keep the element resolved here.
		if( elemRm == ELEMENT.NONE ) elemRm = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver( Index ).Element;
	}
	public override Skill.RESULT Update()
	{
		if(this.b_Active == false)	return Skill.RESULT.IDLE;
		if(this.IsLoadTexture == false)	return Skill.RESULT.IDLE;//一枚絵のロードが終わってない場合は、この先のUpdateは行わない

		if(this.b_Ready == false)
		{
			this.startCutin();
			SingletonMonoBehaviour<GameSystem>.Instance.field.SetSkillSETag( "dvrskl_wallbreak" );
			this.b_Ready = true;
		}
		else
		{	
			this.b_Active = false;
			GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
			// Each random pick that fails is skipped, so fewer than num blocks can be marked.
			// RandomPosStatusStart is called before the picks begin.
			if( num > 0 )
			{
				field.GemManager.RandomPosStatusStart();
				int x = 0;
				int y = 0;
				for(int i=0;i<num;i++)
				{
					if( field.GemManager.RandomPosElem( ref x , ref y , elemRm ) )
					{
						BlockObject block = getBlock( x , y );
						block.Set( BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE );
					}
				}
			}
			else
			{
				//全部破壊
				int w = global.FIELD_W;
				int h = global.FIELD_H2;
				// The loop stops at h-1, so the last of the FIELD_H2 rows is never marked. Blocks
				// flagged BLOCK_LOCK are left alone.
				for(int j=0;j<(h-1);j++)
				{
					for(int i=0;i<w;i++)
					{
						if( !field.GemManager.fieldBlocks[i, j].Test( BlockObject.BLOCK_STATUS.BLOCK_LOCK ) &&
							field.GemManager.fieldBlocks[i, j].getElement() == elemRm )
						{
							BlockObject block = getBlock( i , j );
							block.Set( BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE );
						}
					}
				}
			}

			return Skill.RESULT.FIELD;
		}
		return Skill.RESULT.IDLE;
	}
}
