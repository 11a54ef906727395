/*
 * Lets the player pick a block through a selection panel, reserves a rectangle of blocks around
 * it, and confirms the choice when the same block is tapped a second time. StartSkill must run
 * first, because Update returns IDLE while b_Active is false. On each frame, Update calls
 * selectBlock to read mouse input. setBlockStatusReserve and releaseBlockStatusReserve set and
 * clear the reserve flag over the cells that makeRectPosXY lists. When updateSelPanel reports the
 * panel is finished, a true Ready() picks a sound tag, starts the cutin and returns FIELD.
 * Otherwise the selection is released and END or DIRECT is returned.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 矩形範囲破壊のスキル
/// </summary>
public class SkillRectBreak : Skill
{
	/// <summary>
	/// Currently chosen block, or null. While it is non-null, its rectangle carries
	/// BLOCK_SKILL_RESERVE flags and markers.
	/// </summary>
	protected BlockObject			sel_block;
	protected bool					b_Touch;
	/// <summary>
	/// Set when the choice is confirmed. Until Reset clears it, selectBlock ignores all input.
	/// </summary>
	protected bool					b_Lock;

	/// <summary>
	/// 矩形範囲
	/// </summary>
	protected int					rc_left;
	protected int					rc_top;
	protected int					rc_right;
	protected int					rc_bottom;

	/// <summary>
	/// Flat list of x,y pairs filled by makeRectPosXY. Each reserve or release pass clears it after
	/// use.
	/// </summary>
	protected List<int>				posXY = new List<int>();

	public SkillRectBreak(
		int skillID,
		int imageID,
		int elementID,
		int left, int top, int right, int bottom,
		float heal_point)
	{
        Id								= skillID;
        ElementID						= elementID;
        createCutin(skillID, imageID, elementID);

        createSelPanel();
		createTouchIcon();

		sel_block       = null;
		b_Touch         = false;

		rc_left			= left;
		rc_top			= top;
		rc_right		= right;
		rc_bottom		= bottom;

		HealPoint		= heal_point;
	}
	~SkillRectBreak()
	{
	}

	public override ELEMENT SkillElement()
	{
		// Counts as a LIFE skill only when it heals a positive amount.
		return ((HealPoint > 0.0f) ? ELEMENT.LIFE : ELEMENT.NONE);
	}

	public override int SkillElementPower()
	{
		// The cast truncates, so a HealPoint of 2.9 reports a power of 2.
		return (int)HealPoint;
	}

	public override void StartSkill()
	{
		Reset();
		b_Active        = true;

		startSelPanel();
	}
	
	public override Skill.RESULT Update()
	{
		if(!b_Active)
		{
			return Skill.RESULT.IDLE;
		}
		if(!this.IsLoadTexture)
		{
			return Skill.RESULT.IDLE;
		}

		selectBlock();
		// The panel has finished, so the skill stops being active in either branch.
		if(!updateSelPanel())
		{
			b_Active = false;
			if(Ready())
			{
				setBreakSE();
				startCutin();

				// Clears the confirmation flag that selectBlock set, so a later activation starts
				// unconfirmed.
				b_skill_ready = false;
				return Skill.RESULT.FIELD;
			}
			else
			{
				releaseSelBlock();
				if(isCancel())
				{
					return RESULT.END;
				}
				return Skill.RESULT.DIRECT;
			}
		}

		// The reservation is released before the panel closes, so no blocks stay flagged after a
		// cancel.
		if(isCloseButtonOn())
		{
			releaseSelBlock();
			closeSelPanel();
			cancel();
		}

		// 終了
		return Skill.RESULT.IDLE;
	}

	/// <summary>
	/// Offsets are relative to the centre and clipped to columns 0–6 and rows 0–7. For example,
	/// offsets -1,-1,1,1 at (0,3) give columns 0–1 and rows 2–4, which is 6 pairs in row order.
	/// </summary>
	private void makeRectPosXY(int cx, int cy)
	{
		int left	= Mathf.Max((cx + rc_left) , 0);
		int top		= Mathf.Max((cy + rc_top) , 0);
		int right	= Mathf.Min((cx + rc_right) , 6);
		int bottom	= Mathf.Min((cy + rc_bottom) , 7);

		posXY.Clear();
		for(int j=top; j<=bottom; j++)
		{
			for(int i=left; i<=right; i++)
			{
				posXY.Add(i);
				posXY.Add(j);
			}
		}
	}

	private bool selectBlock()
	{
		if(b_Lock)
		{
			return false;
		}

		if(Input.GetMouseButtonDown(0))
		{
			b_Touch		= true;
		}

		if(Input.GetMouseButtonUp(0))
		{
			b_Touch		= false;

			// Acts only when the button is released over a cell inside the 7×8 grid.
			Vector2 pos = SingletonMonoBehaviour<GameSystem>.Instance.param.getScreenToBlockPos(Input.mousePosition);
			int block_x = (int)pos.x;
			int block_y = (int)pos.y;
			int block_max_x = 6;
			int block_max_y = 7;

			if( 0 <= block_x && block_x <= block_max_x &&
				0 <= block_y && block_y <= block_max_y )
			{
				BlockObject block = getBlock(block_x, block_y);
				if(block.IsBlock())
				{
					// 同じブロックをクリックしたら確定
					if(sel_block == block)
					{
						b_skill_ready = true;
						b_Lock = true;
						setTouchIconBlockPos(block_x, block_y, false);
						closeSelPanel();
						return true;
					}
					else
					{
						// On the first pick of a session, the two text fades are swapped and the
						// label scroll restarts.
						if(!isActiveTouchIcon())
						{
							textFade[0] = false;
							textFade[1] = true;
							resetLabelScroll();
						}

						setTouchIconBlockPos(block_x, block_y, true);
						// The previous rectangle is released first, so only one rectangle is
						// flagged at a time.
						releaseSelBlock();
						sel_block = block;
						setBlockStatusReserve(sel_block);
					}
				}
			}
		}

		// While the pointer is held, moving it off the selected block drops the selection. Only
		// the lower bounds are checked here.
		if(b_Touch)
		{
			Vector2 pos = SingletonMonoBehaviour<GameSystem>.Instance.param.getScreenToBlockPos(Input.mousePosition);
			int block_x = (int)pos.x;
			int block_y = (int)pos.y;
			if( 0 <= block_x  && 0 <= block_y )
			{
				BlockObject block = getBlock(block_x, block_y);
				if(sel_block != block)
				{
					releaseSelBlock();
					sel_block = null;
				}
			}
		}
		return false;
	}

	public override void Reset()
	{
		sel_block       = null;
		b_Touch         = false;
		b_Lock          = false;
		b_Active        = false;
	}

	private void setBlockStatusReserve(BlockObject selblock)
	{
		int cx = selblock.GetX();
		int cy = selblock.GetY();
		makeRectPosXY(cx, cy);

		for(int ii=0; ii<posXY.Count; ii+=2)
		{
			cx = posXY[ii+0];
			cy = posXY[ii+1];
			BlockObject block = getBlock(cx, cy);
			// Only real blocks get flagged and marked. Empty cells inside the rectangle are
			// skipped.
			if(block.IsBlock())
			{
				block.Set(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
				setMarker(cx, cy);
			}
		}
		posXY.Clear();
	}

	private void releaseBlockStatusReserve(BlockObject selblock)
	{
		int cx = selblock.GetX();
		int cy = selblock.GetY();
		makeRectPosXY(cx, cy);
		for(int ii=0; ii<posXY.Count; ii+=2)
		{
			cx = posXY[ii+0];
			cy = posXY[ii+1];
			BlockObject block = getBlock(cx, cy);
			// Only cells that still carry the reserve flag are cleared.
			if(block.Test(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE))
			{
				block.Clear(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
			}
		}
		posXY.Clear();
		releaseMarker();
	}

	void releaseSelBlock()
	{
		if(sel_block != null)
		{
			releaseBlockStatusReserve(sel_block);
			sel_block = null;
		}
	}

	protected void setBreakSE()
	{
		// The values are spans minus one: a single cell gives 0,0 and "pointburst". Offsets
		// 0,-7,0,0 give width 0 and height 7, which is "wallbreak". A rectangle spanning both axes
		// sets no tag.
		int wid = (rc_right - rc_left);
		int hei = (rc_bottom - rc_top);
		if(wid == 0 && hei == 0)
		{
			SingletonMonoBehaviour<GameSystem>.Instance.field.SetSkillSETag("dvrskl_pointburst");
		}
		else if(wid == 0)
		{
			if(hei < 7)
			{
				SingletonMonoBehaviour<GameSystem>.Instance.field.SetSkillSETag("dvrskl_wallcut");
			}
			else
			{
				SingletonMonoBehaviour<GameSystem>.Instance.field.SetSkillSETag("dvrskl_wallbreak");
			}
		}
		else if(hei == 0)
		{
			if(wid < 7)
			{
				SingletonMonoBehaviour<GameSystem>.Instance.field.SetSkillSETag("dvrskl_linecut");
			}
			else
			{
				SingletonMonoBehaviour<GameSystem>.Instance.field.SetSkillSETag("dvrskl_linebreak");
			}
		}
	}

	public override void EndSkill()
	{
		// Drops any reservation that is still held when the skill ends.
		releaseSelBlock();
	}
}
