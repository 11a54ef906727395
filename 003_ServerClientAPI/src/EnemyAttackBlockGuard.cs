/*
 * Guards board blocks on behalf of one enemy. Guarding a block clears any bomb, big-bomb or poison
 * attack on it, attaches a guard icon, sets the lock and guard status bits, and counts guarded
 * blocks per enemy index. A boss also gets a logo and a counter under the boss connector, which
 * hide while its buff pane is open. Other enemies get one buff icon on their own pane. Releasing a
 * guarded block lowers the count, and update_guard_count takes down the counter or icon once the
 * count reaches zero. update destroys released icons one per call and lets the appear sound play
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyAttackBlockGuard : EnemyAttack
{
	/// <summary>
	/// Indexes pfEffect; NUM sizes that array.
	/// </summary>
	private enum EFFECT
	{
		GUARD_LOGO,
		GUARD_COUNT,
		GUARD_COUNT_ZAKO,

		NUM
	}

	/// <summary>
	/// Sizes the per-enemy arrays, which are indexed by GetEnemyIndex, so every enemy index must
	/// fall in 0..4.
	/// </summary>
	private const int GUARD_NUM = 5;
	/// <summary>
	/// Number of counter slots shown; with 1 the loops in update_guard_count run only for slot 0.
	/// </summary>
	private const int GUARD_COUNT_NUM = 1;

	private LazyLoadedGameObject[] pfEffect = new LazyLoadedGameObject[(int)EFFECT.NUM];
	private LazyLoadedGameObject pfIcon;

	private GameObject guardLogo;

	private GameObject[] guardCount = new GameObject[GUARD_COUNT_NUM];
	private GameObject[] guardCountS = new GameObject[GUARD_NUM];

	/// <summary>
	/// Icons detached in ReleaseAttackBlock wait here, so each one outlives the call that set its
	/// end flag; update destroys them oldest first.
	/// </summary>
	private List<GameObject> deleteList = new List<GameObject>();

	/// <summary>
	/// Guarded-block count per enemy index; raised in setGuardBlock, lowered in ReleaseAttackBlock.
	/// </summary>
	private int[] guardBlockCount = new int[GUARD_NUM];
	/// <summary>
	/// Keeps the appear sound to one play per update cycle, however many blocks are guarded in it.
	/// </summary>
	private bool se_guard_set = false;
	/// <summary>
	/// Keeps the break-all sound to one play until EndField clears it.
	/// </summary>
	private bool se_break_set = false;
	/// <summary>
	/// Enemy index of the last boss that guarded; update_guard_count only removes the boss counter
	/// for this index.
	/// </summary>
	private int guard_boss_index = -1;

    private Vector3[] guard_pos_base = new Vector3[GUARD_COUNT_NUM];

	public EnemyAttackBlockGuard()
	{
		pfEffect[(int)EFFECT.GUARD_LOGO] = new LazyLoadedGameObject("chara/dmg_gauard_logo");
		pfEffect[(int)EFFECT.GUARD_COUNT] = new LazyLoadedGameObject("chara/dmg_guard_count");
		pfEffect[(int)EFFECT.GUARD_COUNT_ZAKO] = new LazyLoadedGameObject("chara/dmg_guard_count_zako");
		pfIcon = new LazyLoadedGameObject("chara/st_dmg_guard_w");
		deleteList.Clear();
		for (int i = 0; i < GUARD_NUM; i++)
		{
			guardBlockCount[i] = 0;
		}

	}

	public override void update()
	{
		// Only one queued object is destroyed per call, so a burst of releases is cleared over
		// several updates.
		if (0 < deleteList.Count)
		{
			GameObject go = deleteList[0];
			GameObject.Destroy(go);
			deleteList.RemoveAt(0);
		}

		se_guard_set = false;

		return;
	}

	public override void CheckBlockDelete(int x, int y)
	{
		CheckGuardBlockObject(x, y);
	}

	/// <summary>
	/// Restore passes bTest false to rebuild a block that is already guarded without rerunning
	/// BlockTest.
	/// </summary>
	private void setGuardBlock(BlockObject block, int enemy_guid, bool bTest = true)
	{
		if (bTest)
		{
			if (BlockTest(block))
			{
				return;
			}
		}

		int x = block.GetX();
		int y = block.GetY();

		ELEMENT element = block.getElement();

		// Removes the other attacks first, so the block carries only the guard effect.
		GameSystem.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, "bomb");
		GameSystem.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, "big_bomb");
		GameSystem.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, "poison");

		block.RemoveEffect(typeof(EnemyAttackBlockBomb), true);
		block.RemoveEffect(typeof(EnemyAttackBlockBigBomb), true);
		block.RemoveEffect(typeof(EnemyAttackPoison), true);

		GameObject effect = CreateGuardEffect((int)element, x, y);
		block.SetEffect(this, effect);

		// ORs the bits in, so any status the block already has is kept.
		block.setStatus(block.getStatus() | BlockObject.BLOCK_STATUS.BLOCK_LOCK | BlockObject.BLOCK_STATUS.BLOCK_GUARD);
		block.enemy_guid = enemy_guid;

        int enemy_index = GameSystem.Instance.enemy_manager.GetEnemyIndex(enemy_guid);
		guardBlockCount[enemy_index]++;
		int num = Mathf.Min(guardBlockCount[enemy_index], GUARD_COUNT_NUM);

        bool is_boss = GameSystem.Instance.enemy_manager.IsBoss(enemy_guid);

		if(is_boss)
		{
			guard_boss_index = enemy_index;
			if(guardLogo == null)
			{
				// The logo is created once. It is placed at the enemy's display x while keeping
				// its own y.
				effect = NGUITools.AddChild(GameSystem.Instance.Panel_TopBottom, pfEffect[(int)EFFECT.GUARD_LOGO]);
				if(effect != null)
				{
					guardLogo = effect;
					var wk_pos = guardLogo.transform.position;
					var pos = GameSystem.Instance.enemy_manager.GetEnemyDispPos(enemy_index);
					guardLogo.transform.position = new Vector2(pos.x, wk_pos.y);
				}
			}

			GameObject boss_connector = GameObject.Find("Boss_Connecters");

			if ( boss_connector != null )
	        {
				// The counter is also created once and survives later guards until
				// update_guard_count destroys it.
				if(guardCount[0] == null)
				{
					effect = NGUITools.AddChild(boss_connector, pfEffect[(int)EFFECT.GUARD_COUNT]);
					if(effect != null)
					{
						guardCount[0] = effect;
						guard_pos_base[0] = effect.transform.position;
					}
				}

                BossBuffPane pane = boss_connector.GetComponentInChildren<BossBuffPane>();
                System.Action del_func = null;
                // Hides the logo and counter while the boss buff pane is open and shows them again
                // on close. The lambdas read the fields when they run and null-check them through
                // Unity's object bool.
                del_func = () =>
                {
                    if ( guardLogo ) guardLogo.SetActive(false);
                    if ( guardCount[ 0 ] ) guardCount[ 0 ].SetActive(false);
                    return;
                };
                pane.OnOpenBuffPane += del_func;

                System.Action rec_func = null;
                rec_func = () =>
                {
                    if ( guardLogo ) guardLogo.SetActive(true);
                    if ( guardCount[ 0 ] ) guardCount[ 0 ].SetActive(true);
                    return;
                };
                pane.OnCloseBuffPane += rec_func;
                pane.SetBuffIcon(pfEffect[(int)EFFECT.GUARD_COUNT_ZAKO]);
			}
		}
		else
		{
			GameObject enemy_connector = GameObject.Find("Enemy_Connecters");

			if ( enemy_connector != null )
	        {
                int idx = enemy_index;
				if(guardCountS[idx] == null)
				{
					// The pane path is one-based. For example, enemy index 0 looks up
					// "ip4_offset/Enemy_Connect_01".
					GameObject go_pos = enemy_connector.transform.Find( string.Format( "ip4_offset/Enemy_Connect_0{0}", enemy_index + 1 ) ).gameObject;
                    EnemyBuffPane pane = go_pos.GetComponentInChildren<EnemyBuffPane>();
                    effect = pane.SetBuffIcon(pfEffect[(int)EFFECT.GUARD_COUNT_ZAKO]);

					if(effect != null)
					{
						guardCountS[idx] = effect;
					}


				}
			}
		}

		//コネクトのガードSE
		if(!se_guard_set)
		{
			SoundManager.Instance.PlaySE("ene_osawari_appear", true);
			se_guard_set = true;
		}

		// Refreshes the counter display from the updated count.
		update_guard_count(enemy_index);
	}

    /// <summary>
    /// Returns the icon, parented to Panel_BottomLeft at the cell's local position with z 0. The
    /// block stores this icon, and ReleaseAttackBlock later looks up its child
    /// "Sprite_st_dmg_guard". The gem effect is placed at the same spot but is not returned.
    /// </summary>
    private GameObject CreateGuardEffect(int element, int x, int y)
    {
		var pos = GameFieldParam.Instance.getLocalPosition(x, y);
    	Vector3 localPos = new Vector3(pos.x, pos.y, 0.0f);
		GameObject work_obj = NGUITools.AddChild(GameSystem.Instance.Panel_BottomLeft, pfIcon);
		work_obj.transform.localPosition = localPos;
        GameObject effect = GameFieldEffectManager.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_GEM, localPos);
        effect.transform.parent = GameSystem.Instance.Panel_BottomLeft.transform;
        effect.transform.localPosition = localPos;
        effect.transform.localScale = Vector3.one;
        return work_obj;
    }

    private void CheckGuardBlockObject(int x, int y)
    {
        ReleaseAttackBlock(x, y);
    }

    public override void ReleaseAttackBlock(int x, int y)
    {
		// Acts only on guarded blocks, so calls on other cells do nothing.
		if(getBlock(x, y).Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD))
		{
			BlockObject block = getBlock(x, y);
			GameObject effect = block.GetEffect(this);
			if (effect != null)
			{
                Animator anim = effect.transform.Find("Sprite_st_dmg_guard").GetComponent<Animator>();
				if(anim != null)
				{
					// Starts the icon's end animation; the queued destroy in update follows later.
					anim.SetBool("endflag", true);
				}

				block.RemoveEffect(this, true);
				deleteList.Add(effect);
			}

			BlockObject.BLOCK_STATUS status = block.getStatus();
			// Clears both bits that setGuardBlock set, freeing the block.
			status &= ~(BlockObject.BLOCK_STATUS.BLOCK_LOCK | BlockObject.BLOCK_STATUS.BLOCK_GUARD);
			block.setStatus(status);

            int enemy_guid = block.enemy_guid;
			int enemy_index = GameSystem.Instance.enemy_manager.GetEnemyIndex(enemy_guid);
			guardBlockCount[enemy_index]--;

			update_guard_count(enemy_index);

			var pos = GameFieldParam.Instance.getGridScreenToWorldPoint(x, y);

			GameObject breakEffect =  GameFieldEffectManager.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_BREAK, pos);
			// Moves the break effect onto the icon's world position, replacing the grid-based
			// position it was created with.
			breakEffect.transform.position = effect.transform.position;

			// At zero, plays the break sound. For a boss, it also drops the logo and removes the
			// buff icon, matched by the prefab's name. While blocks remain, the break-all sound
			// plays once per field.
			if(guardBlockCount[enemy_index] <= 0)
			{
				SoundManager.Instance.PlaySE("ene_osawari_break", true);
				if(GameSystem.Instance.enemy_manager.IsBoss(enemy_guid))
				{
					//オバケ残ってたら削除
					if(guardLogo != null)
					{
						GameObject.Destroy(guardLogo);
						guardLogo = null;
					}
                    GameObject boss_connector = GameObject.Find("Boss_Connecters");
                    BossBuffPane pane = boss_connector.GetComponentInChildren<BossBuffPane>();
                    pane.RemoveBuffIcon( this.pfEffect[ ( int )EFFECT.GUARD_COUNT_ZAKO ].GameObject.name );
				}
			}
			else if(!se_break_set)
			{
				SoundManager.Instance.PlaySE("ene_osawari_breakall", true);
				se_break_set = true;
			}
		}
    }

	/// <summary>
	/// num is min(count, 1), so with one slot a display is removed only when the count is 0 or
	/// less. For example, count 1 gives num 1 and keeps everything, while count 0 removes the boss
	/// counter (if this index is guard_boss_index) and the enemy's pane icon, each with a break
	/// effect.
	/// </summary>
	private void update_guard_count(int enemy_index)
	{
		int num = Mathf.Min(guardBlockCount[enemy_index], GUARD_COUNT_NUM);

		for(int i = 0; i < GUARD_COUNT_NUM; i++)
		{
			if(num <= i && guardCount[i] != null && enemy_index == guard_boss_index)
			{
                var pos = guardCount[i].transform.position;
				GameFieldEffectManager.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_BREAK, pos);
                GameObject.Destroy(guardCount[i]);
				guardCount[i] = null;
			}
		}

		int idx = enemy_index;
		for(int i = 0; i < GUARD_COUNT_NUM; i++)
		{
            // With one slot, i is always 0, so sub_idx equals the enemy index.
            int sub_idx = idx + i;
			if(num <= i && guardCountS[sub_idx] != null)
			{
                var pos = guardCountS[sub_idx].transform.position;
				GameFieldEffectManager.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_BREAK, pos);

				GameObject enemy_connector = GameObject.Find("Enemy_Connecters");
				GameObject go_pos = enemy_connector.transform.Find( string.Format( "ip4_offset/Enemy_Connect_0{0}", enemy_index + 1 ) ).gameObject;
                EnemyBuffPane pane = go_pos.GetComponentInChildren<EnemyBuffPane>();
                pane.RemoveBuffIcon(guardCountS[sub_idx]);

				guardCountS[sub_idx] = null;
			}
		}
	}

	/// <summary>
	/// ガードブロックの数を返却する.
	/// </summary>
	/// <returns>ガードブロック数.</returns>
	public int getGuardBlockNum(int enemy_index)
	{
		// Reads the count without a bounds check; the index must be 0..4.
		return guardBlockCount[enemy_index];
	}

	public override void EndField()
	{
		// Lets the break-all sound play again in the next field.
		se_break_set = false;
	}

    public override void SetEnemyAttack(int x, int y, int enemy_guid)
    {
        setGuardBlock(getBlock(x, y), enemy_guid);
    }

	public override void Restore(BlockObject block, int x, int y)
	{
		// Uses the guid stored on the block and raises that enemy's count again.
		setGuardBlock(block, block.enemy_guid, false);
	}
}
