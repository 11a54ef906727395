/*
 * Turns a field block into a heavy block that, after a turn delay, crushes a run of blocks at
 * lower y in its column. SetEnemyAttack places one through setAttackHeavy, which records a
 * HeavyObject keyed by block uid and attaches an effect whose label shows the weight.
 * UpdateFieldAfter runs once per field pass and schedules cbFall, which in turn schedules
 * staggered cbBreakDelay breaks. ReleaseAttackBlock and CheckFieldBottom remove entries and hand
 * their effects to deleteList, which update destroys after a countdown. The px and py fields are
 * scratch outputs of FindBlock, overwritten by every lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class EnemyAttackHeavy : EnemyAttack {

    enum EFFECT
    {
        START = 0,
        IDLE,
        END,
        CLEAR,
        COUNT
    };
    LazyLoadedGameObject pfEffect;
    /// <summary>
    /// Delay passed to SetEvent before cbFall runs for a heavy block.
    /// </summary>
    const int c_fall_delay = 20;
    /// <summary>
    /// Extra delay per crushed block, so the breaks below a heavy block fire at delays 0, 2, 4 and
    /// so on.
    /// </summary>
    const int c_fall_per_block = 2;
    /// <summary>
    /// Number of update calls a released effect survives before it is destroyed.
    /// </summary>
    const int c_delete_delay = 20;
    /// <summary>
    /// Each sound flag lets its sound play at most once until EndField clears it.
    /// </summary>
    bool se_appear = false;
	bool se_fall = false;
	bool se_break = false;
	/// <summary>
	/// One entry per live heavy block, matched to field blocks by uid, not by position.
	/// </summary>
	public List<HeavyObject> heavyList = new List<HeavyObject>();
    List<DeleteInfo> deleteList = new List<DeleteInfo>();
    /// <summary>
    /// Scratch coordinates filled by FindBlock; a value is only meaningful right after the call
    /// that wrote it.
    /// </summary>
    int px;
    int py;

    /// <summary>
    /// Starting weight for new heavy blocks; SetEnemyAttackParam overrides it with a value of at
    /// least 1.
    /// </summary>
    int weightCountMax = 7;
	
	public class HeavyObject
    {
        public int px;  // PackedXY()で求められる場所は動的に変化するので、破壊時の場所として保持しておく
        public int py;
		public GameObject effect;
        public int uid = -1;
		public int weight_count = 1;
		public bool is_first = true;
		public ELEMENT Element = ELEMENT.PURPLE;
        public HeavyObject() {

        }
		/// <summary>
		/// Copies every field except the effect, which is left null so the caller must create or
		/// attach a new one.
		/// </summary>
		public HeavyObject(EnemyAttackHeavy.HeavyObject info) {
			uid = info.uid;
			weight_count = info.weight_count;
			is_first = info.is_first;
			Element = info.Element;
            px = info.px;
            py = info.py;
			effect = null;
		}
		

		public int getWeightCount () {
			return weight_count;
		}
		
		/// <summary>
		/// The label is rewritten only when a block with this uid is still found; that lookup also
		/// moves this entry's px and py to the block's current position.
		/// </summary>
		public void setWeightCount(int count) {
			weight_count = count;
			if(SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock (ref px, ref py, uid)) {
				if(effect != null) {
					UILabel label = effect.transform.Find ("pos/heavy_value").GetComponent<UILabel>();
					if(label != null) 
					{
						label.text = weight_count.ToString();
					}
				}
			}
		}
	};

    class DeleteInfo
    {
        public GameObject effect;
        public int delay = c_delete_delay;
    };
	
	public EnemyAttackHeavy() {
		pfEffect = new LazyLoadedGameObject( "InGame/FX_fundou" );
		heavyList.Clear();
	}

    public override void update()
    {
        // Walks backwards so removing an entry does not skip the one after it.
        for (int i = deleteList.Count - 1; 0 <= i; i--)
        {
            // Entries start at c_delete_delay, so an effect is destroyed on the 20th update after
            // it was queued.
            if (c_delete_delay >= deleteList[i].delay)
            {
                deleteList[i].delay--;
                if (0 >= deleteList[i].delay)
                {
                    if (null != deleteList[i].effect)
                    {
                        UnityEngine.Object.Destroy(deleteList[i].effect); // エフェクトオブジェクトを削除
                    }
                    deleteList.Remove(deleteList[i]);
                }
            }
        }
    }
    public override void Reset()
    {
		// Scans x 0 to 6 and y 0 to 7, turning each heavy item block back into a plain purple
		// block without its effect.
		for(int i = 0;i < 7;i++) {
			for(int j = 0;j < 8;j++) {
				if( is_heavy_block(i,j) ) {
					BlockObject b = getBlock(i,j);
					b.RemoveEffect(this,true);
					b.Clear( BlockObject.BLOCK_STATUS.BLOCK_ITEM );
					SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock( i, j, ELEMENT.PURPLE, false );
				}
			}
		}
		heavyList.Clear();
    }

    public override bool UpdateFieldAfter()
    {
        // b_done limits this to one run per field pass; EndField clears it.
        if (b_done)
            return false;
        bool ret = false;
        GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
        
        // 目の前で捕まえたので、次のターンで落とす
        for (int i = 0; i < heavyList.Count; i++)
        {
            HeavyObject info = heavyList[i];
		
			// Entries whose block is no longer found are skipped here, not removed.
			if (info != null &&  field.GemManager.FindBlock(ref px,ref py,heavyList[i].uid )) {
				// The first pass after placement only clears is_first; every later pass schedules
				// cbFall again, so the block keeps crushing each turn.
				if( info.is_first ) {
					info.is_first = false;
				} else {
					SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(cbFall, heavyList[i].uid, c_fall_delay, true);
					ret = true;
				}
			}
        }
        b_done = true;
        return ret;
    }
    void cbFall(int param)
    {
        GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
        // 現在の位置を検索
        if(!field.GemManager.FindBlock (ref px, ref py, param))
        {
            //見つからない
            return;
        }

        // 乗っているエネミーを探す
        for (int i = 0; i < heavyList.Count; i++)
        {
            HeavyObject info = heavyList[i];
            // uidが一致しているかのチェック
            if (param != info.uid)
                continue;
            int weight = info.getWeightCount();

            //下に落としてくブロックの判定
            int start = py - 1;
            // For py 5 and weight 3 the rows checked are 4, 3 and 2; for py 3 and weight 7, end
            // clamps to 0 and rows 2, 1 and 0 are checked.
            int end = Mathf.Max(0, py - weight);
            int delay = 0;
            for(int j=start;end <= j;j--)
            {
                //そのマスに入れるかをまず判定
                BlockObject BlockRef = field.GemManager.fieldBlocks[px, j];
                //入れないブロックなら次の処理へ
                if (BlockRef.Test(BlockObject.BLOCK_STATUS.BLOCK_NONE) ||
                   BlockRef.Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
                {
                    // An empty or missing cell ends the crush for this column.
                    break;
                }
                //重いブロックに当たったら止まる
                if (ElementUtil.IsHeavy(BlockRef.getElement()))
                {
                    // Another heavy block stops the crush, so stacked heavy blocks do not break
                    // each other.
                    break;
                }

                //ブロックの破壊処理を登録する前にSEの登録
                if (!se_fall)
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ( "ene_heavy_fall", true);
					se_fall = true;				
				}

                //落とすたびにディレイつける
                SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(cbBreakDelay, BlockRef.uid, delay, false);
                delay += c_fall_per_block;
            }
        }
    }

    void cbBreakDelay(int param)
    {
        if (!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, param))
        {
            //見つからない
            return;
        }
        // Other enemy attacks on the cell are cleared before the gem breaks and its block object
        // is released.
        SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(px, py);
        //ブロックを削除
        SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.BreakGem(px, py, true);
        SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ReleaseBlockObject(px, py);
    }

    bool is_heavy_block(int x, int y)
    {
        if( !SingletonMonoBehaviour<GameSystem>.Instance.field.IsRange( x, y ) )
        {
            return false;
        }

        BlockObject blockObj = getBlock(x, y);
        if (blockObj != null)
            return blockObj.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM) && ElementUtil.IsHeavy(blockObj.getElement());
        return false;
    }
    bool setAttackHeavy(BlockObject block, ELEMENT elem, bool isFirst)
    {
        //回転によって消去できなビックリマークはスルー
        if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_NONE | BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK | BlockObject.BLOCK_STATUS.BLOCK_ITEM)
           || block.IsEnemySp())
            return false;

        int x = block.GetX();
        int y = block.GetY();
        // Any other enemy attack on the cell is cleared so the heavy block replaces it.
        SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y);
        block.ReleaseBindObject();

        HeavyObject info = new HeavyObject();
        if( info == null )
        {
            return false;
        }
        // If the effect cannot be created, nothing has been added to heavyList and the block keeps
        // its element.
        var obj = CreateEffect(x, y);
        if (obj == null)
        {
            return false;
        }
        block.SetEffect(this, obj, false);
        info.effect = obj;

        Animator animator = obj.GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger( "start" );
        }

        info.uid = block.uid;
		// Called after the effect is assigned, so the new label shows the starting weight.
		info.setWeightCount(weightCountMax);
		info.Element = elem;
		info.effect = obj;
		// When the enemy's block turn total is zero, is_first is cleared so the block falls on the
		// very next UpdateFieldAfter instead of waiting one extra pass.
		if(isFirst) {
			info.is_first = false;
		}
        heavyList.Add(info);

        // The block's own sprite is hidden so only the effect shows, and the heavy element plus
        // item status let is_heavy_block detect it later.
        getBlock(x, y).Show(false);
		block.setElement( ELEMENT.E_HEAVY );
		block.setStatus( BlockObject.BLOCK_STATUS.BLOCK_IDLE | BlockObject.BLOCK_STATUS.BLOCK_ITEM );

        return true;
    }

    GameObject CreateEffect(int x, int y)
    {
        Vector2 blockPos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
        // The effect is parented to the bottom-left panel and placed at the block's local
        // position, not attached under the block itself.
        GameObject obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect);
        obj.transform.localPosition = blockPos;

        return obj;
    }

    public override void ReleaseAttackBlock(int x, int y)
    {
		if(is_heavy_block(x,y)) {
			
			for (int i = heavyList.Count - 1; i >= 0; i--)
			{
				if(SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock (ref px, ref py, heavyList[i].uid)) {
					if( x == px && y == py ) {
						HeavyObject b = heavyList[i];
						if( b != null ) {
                            
                            // 回収エフェクト出す、今はクリア
                            BlockObject blockRef = getBlock(px, py);
                            blockRef.RemoveEffect(this, true);

                            // エフェクト出して削除
                            DeleteInfo info = new DeleteInfo();
                            info.effect = b.effect;
                            info.delay = c_delete_delay;

                            // 破壊エフェクト
                            if (info.effect != null)
                            {
                                Animator animator = info.effect.GetComponent<Animator>();
                                if (animator != null)
                                {
                                    animator.SetTrigger("end");
                                }
                            }

                            deleteList.Add(info);
							heavyList.Remove( b );
							
							if(!se_break){
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ( "ene_heavy_break", true );
								se_break = true;
							}
						}
						// The block object is released for the first entry at this cell, and the
						// return stops the scan there.
						SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ReleaseBlockObject(px,py);
					
						return;
					}
				}
			}
		}
    }

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
    {
        // エネミーオブジェクトが生成されているか
		EnemyObject current = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enemy_guid);
		if (current == null)
		{
			return;
		}
		BlockObject block =  getBlock(x, y);
		int actionBlockTurnTotal = current.GetActionBlockTurnTotal();
		if ( setAttackHeavy( block, current.Element, actionBlockTurnTotal == 0 ) == true && !se_appear )
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ( "ene_heavy_appear", true);
			se_appear = true;				
		}
	}

    public void check(int x, int y)
    {
        if( is_heavy_block( x, y ) )
        {
            ReleaseAttackBlock(x ,y );
        }
    }

    public override void CheckFieldBottom(int x, int y)
    {
        if(is_heavy_block(x,y))
        {
            // Unlike ReleaseAttackBlock, this leaves the block object in place, requires a
            // non-null effect, and keeps scanning after a match.
            for (int i = heavyList.Count - 1; i >= 0; i--)
            {
                if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, heavyList[i].uid))
                {
                    if (x == px && y == py && heavyList[i].effect != null)
                    {

                        // エフェクト出して削除
                        DeleteInfo info = new DeleteInfo();
                        info.effect = heavyList[i].effect;
                        // 破壊エフェクト
                        BlockObject blockRef = getBlock(px, py);
                        blockRef.RemoveEffect(this, true);

                        info.delay = c_delete_delay;
                        if (info.effect != null)
                        {
                            Animator animator = heavyList[i].effect.GetComponent<Animator>();
                            if (animator != null)
                            {
                                animator.SetTrigger("end");
                            }
                        }

                        deleteList.Add(info);
                        heavyList.Remove(heavyList[i]);
                        if (!se_break)
                        {
                            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_heavy_break", true);
                            se_break = true;
                        }
                    }
                }
            }
        }
    }

    public override void CheckBlockDelete(int x, int y)
    {
        // Deleting a heavy block goes through the same release path as ReleaseAttackBlock.
        check(x, y);
    }
	
	public override void SetEnemyAttackParam( int param, string param_str, ELEMENT elem, int enmy_guid  )
	{
		// A param of 0 or less gives weight 1; a param of 3 gives weight 3.
		weightCountMax = param > 0 ? param : 1;
	}
	
    /// <summary>
    /// Re-arms UpdateFieldAfter and all three one-shot sounds for the next field pass.
    /// </summary>
    public override void EndField()
    {
        b_done = false;
		se_appear = false;
		se_fall = false;
		se_break = false;
    }

    /**
    * @brief 状態の復元
    */
    public override void Restore()
    {
        // Rebuilds the effect for each entry still on the field, replacing any effect the block
        // already carries.
        foreach (HeavyObject enemy in heavyList)
        {
            if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, enemy.uid))
            {
                GameObject obj = CreateEffect( px, py );
                if (obj != null)
                {
                    BlockObject blockRef = getBlock(px, py);
                    blockRef.RemoveEffect(this, true);
                    blockRef.SetEffect(this, obj, false);

                    Animator animator = obj.GetComponent<Animator>();
                    if (animator != null)
                    {
                        animator.SetTrigger("start");
                    }

                    enemy.effect = obj;
                    // Passing the stored weight back only rewrites the new effect's label.
                    enemy.setWeightCount(enemy.weight_count);
                }
            }
        }
    }
}
