/*
 * Runs a skill that destroys field blocks in one of several ways, chosen by the type string given
 * at construction. After StartSkill, Update waits for the cut-in image to load, starts the cut-in
 * on one call, and applies the effect on the next. Each mode reduces to a predicate over block
 * elements, and BreakBlock applies it to every occupied cell.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SkillAllBreak : Skill
{
	private string type;
	private int num;
	private string rm_color;
	/// <summary>
	/// rm_color is kept as a raw string and is turned into an element list only when a mode that
	/// uses it runs; num matters only to the "random" mode.
	/// </summary>
	public SkillAllBreak(int skillID,int imageID,int elementID,string type,string rm_color,int num)
	{
		this.Id = skillID;
		this.ElementID = elementID;
		this.type = type;
		this.rm_color = rm_color;
		this.num = num;
		this.createCutin(skillID,imageID,elementID);
	}
	
	~SkillAllBreak()
	{	
	}

	public override void StartSkill()
	{
		this.b_Active = true;
		this.b_Ready = false;
	}
	/// <summary>
	/// Update runs in two passes. The first ready pass only starts the cut-in and returns IDLE. The
	/// next pass clears b_Active, runs the chosen break and returns MOVE_BLOCK. A type that matches
	/// no case breaks nothing but still returns MOVE_BLOCK.
	/// </summary>
	public override Skill.RESULT Update()
	{
		if(this.b_Active == false)	return Skill.RESULT.IDLE;
		if(this.IsLoadTexture == false)	return Skill.RESULT.IDLE;//一枚絵のロードが終わってない場合は、この先のUpdateは行わない

		if(this.b_Ready == false)
		{
			this.b_Ready = true;
			this.startCutin();//まず、カットインを起動する。
		}
		else
		{	
			//parameterに従って
			//それぞれの処理を分岐
			this.b_Active = false;
			switch( this.type )
			{
				case "all":
					BreakAll();
					break;
				case "self":
					// The "self" case keeps blocks of the skill's own element and breaks every
					// other element.
					BreakOtherTargetElement( (ELEMENT)this.ElementID );
					break;
				case "other_target":
					BreakOtherTargetElement( this.rm_color );
					break;
				case "target":
					BreakTargetElement( this.rm_color );
					break;
				case "random":
					BreakRandomElement( this.num , this.rm_color );
					break;
			}
 
			return Skill.RESULT.MOVE_BLOCK;
		}
		return Skill.RESULT.IDLE;
	}

	private void BreakAll()
	{
		//noオプションで全破壊
		BreakBlock();
	}

	private void BreakOtherTargetElement( ELEMENT element )
	{
		BreakBlock( delegate( ELEMENT elem ){ return (elem!=element); } );
	}

	private void BreakOtherTargetElement( string rm_color )
	{
		rm_color = rm_color ?? string.Empty;
		List<ELEMENT> elementList = string2ElementList( rm_color );
		BreakBlock( delegate( ELEMENT elem ){ return (!elementList.Contains(elem)); } );
	}

	private void BreakTargetElement( string rm_color )
	{
		rm_color = rm_color ?? string.Empty;
		List<ELEMENT> elementList = string2ElementList( rm_color );
		BreakBlock( delegate( ELEMENT elem ){ return (elementList.Contains(elem)); } );
	}

	private void BreakRandomElement( int num , string rm_color )
	{
		rm_color = rm_color ?? string.Empty;
		List<ELEMENT> elements = string2ElementList( rm_color );
		List<ELEMENT> selected = new List<ELEMENT>();
		List<ELEMENT> candList = new List<ELEMENT>();

		// Only element values 0 through 4 that appear in rm_color become candidates, so any other
		// listed element is ignored here.
		for( int elem=0; elem<5; ++elem )
		{
			ELEMENT e = (ELEMENT)elem;
			if( elements.Contains( e ) )
			{
				candList.Add( e );
			}
		}

		// Picks are made without replacement. For example, three candidates with num 2 breaks two
		// distinct elements, and num 5 breaks all three. If num is zero or negative, nothing is
		// selected.
		int count = Mathf.Min( num , candList.Count );
		for( int i=0; i<count ; ++i )
		{
			int idx = UnityEngine.Random.Range( 0 , candList.Count );
			ELEMENT elem = candList[idx];
			candList.Remove( elem );
			selected.Add( elem );
		}

		BreakBlock( delegate( ELEMENT elem ){ return (selected.Contains(elem)); } );
	}

	/// <summary>
	/// With no predicate, every occupied cell is broken. The scan covers all FIELD_W columns and
	/// all FIELD_H2 rows.
	/// </summary>
	private void BreakBlock( Func<ELEMENT, bool> IsBreak = null )
	{
		if( IsBreak == null ) IsBreak = delegate( ELEMENT elem ){ return true; };

		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		for(int j=0;j<global.FIELD_H2;j++)
		{
			for(int i=0;i<global.FIELD_W;i++)
			{
				// Cells flagged BLOCK_NOBLOCK hold no block, so they are skipped before the
				// predicate is asked about their element.
				if( !field.GemManager.fieldBlocks[i, j].Test( BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK ) &&
					IsBreak( field.GemManager.fieldBlocks[i, j].getElement() ) )
				{
					field.GemManager.BreakGem(i, j, true);
					field.GemManager.ReleaseBlockObject(i, j);
				}	
			}
		}

		// The sound plays once per call, even when no cell matched.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_break_all", true);
	}
}
