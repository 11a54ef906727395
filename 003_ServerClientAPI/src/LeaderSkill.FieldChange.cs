/*
 * Runs leader skills that fire during combo resolution. FieldChangeSkill checks the current combo
 * list, plays a cut-in and schedules one of the delegate_ methods through field.SetEvent with a
 * single int argument. packedParam packs position, element and combo index into that int, and the
 * delegate unpacks it into mPx, mPy, mElem and mIndex, the same fields FieldChangeSkill writes.
 * Marked positions gathered by checkPositionLock stay in posXY until delegate_clearPosLock removes
 * their markers.
 */
using UnityEngine;
using System.Collections.Generic;

public class FieldChange : LeaderSkill
{
	private int mPx;
	private int mPy;
	private int mIndex;
	private ELEMENT mElem; 

	/// <summary>
	/// Holds packed positions of markers found under combo blocks. It persists across calls and
	/// never holds the same packed value twice.
	/// </summary>
	private List<int> posXY = new List<int>();

	public FieldChange()
	{
	}

	/// <summary>
	/// Returns the index of the first combo of elem with at least num blocks, or -1 when none
	/// qualifies or the list is empty.
	/// </summary>
	private int checkElementNum(ELEMENT elem, int num)
	{
		List<ComboInfo> list = SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList;
		for (int i = 0; i < list.Count; i++)
		{
			if (elem == list[i].element && list[i].num >= num)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Counts only positions newly added to posXY, so a marker stored by an earlier check adds
	/// nothing; a result of 0 keeps CLEAR_LOCK from firing.
	/// </summary>
	private int checkPositionLock(ELEMENT elem)
	{
		int result = 0;
		BlockMarker blockMarker = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.blockMarker;
		List<ComboInfo> list = SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList;
		for (int i = 0; i < list.Count; i++)
		{
			for (int j = 0; j < list[i].blocks.Count; j++)
			{
				BlockObject blockObject = list[i].blocks[j];
				int x = blockObject.GetX();
				int y = blockObject.GetY();
				if (blockMarker.IsPositionMarker(x, y))
				{
					int item = packedParam(x, y, elem, 0);
					if (!posXY.Contains(item))
					{
						posXY.Add(item);
						result++;
					}
				}
			}
		}
		return result;
	}

	private int packedParam(int x, int y, ELEMENT elem, int index)
	{
		// Each value takes one byte: x in bits 0-7, y in bits 8-15, the element in bits 16-23 and
		// the index in bits 24-31. Each must lie in 0..255 to survive unpacking. For example, x=3,
		// y=5 and index 2 give 0x02EE0503, where EE is the element's value.
		return x | (y << 8) | ((int)elem << 16) | (index << 24);
	}

	private void unpackParam(int param, ref int x, ref int y, ref ELEMENT elem, ref int index)
	{
		x = (param & 0xFF);
		y = ((param >> 8) & 0xFF);
		elem = (ELEMENT)((param >> 16) & 0xFF);
		index = ((param >> 24) & 0xFF);
	}

	private void delegate_changeBlock(int param)
	{
		unpackParam(param, ref mPx, ref mPy, ref mElem, ref mIndex);
		SingletonMonoBehaviour<GameSystem>.Instance.field.LookBlock(mPx, mPy);
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock(mPx, mPy, mElem, false);
	}

	private void delegate_addBlock(int param)
	{
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		unpackParam(param, ref mPx, ref mPy, ref mElem, ref mIndex);
		// The combo list is read when the event fires, so a stored index at or beyond its current
		// count drops the event.
		if (mIndex >= field.ComboCtx.ComboInfoList.Count)
		{
			return;
		}
		BlockObject blockObject = field.GemManager.fieldBlocks[mPx, mPy];
		blockObject.Set(BlockObject.BLOCK_STATUS.BLOCK_SELECTED);
		field.ComboCtx.ComboInfoList[mIndex].blocks.Add(blockObject);
		field.LookBlock(mPx, mPy);
	}

	private void delegate_skillUp(int param)
	{
		DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		for (int i = 0; i < diver_manager.GetDiverNum(); i++)
		{
			diver_manager.Diver(i).AddSkillGauge(param);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("goddess_charge", true);
	}

	private void delegate_unlock(int param)
	{
		EnemyAttack enemyAttack = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetEnemyAttack("chain_lock");
		enemyAttack.Cancel(param);
	}

	/// <summary>
	/// param is not used. Every stored marker position is removed and the list is emptied, so the
	/// next CLEAR_LOCK check starts fresh.
	/// </summary>
	private void delegate_clearPosLock(int param)
	{
		BlockMarker blockMarker = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.blockMarker;
		int px = 0;
		int py = 0;
		int index = 0;
		ELEMENT elem = ELEMENT.ANY;
		for (int i = 0; i < posXY.Count; i++)
		{
			unpackParam(posXY[i], ref px, ref py, ref elem, ref index);
			blockMarker.RemoveMarkerPos(px, py);
		}
		posXY.Clear();
	}

	public void FieldChangeSkill()
	{
		int eventDelay = 60;
		int trailingDelay = 120;
		// Both delays are scaled by the time multiplier and truncated; a multiplier of 0.5 turns
		// 60 and 120 into 30 and 60.
		eventDelay = (int)((float)eventDelay * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
		trailingDelay = (int)((float)trailingDelay * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		switch (base.skillData.type)
		{
		case LeaderSkill.LeaderSkillType.RM_N:
			// RM_N: when a combo of elems[0] has at least num blocks, up to ch_num random idle
			// blocks of elems[1] are scheduled to join that combo. Picks that fail are skipped.
			if ((mIndex = checkElementNum(base.skillData.elems[0], base.skillData.num)) >= 0)
			{
				CutIn(base.skillData.slotID, base.skillData.element, base.skillData.chF, base.skillData.name_cutin, base.skillData.info_cutin, base.skillData.diverID);
				field.GemManager.RandomPosStatusStart();
				for (int i = 0; i < base.skillData.ch_num; i++)
				{
					if (field.GemManager.RandomPosStatusElem(ref mPx, ref mPy, BlockObject.BLOCK_STATUS.BLOCK_IDLE, base.skillData.elems[1], null))
					{
						field.SetEvent(delegate_addBlock, packedParam(mPx, mPy, base.skillData.elems[1], mIndex), eventDelay);
					}
				}
			}
			break;
		// CH_N: after the same combo check, up to ch_num idle blocks of elems[1] are scheduled to
		// turn into elems[2].
		case LeaderSkill.LeaderSkillType.CH_N:
			if ((mIndex = checkElementNum(base.skillData.elems[0], base.skillData.num)) >= 0)
			{
				CutIn(base.skillData.slotID, base.skillData.element, base.skillData.chF, base.skillData.name_cutin, base.skillData.info_cutin, base.skillData.diverID);
				int changedCount = 0;
				field.GemManager.RandomPosStatusStart();
				for (int i = 0; i < base.skillData.ch_num; i++)
				{
					if (field.GemManager.RandomPosStatusElem(ref mPx, ref mPy, BlockObject.BLOCK_STATUS.BLOCK_IDLE, base.skillData.elems[1], null))
					{
						field.SetEvent(delegate_changeBlock, packedParam(mPx, mPy, base.skillData.elems[2], 0), eventDelay);
						changedCount++;
					}
				}
				if (changedCount > 0)
				{
					// Queues an event with no handler and trailingDelay, but only when at least
					// one change was scheduled.
					field.SetEvent(null, 0, trailingDelay);
				}
			}
			break;
		// ST_CH and UNLOCK pass ch_num as the event argument. For ST_CH it is the gauge amount
		// added to every diver; for UNLOCK it is the value given to the chain_lock attack's
		// Cancel.
		case LeaderSkill.LeaderSkillType.ST_CH:
			if ((mIndex = checkElementNum(base.skillData.elems[0], base.skillData.num)) >= 0)
			{
				CutIn(base.skillData.slotID, base.skillData.element, base.skillData.chF, base.skillData.name_cutin, base.skillData.info_cutin, base.skillData.diverID);
				field.SetEvent(delegate_skillUp, base.skillData.ch_num, eventDelay);
			}
			break;
		case LeaderSkill.LeaderSkillType.UNLOCK:
			if ((mIndex = checkElementNum(base.skillData.elems[0], base.skillData.num)) >= 0)
			{
				CutIn(base.skillData.slotID, base.skillData.element, base.skillData.chF, base.skillData.name_cutin, base.skillData.info_cutin, base.skillData.diverID);
				field.SetEvent(delegate_unlock, base.skillData.ch_num, eventDelay);
			}
			break;
		// CLEAR_LOCK looks at position markers under combo blocks instead of combo sizes. It fires
		// only when new marked positions were recorded.
		case LeaderSkill.LeaderSkillType.CLEAR_LOCK:
		{
			int lockedCount = checkPositionLock(base.skillData.element);
			if (0 < lockedCount)
			{
				CutIn(base.skillData.slotID, base.skillData.element, base.skillData.chF, base.skillData.name_cutin, base.skillData.info_cutin, base.skillData.diverID);
				field.SetEvent(delegate_clearPosLock, base.skillData.ch_num, eventDelay);
			}
			break;
		}
		}
	}
}
