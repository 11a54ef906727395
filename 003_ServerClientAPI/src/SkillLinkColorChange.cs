/*
 * Lets the player tap a gem; the connected group of same-element gems around it is then found,
 * marked and, after confirmation, recolored to elem_dst. StartSkill resets state and opens the
 * selection panel. Each Update runs selectBlock for input, and while the panel is still updating,
 * only the close button is checked. After that, one call starts the cut-in, and a later call
 * recolors every linked cell still reserved and not an item. It returns END if cancelled and
 * DIRECT otherwise. linkPosXY holds the packed cell positions of the current group and is shared
 * by the search, marking, release and recolor steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillLinkColorChange : Skill
{
    /// <summary>
    /// Packed positions filled by TraverseSameBlock and unpacked with UnPackedX/UnPackedY, and
    /// emptied by releaseSelBlock.
    /// </summary>
    private List<int> linkPosXY = new List<int>();
    private BlockObject sel_block;
    /// <summary>
    /// b_Touch is true between a mouse-down and its mouse-up. b_Lock is set by a confirming second
    /// tap, and all later input is then ignored until Reset.
    /// </summary>
    private bool b_Touch;
    private bool b_Lock;
    private ELEMENT elem_dst;
    public SkillLinkColorChange(int skillID, int imageID, int elementID, ELEMENT elem_dst )
    {
        this.Id = skillID;
        this.ElementID = elementID;
        this.createCutin(skillID, imageID, elementID);
        this.createSelPanel();
        this.createTouchIcon();
        this.createTouchNg();
        sel_block = null;
        b_Touch = false;
        // A target that fails IsNormal falls back to the skill's own ElementID as the new color.
        if (ElementUtil.IsNormal(elem_dst) == true)
        {
            this.elem_dst = elem_dst;
        }
        else
        {
            this.elem_dst = (ELEMENT)this.ElementID;
        }
    }
    ~SkillLinkColorChange()
    {
    }

    public override void StartSkill()
    {
        this.Reset();
        b_Active = true;
        this.startSelPanel();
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

        this.selectBlock();
        // While updateSelPanel returns true, selection continues and only the close button is
        // handled in the else branch.
        if (this.updateSelPanel() == false)
        {
            // This branch starts the cut-in and returns IDLE. b_skill_ready, which a confirming
            // tap in selectBlock sets, is cleared here.
            if (Ready())
            {
                this.startCutin();
                this.b_skill_ready = false;
                return RESULT.IDLE;
            }
            bool reserve_change = false;
            b_Active = false;
            GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
            for (int i = 0; i < linkPosXY.Count; i++)
            {
                int x = BlockObject.UnPackedX(linkPosXY[i]);
                int y = BlockObject.UnPackedY(linkPosXY[i]);
                // A cell is recolored only if it still carries the reserve flag and is not an
                // item.
                if (field.GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE) && (field.GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM) == false))
                {
                    field.LookBlock(x, y);
                    // reserve_change records whether at least one ChangeBlockElementOnly call
                    // returned true, so the conversion sound plays at most once per use.
                    if (field.GemManager.ChangeBlockElementOnly(x, y, elem_dst))
                    {
                        reserve_change = true;
                    }
                }
            }
            if (reserve_change)
            {
                // The flag passed is true only when the skill's own element is HEART.
                this.playConvertSE(ElementID == (int)ELEMENT.HEART);
            }
            // Clears the reserve flags and markers of the group and empties linkPosXY after the
            // recolor.
            this.releaseSelBlock();
            // After a close-button cancel, releaseSelBlock there already emptied linkPosXY, and
            // END is reported instead of DIRECT.
            if (this.isCancel())
            {
                return RESULT.END;
            }
            return RESULT.DIRECT;
        }
        else
        {
            if (this.isCloseButtonOn())
            {
                this.releaseSelBlock();
                this.closeSelPanel();
                this.cancel();
            }
        }
        return RESULT.IDLE;
    }

    /// <summary>
    /// Rejects enemy-special cells, cells already of the target color, and MULTI gems. For any
    /// other cell, it refills linkPosXY with the same-element group reached from (cx, cy) and
    /// returns true. TraverseContainMulti is switched off for the traversal and set back to true
    /// afterwards.
    /// </summary>
    private bool searchLink(int cx, int cy)
    {
        GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
        if (field.GemManager.fieldBlocks[cx, cy].IsEnemySp() == true)
        {
            return false;
        }

        ELEMENT elem = field.GemManager.fieldBlocks[cx, cy].getElement();
        if ((elem == elem_dst) || (elem == ELEMENT.MULTI))
        {
            return false;
        }
        // Find flags and the previous group are cleared first, so each search starts from an empty
        // list.
        field.GemManager.ClearFindFlag();
        linkPosXY.Clear();
        field.GemManager.TraverseContainMulti(false);
        field.GemManager.TraverseSameBlock(ref linkPosXY, cx, cy, elem, false);
        field.GemManager.TraverseContainMulti(true);
        return true;
    }

    /// <summary>
    /// A tap is handled on mouse-up. Tapping the already selected block confirms and returns true,
    /// and a valid new block becomes the selection with its group marked. An invalid cell plays the
    /// NG sound and drops the selection. All other paths return false, and Update ignores the
    /// result.
    /// </summary>
    public bool selectBlock()
    {
        if (b_Lock)
        {
            return false;
        }
        if (Input.GetMouseButtonDown(0) == true)
        {
            b_Touch = true;
        }
        if (Input.GetMouseButtonUp(0) == true)
        {
            b_Touch = false;
            Vector2 posXY = SingletonMonoBehaviour<GameSystem>.Instance.param.getScreenToBlockPos(Input.mousePosition);
            int px = (int)posXY.x;
            int py = (int)posXY.y;
            int maxX = FIELD_W - 1;
            // Only rows 0 to FIELD_H1 - 1 and columns 0 to FIELD_W - 1 can be picked, and taps
            // outside them are ignored.
            int maxY = FIELD_H1 - 1;
            if ((px >= 0) && (px <= maxX) && (py >= 0) && (py <= maxY))
            {
                BlockObject block = getBlock(px, py);
                if (block.IsBlock())
                {
                    // A second tap on the selected block confirms: it locks input, sets
                    // b_skill_ready and closes the panel.
                    if (sel_block == block)
                    {
                        this.b_skill_ready = true;
                        b_Lock = true;
                        this.setTouchIconBlockPos(px, py, false);
                        hideTouchNg();
                        this.closeSelPanel();
                        return true;
                    }
                    if (searchLink(px, py) == true)
                    {
                        if (!this.isActiveTouchIcon())
                        {
                            // The success and NG cases set textFade[0] and textFade[1] in opposite
                            // ways. The label scroll restarts only when that case's indicator was
                            // not already showing.
                            this.textFade[0] = false;
                            this.textFade[1] = true;
                            hideTouchNg();
                            this.resetLabelScroll();
                        }
                        this.setTouchIconBlockPos(px, py, true);
                        sel_block = block;
                        // Every cell in the new group gets the reserve flag and a marker.
                        setBlockStatusReserve(sel_block);
                    }
                    else
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                        if (!this.isActiveTouchNg())
                        {
                            this.textFade[0] = true;
                            this.textFade[1] = false;
                            this.setTouchIconBlockPos(px, py, false);
                            this.resetLabelScroll();
                        }
                        dispTouchNg(px, py);
                        this.releaseSelBlock();
                    }
                }
            }
        }
        // While the button is held, dragging onto a cell whose element differs from elem_dst and
        // that is not the selected block drops the current selection.
        if (b_Touch)
        {
            Vector2 posXY = SingletonMonoBehaviour<GameSystem>.Instance.param.getScreenToBlockPos(Input.mousePosition);
            int px = (int)posXY.x;
            int py = (int)posXY.y;
            GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
            int maxX = FIELD_W - 1;
            int maxY = FIELD_H1 - 1;
            if ((px >= 0) && (px <= maxX) && (py >= 0) && (py <= maxY))
            {
                ELEMENT elem = field.GemManager.fieldBlocks[px, py].getElement();
                if (elem != elem_dst)
                {
                    BlockObject block = getBlock(px, py);
                    if (sel_block != block)
                    {
                        releaseSelBlock();
                        sel_block = null;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Clears selection, touch, lock and active state. linkPosXY is left as it is.
    /// </summary>
    public override void Reset()
    {
        sel_block = null;
        b_Touch = false;
        b_Lock = false;
        b_Active = false;
    }

    private void setBlockStatusReserve(BlockObject selblock)
    {
        for (int i = 0; i < linkPosXY.Count; i++)
        {
            int x = BlockObject.UnPackedX(linkPosXY[i]);
            int y = BlockObject.UnPackedY(linkPosXY[i]);
            BlockObject block = getBlock(x, y);
            // Only cells that pass IsBlock get the reserve flag, but a marker is placed at every
            // position in the group.
            if (block.IsBlock())
            {
                block.Set(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
            }
            this.setMarker(x, y);
        }
    }

    private void releaseBlockStatusReserve(BlockObject selblock)
    {
        for (int i = 0; i < linkPosXY.Count; i++)
        {
            int x = BlockObject.UnPackedX(linkPosXY[i]);
            int y = BlockObject.UnPackedY(linkPosXY[i]);
            BlockObject block = getBlock(x, y);
            // Clears the flag only where it is set. All markers are removed once after the loop.
            if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE))
            {
                block.Clear(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
            }
        }
        releaseMarker();
    }

    private void releaseSelBlock()
    {
        if (sel_block != null)
        {
            releaseBlockStatusReserve(sel_block);
            sel_block = null;
        }
        // linkPosXY is emptied even when nothing was selected, as after an NG tap.
        linkPosXY.Clear();
    }
    /// <summary>
    /// Ending the skill drops any pending selection along with its reserve flags and markers.
    /// </summary>
    public override void EndSkill()
    {
        this.releaseSelBlock();
    }
}
