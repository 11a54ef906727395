/*
 * Runs a skill that turns up to num random idle blocks of one element into MULTI blocks. Each
 * converted block carries a specialPow combo step derived from a percentage rate. The work happens
 * on the Update after the cut-in has started, and the skill returns DIRECT.
 */
using UnityEngine;

public class SkillColorChangeEx : Skill
{
	private ELEMENT elem_src;	// 変化さわる色
	private int num;			// 変更ブロック数
	private float multiRate;		// 変化後のコンボ補正.発展の率.

	public SkillColorChangeEx(int skillID,int imageID,int elementID , ELEMENT elem_src , int num , int multiRate = 0)
	{
		this.Id = skillID;
		this.ElementID = elementID;
		
		this.createCutin(skillID,imageID,elementID);
		this.elem_src = elem_src;

		// Values of num below one are raised to one.
		if( num < 1 )
		{
			num = 1;
		}
		this.num = num;

		// The rate is a percentage with a floor of 1.0. For example, 150 becomes 1.5, while 50 and
		// the default of 0 both become 1.0.
		this.multiRate = Mathf.Max( 1.0f , multiRate / 100.0f );
	}
	~SkillColorChangeEx()
	{	
	}

	public override void StartSkill()
	{
		this.b_Active = true;
		this.b_Ready = false;
	}
	public override Skill.RESULT Update()
	{
		if(this.b_Active == false)	return Skill.RESULT.IDLE;
		if(this.IsLoadTexture == false)	return Skill.RESULT.IDLE;//一枚絵のロードが終わってない場合は、この先のUpdateは行わない

		if(this.b_Ready == false)
		{

			this.startCutin();
			this.b_Ready = true;
			return Skill.RESULT.IDLE;
		}


		this.b_Active = false;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		field.GemManager.RandomPosStatusStart();
		int x = 0;
		int y = 0;

		int num_changed = 0;

		int w = FIELD_W;
		int h = (FIELD_H2-1);
		// max only caps the number of attempts at the cell count of the rows in use. The loop ends
		// earlier on the first failed pick or once num blocks have changed.
		int max = w * h;

		for( int i=0 ; i < max ; ++i )
		{
			if( field.GemManager.RandomPosStatusElemNoOverlap( ref x , ref y , BlockObject.BLOCK_STATUS.BLOCK_IDLE , elem_src , false ) )
			{
				field.LookBlock(x,y);
				field.GemManager.ChangeBlockElementOnly( x, y, ELEMENT.MULTI );

				// For example, rate 1.5 with dmgRateCombo 0.25 gives floor(0.5 / 0.25) = 2. Rate
				// 1.0 always gives 0.
				int comboStep = Mathf.FloorToInt( Mathf.Max(0,(multiRate - 1))/ SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo );
				field.GemManager.fieldBlocks[x,y].specialPow = comboStep;
				++num_changed;
			}
			else
			{
				break;
			}

			// The sound plays only when the full num is reached. A run cut short by a failed pick
			// converts blocks silently.
			if( num <= num_changed )
			{
				bool bUsed = false;
				playConvertSE(bUsed);
				break;	
			}
		}

		return Skill.RESULT.DIRECT;			
	}
}
