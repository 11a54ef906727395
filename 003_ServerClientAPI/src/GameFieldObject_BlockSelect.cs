/*
 * Handles tracing a chain of gems on the field and several battle effects around it.
 * TouchRegisterBlock maps a touch point to a grid cell, gathers neighbouring blocks that fit the
 * chain, and either appends the closest one to selList or cuts selList back to a block already in
 * it; is_same_element, is_link_block and the is_sellist_register_block helpers decide which blocks
 * qualify. selList, selListElement and touchObjectOld are shared state between these calls and are
 * reset through InputSequenceCancel. lifeChargeDelegate scales incoming damage through a fixed
 * chain of guards before applying it to the divers, and GetConvertibleBlock feeds
 * RandomChangeBlock for random element conversion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メインのゲームフィールド処理全般をまとめたクラス
/// </summary>
public partial class GameFieldObject : SingletonMonoBehaviour<GameFieldObject>
{
	/// <summary>
	/// Spawns a particle at the given enemy's target position and sets it to fly to a point beside
	/// the life gauge.
	/// </summary>
	public void CreateDrainEffect(int enemyIndex)
	{
		{
			GameObject obj = (GameObject)UnityEngine.Object.Instantiate(
				EffectManager.EffectBtoD[0],
				Vector3.zero,
				Quaternion.identity);

			var enemyPos = enemy_manager.GetEnemyTargetPos(enemyIndex);
			PtclMoveTarget ptcl = obj.GetComponent<PtclMoveTarget>();

			// The enemy position is projected through the NGUI camera and then unprojected through
			// cam at depth -4, so the particle sits in cam's space where the enemy appears on
			// screen.
			enemyPos = camNGUI.WorldToScreenPoint(enemyPos);

			obj.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
			obj.transform.position = cam.ScreenToWorldPoint(new Vector3(enemyPos.x, enemyPos.y, -4.0f));

			var targetPos = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject.transform.position;

			// The gauge position is shifted in world units before the same camera round trip that
			// the start point uses.
			targetPos.x += 0.35f;
			targetPos.y += -0.15f;

			targetPos = camNGUI.WorldToScreenPoint(targetPos);
			ptcl.TargetPos = cam.ScreenToWorldPoint(new Vector3(targetPos.x, targetPos.y, -4f));
			ptcl.AttackPoint = 0;
			ptcl.callBackParam = 0;
        }
	}

	/// <summary>
	/// Picks the enemy that the estimate for this element and damage selects, starts its hit damage
	/// and spawns the effect toward it. It also sets isDiverSkillCounter.
	/// </summary>
	public void CounterAttack(ELEMENT elem,  int dmg)
	{
		var target = enemy_manager.GetTargetEnemyEstimate(elem, dmg);
		enemy_manager.SetHitDamageStart(target, dmg, EnemyManager.DamageInfo.EFFECT_KIND.NORMAL, elem);
		this.CreateEffectToEnemy(3, -1, target, dmg, GameFieldEffectManager.EFFECT_ID.PTCL_A, elem);
        SoundManager.Instance.PlaySE("dvrskl_counter", true);
		isDiverSkillCounter = true;
	}

	/// <summary>
	/// A negative point is incoming damage, and param carries its ELEMENT. Damage passes in order
	/// through the leader-skill guard rate, the divers' Guard, the goddess damage cut while
	/// lastTurn is above zero, and the OD percentage mitigation, with each step truncated to int.
	/// For example, -1000 with guard rate 0.8 becomes 800; if Guard returns 800 and the mitigation
	/// is 25, 200 is removed, leaving 600.
	/// </summary>
	void lifeChargeDelegate(Vector3 pos, int point, int param, Action playDamageSE = null)
	{
        if (point < 0)
        {
            point = -point;

            float guardRate = diverManager.leaderSkill.InvokeGetRate<DamageGuard>( s=>s.GuardRate((ELEMENT)param));
			point = (int)(point * guardRate);

			point = diverManager.diver_manager.Guard(point, (ELEMENT)param);

			if ((this.goddessManager.goddessSkill.Skill == GoddessSkill.SKILL.DAMAGE_CUT && this.goddessManager.lastTurn > 0))
			{
				point = (int)(point * this.goddessManager.goddessSkill.ToBehave<DamageCut>().CutDamage());
                SoundManager.Instance.PlaySE("dvrskl_barriar", true);
            }

			{
				// Invoke returns a whole percentage, so 25 gives a rate of 0.25.
				int guard_rate = odSkillManager.Invoke<DamageMitigate_Base>(param);
				float rate = (float)guard_rate / 100f;
				int pow_diff = (int)(point * rate);
				point -= pow_diff;

				if( rate > 0f )
				{
					diverManager.StartLeaderSkillDefenceAnimation();
				}
			}

			// The field buff and the damage sound run only when some damage is left. DiverSurvive
			// and Counter below still run when the guards reduced it to zero.
			if (point > 0 )
			{
				DamageRateChange fieldbuff = FieldBuff.GetInstance<DamageRateChange>();
				if (fieldbuff.IsBuffActivate)
				{
					point = fieldbuff.CalcDmgUp(point, (ELEMENT)param);
				}
				diverManager.diver_manager.SetDamagePoint(point, (ELEMENT)param);
				if (playDamageSE == null)
				{
					// Range with int bounds excludes the max, so random is 0, 1 or 2.
					int random = UnityEngine.Random.Range(0, 3); //Damageが3種類あるので、0~2までの乱数
					SoundManager.Instance.PlaySE("Damage", random);
				}
				else
				{
					playDamageSE();
                }
			}

			odSkillManager.Invoke<DiverSurvive>(0);

			diverManager.diver_manager.Counter();
        }
        // Decremented on every call, including non-negative points that skip all damage handling.
        lifeChargeDelegateCount--;
	}

	/// <summary>
	/// Accepts x in [0, FIELD_W) and y from GetValidBottomIndex up to FIELD_H2, or to one row less
	/// when excludeTopRow is set.
	/// </summary>
	public bool IsRange(int px, int py, bool excludeTopRow = false)
	{
		int topRowCut = excludeTopRow ? -1 : 0;

		int bottom = GetValidBottomIndex();

		if (px < 0 || px >= global.FIELD_W || py < bottom || py >= global.FIELD_H2 + topRowCut)
		{
			return false;
		}

		return true;
	}


	/// <summary>
	/// Adds a cursor effect under Panel_BottomLeft at the block's local grid position.
	/// </summary>
	public void LookBlock(int x, int y) {
		GameObject cursorObject = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, EffectManager.PfEffect[6] );
		cursorObject.transform.localPosition = gp.getLocalPosition(x, y);
	}

	/// <summary>
	/// Scans the whole fieldBlocks array, column by column, and keeps blocks that are normal and in
	/// range with the top row excluded.
	/// </summary>
	public List<BlockObject> GetConvertibleBlock() {
		List<BlockObject> convertibleBlocks = new List<BlockObject>();

		BlockObject blockObj;
		BlockObject[,] blocks;
		blocks = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks;

		int fieldX = blocks.GetLength(0);		//ブロック配列大きさ(x)
		int fieldY = blocks.GetLength(1);		//ブロック配列大きさ(y)

		for (int x = 0; x < fieldX; x++)
		{
			for (int y = 0; y < fieldY; y++)
			{
				blockObj = blocks[x, y];
				if (blockObj.IsNormal() == false) continue;

				if (!IsRange(blockObj.GetX(), blockObj.GetY(), true)) continue;

				convertibleBlocks.Add(blockObj);
			}
		}

		return convertibleBlocks;
	}

	/// <summary>
	/// Mutates the caller's list: each pass removes the chosen entry, so num passes pick num
	/// distinct blocks.
	/// </summary>
	public void RandomChangeBlock(List<BlockObject> convertibleBlocks , int num, ELEMENT elm) {

		for (int i = 0; i < num; i++) {

			// ブロック変換ランダム
			int r = UnityEngine.Random.Range(0, convertibleBlocks.Count);
			// The coordinates are read before the entry is removed at the end of the pass.
			int x = convertibleBlocks[r].GetX();
			int y = convertibleBlocks[r].GetY();
			// 変換したブロックの位置をカーソル表示
			SingletonMonoBehaviour<GameSystem>.Instance.field.LookBlock(x, y);
			//ブロック属性変換
			SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlockElementOnly(x, y, elm);
			// candidateに変換したブロックが含まれてしまうので、リストから変換したブロック取り除く
			convertibleBlocks.Remove(convertibleBlocks[r]);
        }
	}

	/// <summary>
	/// Blocks with no element are rejected. Locked blocks are rejected unless they are guarded or
	/// powered up.
	/// </summary>
	bool is_same_element( BlockObject obj )
	{
		if (obj.getElement() == ELEMENT.NONE) return false;

		if (obj.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK))
		{
			if (!obj.Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD) && obj.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK))
			{
				if (!obj.Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP))
				{
					return false;
				}
			}
		}

		// With nothing selected the comparison element is reset to MULTI. This side effect
		// persists in selListElement.
		if( selList.Count == 0 )selListElement = ELEMENT.MULTI;

		if (ElementUtil.Equal(selListElement,obj.getElement()) == true) return true;

        return false;
    }

	/// <summary>
	/// Adjacency counts all eight neighbours, diagonals included, of the last selected block. An
	/// empty selection accepts any block that has an element.
	/// </summary>
	bool is_link_block( BlockObject obj )
	{
		if (obj.getElement() == ELEMENT.NONE) return false;

		if( selList.Count == 0 )return true;

		var last = selList[selList.Count-1];

		int px = last.GetX();
		int py = last.GetY();

		int dx = obj.GetX();
		int dy = obj.GetY();

		if(Mathf.Abs(px-dx) <= 1 && Mathf.Abs(py-dy) <= 1){
			return true;
		}

		return false;
    }
	/// <summary>
	/// Compares by reference, so the same BlockObject instance must be in the list.
	/// </summary>
	public bool is_sellist_register_block( BlockObject obj )
	{
		for( int i = 0;i < selList.Count;i++ )
		{
			if( selList[i] == obj )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Searches only the last ridx entries and returns the distance from the end. For example, with
	/// Count 5 and ridx 3 it checks indices 2 to 4; a match at index 3 returns 1. A ridx larger
	/// than Count searches everything.
	/// </summary>
	int is_sellist_register_block_ridx( BlockObject obj,int ridx )
	{
		int s = Mathf.Max(selList.Count - ridx,0);
		for( int i = s;i < selList.Count;i++ )
		{
			if( selList[i] == obj )
			{
				return (selList.Count - 1) - i;
			}
		}
		return -1;
	}

	void TouchRegisterBlock( float px,float py )
	{
		Vector2 pos = new Vector2(px,py);

		// The cast truncates, giving the cell under the touch. Only that cell and its eight
		// neighbours are examined.
		int ix = (int)((px - gp.offset_x) / gp.bwidth);
		int iy = (int)((py - gp.offset_y) / gp.bheight);

		float rateH = gp.rateH;
		int bottom = GetValidBottomIndex();

		//検索用周辺ブロック取得(とりあえず速度度外視で…)
		List<BlockObject> candidates = new List<BlockObject>();
		for( int y = iy - 1;y <= iy + 1;y++ )
			for( int x = ix - 1;x <= ix + 1;x++ )
			{	//範囲チェック
				// Rows stop below 8, so the top row can never be traced, matching IsRange with
				// excludeTopRow.
				if( x >= 0 && x < global.FIELD_W && y >= bottom && y < global.FIELD_H1 )
				{
					BlockObject bo = GemManager.fieldBlocks[x,y];
					//選択リストに含まれないかどうか
					//フィールド配置状態のブロック属性が選択リストに含まれる属性と同系統か
					if(      touchObjectOld != bo
						&& is_same_element(bo)
						&& bo.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM) == false
					) {
                        // During an in-game event, MARKED blocks cannot be traced.
                        if ( SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent == true )
                        {
                            if ( bo.Test(BlockObject.FIELD_STATUS.MARKED) == false ) {
                                candidates.Add(bo);
                            }
                        }
                        else {
                            candidates.Add(bo);
                        }
					}
				}
			}

		// マルチゲージのみcontinueする攻撃かチェック
		bool isContinueMultiGaugeOnly = MultiTestOnly() && selList.Count > 0;

		int index = -1;
		// The search radius scales with rateH. Because the test is <=, a later candidate at an
		// equal distance replaces an earlier one.
		float ld = this.BlockTouchDistL * rateH;
		for( int i = 0;i < candidates.Count;i++ )
		{
			bool isCntAttackReg = true;

			// 連続成立するのはマルチゲージのみ
			if (isContinueMultiGaugeOnly)
			{
				// Once every selected block is MULTI, only another MULTI block may extend the
				// chain.
				isCntAttackReg = (candidates[i].getElement() == ELEMENT.MULTI) ? true : false;
			}


			//最後の選択要素より左右上下に隣り合っているかどうか
			if( is_link_block(candidates[i])
						&& !is_sellist_register_block(candidates[i])	//選択したブロック以前に選択したブロックの物がまた選ばれる様にはならない
						&& isCntAttackReg						// 連続成立条件確認
					)
			{
				//近い要素を選択
				float d = Vector2.Distance(get_block_pos(candidates[i].GetX(),candidates[i].GetY()) , pos);

				int dir = 0;

				if( touchObjectOld != null )
				{
					// The product of the x and y offsets is ±1 only for a diagonal step from the
					// last touched block.
					dir = (candidates[i].GetX() - touchObjectOld.GetX())*(candidates[i].GetY() - touchObjectOld.GetY());

					if( Mathf.Abs(dir) == 1 )
					{
						Vector2 a = get_block_pos(candidates[i].GetX(),candidates[i].GetY());
						Vector2 b = get_block_pos(touchObjectOld.GetX(),touchObjectOld.GetY());
						// For diagonal steps, distance is measured to a point interpolated from
						// the old block toward the candidate instead of to the candidate's centre.
						float t = 0.70710856f * BlockTouchDistC;
						Vector2 c = new Vector2( Mathf.Lerp(b.x,a.x,t),Mathf.Lerp(b.y,a.y,t) );
						d = Vector2.Distance(c , pos);
					}
				}

				if( d <= ld )
				{
					ld = d;
					index = i;
					// この時点での最接近を採用
				}
			}
		}

		// touching an unenclosed block
		if (index >= 0)
		{
			// Appending path: the previous block's select_dx/dy is pointed at the new block, the
			// new block is marked as connected, and the combo is recalculated. The return skips
			// the rewind search.
			BlockObject obj = candidates[index];

			selList.Add(obj);

			if (selList.Count >= 2)
			{
				BlockObject obj1 = selList[selList.Count - 2];
				BlockObject obj2 = selList[selList.Count - 1];

				obj1.select_dx = obj2.GetX() - obj1.GetX();
				obj1.select_dy = obj2.GetY() - obj1.GetY();
				obj1.select_count = 12*2;
			}

			selListElement = obj.getElement();

			// The sound variation follows the chain length, starting at 0 for the first block.
			SoundManager.Instance.PlaySE("Trace", selList.Count - 1);

			obj.Set(BlockObject.BLOCK_STATUS.BLOCK_CONNECT);

			this.CalcBlockCombo();

			touchObjectOld = obj;

			return;
		}

		// touching an enclosed block
		index = -1;
		// Rewind path: among selected blocks within the last BlockTouchCancelNum entries, the
		// closest one within the radius becomes the new chain end.
		ld = this.BlockTouchDistL * rateH;
		for( int i = 0;i < candidates.Count;i++ )
		{
			int z = is_sellist_register_block_ridx( candidates[i],this.BlockTouchCancelNum);

			if( z >= 0 )
			{
				bool can_callback = true;
				int ix1 = candidates[i].GetX();
				int iy1 = candidates[i].GetY();
				float dxx = Vector2.Distance(get_block_pos(ix1,iy1) , pos);

				// The last two entries need the tighter BlockTouchDistS radius, so a small
				// movement does not cut the chain.
				if( z <= 1 )
				{
					if( dxx > BlockTouchDistS * rateH )
					{
						can_callback = false;
					}
				}

				if( dxx <= ld && can_callback )
				{
					ld = dxx;
					index = i;
				}
			}
		}

		if (index >= 0 && index >= 0)
		{
			BlockObject obj = candidates[index];

			// A single-block chain is never rewound.
			if (selList.Count - 1 > 0)
			{
				// どこまで戻したら切れるか
				int cutIndex = 0;
				for (cutIndex = 0; cutIndex < selList.Count; cutIndex++)
				{
					if (selList[cutIndex] == obj)
					{
						break;
					}
				}

				{
					// For example, with Count 5 and the touched block at index 2, removeCount is 2
					// and indices 3 and 4 are dropped.
					int removeCount = selList.Count - (cutIndex + 1);
					for (int i = 0; i < removeCount; i++)
					{
						BlockObject removed = selList[i + cutIndex+1];
						removed.Clear(BlockObject.BLOCK_STATUS.BLOCK_CONNECT);
						// A combo number is destroyed only when the block's specialPow does not
						// exceed the default.
						if ( removed.combo_number != null && removed.specialPow <= ComboCtx.ComboDefaultPow ) {
							UnityEngine.Object.Destroy(removed.combo_number);
							removed.combo_number = null;
						}

						if (i + cutIndex+1 >= 1)
						{
							BlockObject obj3 = selList[i + cutIndex+1];
							BlockObject obj4 = selList[i + cutIndex];
							obj3.select_dx = obj4.GetX() - obj3.GetX();
							obj3.select_dy = obj4.GetY() - obj3.GetY();
							obj3.select_count = 12*2;
						}
					}

					// Removal happens after the loop because the loop reads entries by index.
					selList.RemoveRange(cutIndex+1, removeCount);

					this.CalcBlockCombo();
					touchObjectOld = obj;
                    selListElement = obj.getElement();
					SoundManager.Instance.PlaySE("Trace", selList.Count - 1);
				}
			}
		}

		// Runs on every call, so the combo is recalculated even when nothing changed.
		this.CalcBlockCombo();
	}

	/// <summary>
	/// Returns the cell centre in local coordinates. For example, offset_x 10, bwidth 20 and x 2
	/// give 10 + 40 + 10 = 60.
	/// </summary>
	public Vector2 get_block_pos(int x,int y)
	{
		//ローカルポジション
		return new Vector2(gp.offset_x + x * gp.bwidth + gp.bwidth / 2f, gp.offset_y + y * gp.bheight + gp.bheight / 2f);
	}

	/// <summary>
	/// dist is the depth passed to camRoot's ScreenToWorldPoint.
	/// </summary>
	public Vector3 get_block_pos_3d(int x,int y,float dist)
	{
		Vector2 pos = get_block_pos(x,y);

		return ScreenToWorldPoint(new Vector3(pos.x,pos.y,dist));
	}
	/// <summary>
	/// ワールド座標からスクリーン座標に変換
	/// </summary>
	public Vector3 WorldToScreenPoint(Vector3 pos) {
		return SingletonMonoBehaviour<RootViewController>.Instance.camRoot.WorldToScreenPoint(pos);
	}

	/// <summary>
	/// スクリーン座標からワールド座標に変換
	/// </summary>
	public Vector3 ScreenToWorldPoint(Vector3 pos) {
		return SingletonMonoBehaviour<RootViewController>.Instance.camRoot.ScreenToWorldPoint(pos);
	}

	void BreakGem_CheckItem( int x,int y )
	{
		if(
			x < 0 || x >= global.FIELD_W
			||
			y < 0 || y >= global.FIELD_H2
		)return;
	}

	/// <summary>
	/// Returns 0 unless some selected block is connected, or if any MULTI block is selected.
	/// Otherwise it returns the longest run divided by comboBlockNum; for example, a run of 7 with
	/// comboBlockNum 3 gives 2.
	/// </summary>
	int MultiTest()
	{
		int multiCount = 0;
		int runLength = 0;
		int longestRun = 0;
		bool selected = false;
		if (selList.Count > 0)
		{
			foreach (BlockObject blockObj in selList)
			{
				if (blockObj.Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT))
				{
					selected = true;
				}
				if (blockObj.getElement() == ELEMENT.MULTI)
				{
					multiCount++;
					runLength = 0;
				}
				else
				{
					runLength++;
					longestRun = Mathf.Max(longestRun, runLength);
				}
			}
		}

		if (!selected)
			return 0;

		if (longestRun >= comboBlockNum && multiCount <= 0)
		{
			return longestRun / comboBlockNum;
		}
		return 0;
	}

	/// <summary>
	/// True for an empty selection as well as one made only of MULTI blocks.
	/// </summary>
	public bool MultiTestOnly()
	{
		if( selList.Count > 0 )foreach( var n in selList )
			{
				if( n.getElement() != ELEMENT.MULTI )
				{
					return false;
				}
			}
		return true;
	}

	/// <summary>
	/// In ordinary stages, a stage with episode_id 2 combined with a goddess with episode_id 1
	/// never triggers the rule; setGoddess 0 is looked up as entry 99. Otherwise the rule is met
	/// once the selection reaches Goddess18Num.
	/// </summary>
	bool ReachesGoddess18Rule()
	{
		// 舞台専用女神の場合は18個ルールで発動しない
		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == BattleParam.SPECIAL_STAGE.NONE)
		{
			var stageinfo = SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info;
			var goddessinfo = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[SaveData.Data.setGoddess == 0 ? 99 : SaveData.Data.setGoddess];

			if (stageinfo != null && stageinfo.episode_id == 2 &&
				goddessinfo.episode_id == 1)
			{
				return false;
			}
		}

		if( selList.Count >= SingletonMonoBehaviour<RootController>.Instance.gameSystemData.Goddess18Num )
		{
			return true;
		}

		return false;
	}

	public bool InGameGoddess()
	{
		return goddessManager.InGameGoddess();
	}

	bool IsGoddessExist()
	{
		return goddessManager.IsGoddessExist();
	}

	/// <summary>
	/// Besides recording the packed coordinates, this overwrites the field block's element
	/// directly.
	/// </summary>
	public void AddHilightBlock(int x, int y,ELEMENT elem)
	{
		HilightBlocks.Add(BlockObject.PackedXY(x, y));
		GemManager.fieldBlocks[x, y].element = elem;
	}

	public void ClearHilightBlock()
	{
		HilightBlocks.Clear();
	}

	public bool ExistHilightBlock()
	{
		return HilightBlocks.Count > 0 ? true : false;
	}

	void ChangeBGMCallback(int param)
	{
		// The param is read as a GAME_STATUS value.
		this.GameStatus = (GAME_STATUS)param;
	}

	/// <summary>
	/// Clears the selection, the divers' charge estimates and active elements, the enemy targeting,
	/// the connect animators and the counter labels, and resets count_connect_num to zero.
	/// </summary>
	void InputSequenceCancel()
	{
		ResetBlockList();
		diverManager.diver_manager.ClearChargePointEstimate(false);
		diverManager.diver_manager.ClearDiversActiveElement();
        this.enemy_manager.SelectTargetAll(false);

        m_AnimatorCountConnect.SetBool("get_multi", false);
		m_AnimatorCountConnect.SetInteger("get_gem", 0);
		m_AnimatorFrameGauge.SetInteger("gem_count", 0);
		MenuUtil.LabelText(count_connect, "Label_count", string.Empty);
		MenuUtil.LabelText(count_connect, "Label_total", string.Empty);
		count_connect_num = 0;
	}
}
