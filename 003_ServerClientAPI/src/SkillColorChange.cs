/*
 * Runs a skill that recolours blocks, mapping the nth source element to the nth destination
 * element. It has three modes: per-pair counts taken from a generic "num" parameter, the same
 * random count for every pair, or converting every matching block on the field. Item blocks go
 * through ChangeItemBlock, which can reset an enemy attack. A convert sound plays if any change is
 * reported.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillColorChange : Skill
{
	private List<ELEMENT> elemsSrc;
	private List<ELEMENT> elemsDst;
	private int num;

	private List<int> multiNum = null;

	public SkillColorChange(int skillID,int imageID,int elementID,string elemsSrc,string elemsDst,int num,List<Dictionary<string,string>> genericParam)
	{
		this.Id = skillID;
		this.ElementID = elementID;
		
		this.createCutin(skillID,imageID,elementID);
		this.elemsSrc = string2ElementList(elemsSrc);
		this.elemsDst = string2ElementList(elemsDst);
		// Lists of different lengths are only logged. Later lookups clamp the index, so the
		// shorter list repeats its last entry. For example, sources "a,b,c" with destination "d"
		// send all three to d.
		if( this.elemsSrc.Count != this.elemsDst.Count ) Debug.LogError("Skill Convert param error");

		this.num = num;

		// When several dictionaries carry "num", the last one read wins.
		if(  genericParam.Count > 0 )
		{
			foreach( Dictionary<string,string> val in genericParam )
			{
				if( val.ContainsKey( "num" ) )
				{
					multiNum = string2IntList( val["num"] );
				}
			}
		}
	}
	~SkillColorChange()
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
			// The first ready pass only starts the cut-in. The conversion happens on the following
			// Update.
			return Skill.RESULT.IDLE;
		}

		bool bChangedColor = false;
		bool bSetRemain = false;

		this.b_Active = false;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;

		if( multiNum != null )
		{
			field.GemManager.RandomPosStatusStart();
			int x = 0;
			int y = 0;
			for(int srcBase=0;srcBase<Mathf.Max(elemsSrc.Count,elemsDst.Count);srcBase++)
			{
				// multiNum is clamped the same way as the element lists. For example, multiNum [2]
				// with three pairs converts up to two blocks for each pair.
				for(int i=multiNum[Mathf.Min(multiNum.Count-1,srcBase)]; i > 0 ; --i)
				{
					ELEMENT elemBefore = elemsSrc[Mathf.Min(elemsSrc.Count-1,srcBase)];
					ELEMENT elemAfter = elemsDst[Mathf.Min(elemsDst.Count-1,srcBase)];

					// A failed random pick leaves that attempt without a change. The loop keeps
					// trying for the remaining count.
					bSetRemain = field.GemManager.RandomPosElem( ref x , ref y , elemBefore );
					if( bSetRemain )
					{
						bChangedColor = ChangeColor( x , y , elemBefore , elemAfter );
					}
				}
			}
		}
		else if(num > 0)
		{
			field.GemManager.RandomPosStatusStart();
			int x = 0;
			int y = 0;
			for(int srcBase=0;srcBase<Mathf.Max(elemsSrc.Count,elemsDst.Count);srcBase++)
			{
				for(int i=0;i<num;i++)
				{
					ELEMENT elemBefore = elemsSrc[Mathf.Min(elemsSrc.Count-1,srcBase)];
					ELEMENT elemAfter = elemsDst[Mathf.Min(elemsDst.Count-1,srcBase)];

					bSetRemain = field.GemManager.RandomPosElem( ref x , ref y , elemBefore );
					if( bSetRemain )
					{
						bChangedColor = ChangeColor( x , y , elemBefore , elemAfter );
					}
				}
			}

		}
		else
		{
			// Whole-field mode skips the bottom row, as the h-1 bound shows. It goes through the
			// field once for each source/destination pair, so a block converted by an earlier pair
			// can match a later pair's source.
			int w = FIELD_W;
			int h = FIELD_H2;
			for(int i=0;i<Mathf.Max(elemsSrc.Count,elemsDst.Count);i++)
			{
				for(int j=0;j<(h-1);j++)
				{
					for(int x=0;x<w;x++)
					{
						BlockObject b = field.GemManager.fieldBlocks[x, j];
						ELEMENT elemBefore = elemsSrc[Mathf.Min(elemsSrc.Count-1,i)];
						ELEMENT elemAfter = elemsDst[Mathf.Min(elemsDst.Count-1,i)];

						// Item blocks never go through the element comparison. ChangeItemBlock
						// decides whether they change, based on the source element.
						if( b.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM) )
						{
							ChangeItemBlock( x , j , elemBefore , elemAfter );
						}
						else if( b.getElement() == elemBefore )
						{
							field.LookBlock(x, j);
							if( field.GemManager.ChangeBlockElementOnly( x, j, elemAfter ) )
								bChangedColor = true;
						}
					}
				}
			}
		}
	
		if( bChangedColor ) playConvertSE(elemsSrc.Contains( ELEMENT.PURPLE) );

		// DIRECT is returned in every mode, including when nothing changed.
		return Skill.RESULT.DIRECT;			
	}

	private bool ChangeColor( int x , int y , ELEMENT src , ELEMENT dst )
	{
		bool bChangedColor = false;

		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		field.LookBlock(x, y);
		// LookBlock runs before the item check, so it is applied to item blocks too.
		if( field.GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM) )
		{
			bChangedColor = ChangeItemBlock( x , y , src , dst );
		}
		else if( field.GemManager.ChangeBlockElementOnly( x, y, dst ) )
			bChangedColor = true;

		return bChangedColor;
	}

	private bool ChangeItemBlock( int x , int y , ELEMENT src , ELEMENT dst )
	{
		bool bResult = false;

		// Only an ENEMY_SP source has an effect on an item block: it resets the witch-breathe
		// enemy attack at this cell to the destination element. Any other source returns false and
		// leaves the block as it is.
		if( src == ELEMENT.ENEMY_SP )
		{
			EnemyAttackManager manager  = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager;
			EnemyAttackWitchBreathe attack = manager.eatkLists[EnemyAttackManager.EnemyAttackTypes.EATK_WITCH_BREATHE] as EnemyAttackWitchBreathe;
			attack.Reset( x , y , dst );
			bResult = true;
		}

		return bResult;

	}

	/// <summary>
	/// Splits on commas and parses each piece. For example, "2,1,3" gives [2,1,3]. A piece that is
	/// not an integer makes int.Parse throw.
	/// </summary>
	private List<int> string2IntList( string param )
	{
		List<int> list = new List<int>();

    	string[] aryElement = param.Split(',');
		foreach( string elem in aryElement )
		{
			list.Add( int.Parse( elem ) );
		}

		return list;
	}
}
