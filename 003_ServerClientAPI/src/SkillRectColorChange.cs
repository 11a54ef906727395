/*
 * Uses the same select-and-confirm flow as the rectangle break, but performs the colour change
 * itself. When the panel finishes and Ready() is true, only the cutin starts and b_Active stays
 * set. On a later frame where Ready() is false, every cell in posXY that still carries the reserve
 * flag and is not an item is turned to elem_dst. Order matters here: posXY is filled by
 * setBlockStatusReserve and emptied only by releaseSelBlock, so the recolour loop must run before
 * the release. A rectangle of all-zero offsets turns on a single-cell mode, which refuses blocks
 * that cannot change and shows an NG marker.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 矩形範囲色変化のスキル
/// </summary>
public class SkillRectColorChange : Skill
{
	protected BlockObject	sel_block;
	protected bool			b_Touch;
	protected bool			b_Lock;
	/// <summary>
	/// True only for a single-cell rectangle; otherwise it keeps its default of false.
	/// </summary>
	protected bool			b_One;

	/// <summary>
	/// 矩形範囲
	/// </summary>
	protected int			rc_left;
	protected int			rc_top;
	protected int			rc_right;
	protected int			rc_bottom;

	/// <summary>
	/// Factor taken from a percentage and never below 1.0. For example, 150 becomes 1.5, and the
	/// default 0 becomes 1.0.
	/// </summary>
	protected float			multiRate;
	/// <summary>
	/// If the requested element is not a gem, the skill's own ElementID is used instead.
	/// </summary>
	protected ELEMENT		elem_dst;

	protected List<int>		posXY = new List<int>();

	public SkillRectColorChange(
		int skillID,
		int imageID,
		int elementID,
		int left, int top, int right, int bottom,
		ELEMENT elem_dst,
		int multiRate = 0 )
	{
        Id					= skillID;
        ElementID			= elementID;
        createCutin(skillID, imageID, elementID);

        createSelPanel();
		createTouchIcon();
		createTouchNg();

		sel_block       = null;
		b_Touch         = false;
		rc_left			= left;
		rc_top			= top;
		rc_right		= right;
		rc_bottom		= bottom;

		if(rc_left==0 && rc_top==0 && rc_right==0 && rc_bottom==0)
		{
			b_One		= true;
		}

		this.multiRate	= Mathf.Max(1.0f, multiRate/100.0f);
		if(ElementUtil.IsGem(elem_dst))
		{
			this.elem_dst = elem_dst;
		}
		else
		{
			this.elem_dst = (ELEMENT)ElementID;
		}
	}
	~SkillRectColorChange()
	{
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
		if(!updateSelPanel())
		{
			if(Ready())
			{
				startCutin();

				b_skill_ready = false;
				return Skill.RESULT.IDLE;
			}
			else
			{
				bool b_se_play = false;

				// From here on, posXY still holds the rectangle of the confirmed block.
				b_Active = false;

				// 実際の色変化:BLOCK_SKILL_RESERVEフラグチェック
				GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
				for(int ii=0; ii<posXY.Count; ii+=2)
				{
					int cx = posXY[ii+0];
					int cy = posXY[ii+1];

					// Item blocks keep their element even if they were reserved.
					if( field.GemManager.fieldBlocks[cx, cy].Test(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE) &&
					   !field.GemManager.fieldBlocks[cx, cy].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM) )
					{
						field.LookBlock(cx, cy);
						if(field.GemManager.ChangeBlockElementOnly(cx, cy, elem_dst) == true)
						{
							b_se_play = true;

							if(elem_dst == ELEMENT.MULTI)
							{
								// Extra power is the part of multiRate above 1, divided by the
								// combo damage rate and floored. With multiRate 1.5 and a rate of
								// 0.25, the result is floor(0.5/0.25) = 2.
								int rate		= Mathf.FloorToInt(Mathf.Max(0.0f, multiRate-1.0f) / SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo);
								field.GemManager.fieldBlocks[cx, cy].specialPow	= rate;
							}
						}
					}
				}

				// The conversion sound plays once, and only if at least one cell actually changed.
				if(b_se_play == true)
				{
					playConvertSE(ElementID == 4);
				}

				// Clears the flags, the markers and posXY.
				releaseSelBlock();
				if(isCancel())
				{
					return RESULT.END;
				}
				return Skill.RESULT.DIRECT;
			}
		}

		if(isCloseButtonOn())
		{
			releaseSelBlock();
			closeSelPanel();
			cancel();
		}

		// 終了
		return Skill.RESULT.IDLE;
	}
	
	//矩形範囲の要素を格納
	private void makeRcPosXY(int cx, int cy)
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
						hideTouchNg();
						closeSelPanel();
						return true;
					}
					else
					{
						bool f_ball = true;
						if(b_One)
						{
							GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;

							// In single-cell mode, a pick is refused when the block already has
							// the target element or is reported for the item/lock flags.
							ELEMENT elem_one = field.GemManager.fieldBlocks[block_x, block_y].getElement();
							if(elem_one == elem_dst || field.GemManager.fieldBlocks[block_x, block_y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK) == true)
							{
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
								// On the first refusal, the text fades are swapped and the touch
								// icon is pinned without a selection.
								if(!isActiveTouchNg())
								{
									textFade[0] = true;
									textFade[1] = false;
									setTouchIconBlockPos(block_x, block_y, false);
									resetLabelScroll();
								}

								dispTouchNg(block_x, block_y);
								f_ball = false;
							}
						}

						if(f_ball)
						{
							if(!isActiveTouchIcon())
							{
								textFade[0] = false;
								textFade[1] = true;
								hideTouchNg();
								resetLabelScroll();
							}

							setTouchIconBlockPos(block_x, block_y, true);
							releaseSelBlock();
							sel_block = block;
							// Reserving the new block also refills posXY, which the recolour loop
							// depends on.
							setBlockStatusReserve(sel_block);
						}
					}
				}
			}
		}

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

	/// <summary>
	/// Unlike the break skill, posXY is kept after reserving, for the recolour loop and for the
	/// release.
	/// </summary>
	private void setBlockStatusReserve(BlockObject selblock)
	{
		int cx = selblock.GetX();
		int cy = selblock.GetY();
		makeRcPosXY(cx, cy);

		for(int ii=0; ii<posXY.Count; ii+=2)
		{
			cx = posXY[ii+0];
			cy = posXY[ii+1];
			BlockObject block = getBlock(cx, cy);
			if(block.IsBlock())
			{
				block.Set(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
				setMarker(cx, cy);
			}
		}
	}

	/// <summary>
	/// Walks the pairs left in posXY by the last reserve pass, not the block that was passed in.
	/// </summary>
	protected void releaseBlockStatusReserve(BlockObject selblock)
	{
		int cx = selblock.GetX();
		int cy = selblock.GetY();
		for(int ii=0; ii<posXY.Count; ii+=2)
		{
			cx = posXY[ii+0];
			cy = posXY[ii+1];
			BlockObject block = getBlock(cx, cy);
			if(block.Test(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE))
			{
				block.Clear(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
			}
		}
		releaseMarker();
	}

	protected void releaseSelBlock()
	{
		if(sel_block != null)
		{
			releaseBlockStatusReserve(sel_block);
			sel_block = null;
		}
		// posXY is emptied even when nothing was selected.
		posXY.Clear();
	}

	public override void EndSkill()
	{
		releaseSelBlock();
	}
}
