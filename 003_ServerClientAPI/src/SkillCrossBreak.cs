/*
 * Runs a player-targeted cross-shaped break built on SkillRectBreak. The player taps a block to
 * preview a plus shape of reserved cells with markers, then taps the same block again to confirm.
 * Update polls the input every frame, and when the selection panel closes it returns FIELD if the
 * skill is ready, or END/DIRECT otherwise. posXY is shared scratch space that is filled by
 * makeCrossPosXY and cleared by each caller after use.
 */
using UnityEngine;

public class SkillCrossBreak : SkillRectBreak {

	public SkillCrossBreak( int skillID , int imageID , int elementID , int left , int top , int right , int bottom , float heal_point	)
        : base( skillID , imageID , elementID , left , top , right , bottom , heal_point )
	{
		// Each arm of the cross is forced to reach at least one cell. For example, left 0 and
		// right 0 become -1 and +1.
		if( -1 < rc_left ) rc_left = -1;
		if( rc_right < 1 ) rc_right = 1;

		if( -1 < rc_top ) rc_top = -1;
		if( rc_bottom < 1 ) rc_bottom = 1;
	}

	public override Skill.RESULT Update()
	{
		if(this.b_Active == false)	return Skill.RESULT.IDLE;
		if(this.IsLoadTexture == false)	return Skill.RESULT.IDLE;

		selectBlock();
		
		// While updateSelPanel returns true, only the close button is checked. Once it returns
		// false, the skill ends one way or another.
		if( !updateSelPanel() )
		{
			this.b_Active = false;
			if( Ready() )
			{				
				setBreakSE();

				this.startCutin();
		
				b_skill_ready = false;
				return Skill.RESULT.FIELD;
			}
			else
			{
				releaseSelBlock();
				// A cancelled selection returns END. Otherwise DIRECT is returned and nothing is
				// broken.
				if( isCancel() )
				{
					return Skill.RESULT.END;
				}
				else
				{
					return Skill.RESULT.DIRECT;
				}
			}
		}
		else
		{
			if( this.isCloseButtonOn() )
			{
				releaseSelBlock();
				this.closeSelPanel();
				cancel();
			}
		}
		

		return Skill.RESULT.IDLE;
	}

	/// <summary>
	/// Fills posXY with flat x,y pairs: a clamped row through cy, then a clamped column through cx.
	/// The centre cell appears twice. For example, cx 0, cy 2 with arms of -1 to +1 gives x 0 and 1
	/// on row 2, then rows 1 to 3 on column 0.
	/// </summary>
	private void makeCrossPosXY(  int cx , int cy )
	{
		int posLeft   = Mathf.Max( cx + rc_left , 0 );
		int posTop    = Mathf.Max( cy + rc_top , 0 );
		int posRight  = Mathf.Min( cx + rc_right , FIELD_W-1 );
		int posBottom = Mathf.Min( cy + rc_bottom , FIELD_H1-1 );

		posXY.Clear();

		for( int i=posLeft ; i <= posRight ; ++i )
		{
			posXY.Add(i);
			posXY.Add(cy);
		}
		for( int i=posTop ; i <= posBottom ; ++i )
		{
			posXY.Add(cx);
			posXY.Add(i);
		}
	}

	private bool selectBlock()
	{
		// b_Lock is set on confirmation, so later input is ignored.
		if( b_Lock == true )
		{
			return false;
		}

		if( Input.GetMouseButtonDown(0) )
		{
			b_Touch = true;
		}
		
		if( Input.GetMouseButtonUp(0) )
		{
			b_Touch = false;
			Vector2 pos = SingletonMonoBehaviour<GameSystem>.Instance.param.getScreenToBlockPos( Input.mousePosition );	// 選択ブロック
			int _x = (int)pos.x;
			int _y = (int)pos.y;
			if( (0 <= _x && _x <= FIELD_W-1 ) 
				&& (0 <= _y && _y <= FIELD_H1-1 ) )
			{
				BlockObject block = getBlock( _x , _y );
				if( block.IsBlock() )
				{
					// A second release on the block that is already selected confirms the skill
					// and closes the panel. The return value of true marks only this case.
					if( sel_block == block )
					{
						b_skill_ready = true;
						b_Lock = true;
						this.setTouchIconBlockPos( _x , _y , false );
						closeSelPanel();
						return true;
					}
					else
					{
						// The label fade is reset only when the touch icon is not yet showing,
						// which is the first selection.
						if( this.isActiveTouchIcon() == false )
						{
							textFade[0] = false;
							textFade[1] = true;
							this.resetLabelScroll();
						}
						this.setTouchIconBlockPos( _x , _y , true );
						releaseSelBlock();
						sel_block = block;
					
						setBlockStatusReserve( sel_block );
					}
				}
			}
		}

		// While the button is held, moving onto a different block drops the current selection and
		// its reserved cross.
		if( b_Touch )
		{
			Vector2 pos = SingletonMonoBehaviour<GameSystem>.Instance.param.getScreenToBlockPos( Input.mousePosition );
			int _x = (int)pos.x;
			int _y = (int)pos.y;
			if( _x >= 0 && _y >= 0 )
			{
				BlockObject block = getBlock( _x , _y );
				if( sel_block != block )
				{
					releaseSelBlock();
					sel_block = null;
				}
			}
		}
		return false;
	}

	private void setBlockStatusReserve( BlockObject selblock )
	{
		int _x = selblock.GetX();
		int _y = selblock.GetY();

		makeCrossPosXY( _x , _y );
		for( int i=0; i < posXY.Count ; i+= 2 )
		{
			_x = posXY[i+0];
			_y = posXY[i+1];
			
			BlockObject b = getBlock( _x , _y );
			// Only cells that hold a block are reserved and marked. Empty cells in the cross are
			// skipped.
			if( b.IsBlock() )
			{
				b.Set( BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE );
				setMarker( _x , _y );
			}
		}
		posXY.Clear();
	}

	private void releaseBlockStatusReserve( BlockObject selblock )
	{
		int _x = selblock.GetX();
		int _y = selblock.GetY();

		makeCrossPosXY( _x , _y );
		for( int i=0; i < posXY.Count ; i+= 2 )
		{
			_x = posXY[i+0];
			_y = posXY[i+1];
			
			BlockObject b = getBlock( _x , _y );
			// Only the reserve flag is cleared. All markers are then released at once.
			if( b.Test( BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE ) )
			{
				b.Clear( BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE );
			}
		}
		posXY.Clear();
		releaseMarker();
	}

	private void releaseSelBlock( )
	{
		if( sel_block != null )
		{
			releaseBlockStatusReserve( sel_block );
			sel_block = null;
		}
	}

	/// <summary>
	/// Clears any reserved cross so that no reserve flags stay on the field after the skill ends.
	/// </summary>
	public override void EndSkill()
	{
		releaseSelBlock();
	}
}
