/*
 * Marks field blocks as powered up for an enemy, counts those blocks per enemy index, and exposes
 * a per-enemy multiplier that stays 1.0 unless that enemy has an active counter. SetEnemyAttack
 * and Restore both go through setPowerUpBlock, which removes bomb and poison effects from the
 * block, attaches an icon, adds the LOCK and POWER_UP flags, raises the owner's count and shows a
 * logo, counter or buff icon. When the block explodes, CheckBlockDelete reaches
 * ReleaseAttackBlock, which clears the flags, lowers the count and queues the icon for update to
 * destroy. When a count falls to zero, update_power_up_count removes that enemy's counter visuals
 * and resets its multiplier to 1.0.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// 敵の攻撃：ブロックの状態を変化させる
/// </summary>
public class EnemyAttackBlockPowerUp : EnemyAttack
{
    /// <summary>
    /// エフェクト番号
    /// </summary>
    private enum EFFECT {
        /// <summary>
        /// Values index pfEffect; NUM is the array length, 3.
        /// </summary>
        POWER_UP_LOGO = 0,	//炎ロゴ
        POWER_UP_COUNT,	//炎数
        POWER_UP_COUNT_ZAKO,	//炎数（雑魚）
        NUM,
    };
    /// <summary>
    /// Sizes every per-enemy array; the index returned by GetEnemyIndex is used directly, so it has
    /// to lie between 0 and 4.
    /// </summary>
    private const int POWER_UP_NUM = 5;
    /// <summary>
    /// ブロック演出用プレハブ
    /// </summary>
	private LazyLoadedGameObject[] pfEffect = new LazyLoadedGameObject[ (int)EFFECT.NUM ];
	/// <summary>
	/// エネミーアイコンプレハブ
	/// </summary>
	private LazyLoadedGameObject pfIcon;
	/// <summary>
	/// ガードブレイクステートチェック用ガード炎ロゴ
	/// </summary>
	private GameObject powerUpLogo;
	/// <summary>
	/// ガードブレイクステートチェック用ガード炎数
	/// </summary>
	private GameObject powerUpCount;
	/// <summary>
	/// ガードブレイクステートチェック用ガード炎数
	/// </summary>
	private GameObject[] powerUpCountS = new GameObject[ POWER_UP_NUM ];
	/// <summary>
	/// 削除リスト
	/// </summary>
	private List<GameObject> deleteList = new List<GameObject>();
	/// <summary>
	/// ブロック数
	/// </summary>
	private int[] powerUpBlockCount = new int[ POWER_UP_NUM ];
	/// <summary>
	/// 倍率
	/// </summary>
	private float powerUpRateSet = 1.0f;
	/// <summary>
	/// 倍率
	/// </summary>
	private float[] powerUpRate = new float[ POWER_UP_NUM ];
	/// <summary>
	/// このフィールドで生成したかどうか
	/// </summary>
	private bool se_power_up_set = false;
	/// <summary>
	/// 複数個所破壊時のSE再生一回制限
	/// </summary>
	private bool se_break_set = false;

	/// <summary>
	/// Only creates lazy prefab references; nothing is loaded or instantiated until a block is
	/// powered up.
	/// </summary>
	public EnemyAttackBlockPowerUp() : base()
	{
		this.pfEffect[ (int)EFFECT.POWER_UP_LOGO ] = new LazyLoadedGameObject( "chara/atk_powerup_logo" );
		this.pfEffect[ (int)EFFECT.POWER_UP_COUNT ] = new LazyLoadedGameObject( "chara/atk_powerup_count" );
		this.pfEffect[ (int)EFFECT.POWER_UP_COUNT_ZAKO ] = new LazyLoadedGameObject( "chara/atk_powerup_count_zako" );
		this.pfIcon = new LazyLoadedGameObject( "chara/st_atk_powerup" );

		this.deleteList.Clear();
		// Every multiplier starts at 1.0, so getPowerUpRate returns a neutral value before any
		// block is set.
		for( int i = 0 ; i < POWER_UP_NUM ; i++ ) {
			this.powerUpBlockCount[ i ] = 0;
			this.powerUpRate[ i ] = 1.0f;
		}
	}

	/// <summary>
	/// Destroys at most one queued effect per call, oldest first, so icons released together
	/// disappear over successive updates.
	/// </summary>
	public override void update()
	{
		if( 0 < this.deleteList.Count ) {
			GameObject effect = this.deleteList[ 0 ];
			GameObject.Destroy( effect );
			this.deleteList.RemoveAt( 0 );
		}

		se_power_up_set = false;	//フレーム毎にフラグクリア
	}

	/// <summary>
	/// パラメーター設定
	/// </summary>
	public override void SetEnemyAttackParam( int param, string param_str, ELEMENT elem, int enmy_guid )
	{
		// Only positive values replace the multiplier; 0 or a negative param keeps the previous
		// one. Example: param 150 gives 1.5f, and the float cast avoids integer division.
		if( 0 < param ) {
			this.powerUpRateSet = ( float )param / 100.0f;
		}
	}
	
	/// <summary>
	/// 指定座標が爆発した時の処理
	/// </summary>
	/// <param name='x'>
	/// X.
	/// </param>
	/// <param name='y'>
	/// Y.
	/// </param>
	public override void CheckBlockDelete( int x, int y )
	{
		CheckPowerUpBlockObject( x, y );
	}
	
	/// <summary>
	/// パワーアップ状態を発動させる
	/// </summary>
	/// <param name='block'>
	/// Block.
	/// </param>
	private void setPowerUpBlock( BlockObject block, int enemy_guid, bool bTest = true )
	{
		// With bTest true, a block for which BlockTest returns true is left unchanged; Restore
		// passes false so a saved block is re-applied without the check.
		if( bTest == true && BlockTest( block ) != false ) {
			return;
		}

		int x = block.GetX();
		int y = block.GetY();
		int element = ( int )block.getElement();
		
		// Bomb, big bomb and poison are cleared from both the attack manager and the block, so the
		// power-up replaces them on that cell.
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock( x, y, "bomb" );
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock( x, y, "big_bomb" );
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock( x, y, "poison");
		block.RemoveEffect( typeof( EnemyAttackBlockBomb ), true );
		block.RemoveEffect( typeof( EnemyAttackBlockBigBomb ), true );
		block.RemoveEffect( typeof( EnemyAttackPoison ), true );

		GameObject effect = this.CreatePowerUpEffect( element, x, y );
		block.SetEffect( this, effect );
		BlockObject.BLOCK_STATUS status = block.getStatus();
		// OR keeps the block's existing flags; ReleaseAttackBlock later clears exactly these two.
		status = status | BlockObject.BLOCK_STATUS.BLOCK_LOCK | BlockObject.BLOCK_STATUS.BLOCK_POWER_UP;
		block.setStatus( status );
		// The stored guid lets ReleaseAttackBlock and Restore find the owning enemy again.
		block.enemy_guid = enemy_guid;
		int enemy_index = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyIndex( enemy_guid );
		this.powerUpBlockCount[ enemy_index ]++;

		//対象表示
		bool is_boss = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.IsBoss( enemy_guid );
		// A boss shares one logo and one counter object, while other enemies each get an icon in
		// their own buff pane slot.
		if( true == is_boss ) {
			// ロゴ
			if( this.powerUpLogo == null ) {
				effect = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_TopBottom, this.pfEffect[ (int)EFFECT.POWER_UP_LOGO ] );
				if( effect != null ) {
					this.powerUpLogo = effect;
					Vector2 buf = this.powerUpLogo.transform.position;
					Vector3 world_pos = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyDispPos( enemy_index );
				    // The logo takes the enemy's display x but keeps its own y.
				    this.powerUpLogo.transform.position = new Vector2( world_pos.x, buf.y );
				}
			}

			// 数
			GameObject parent = GameObject.Find( "Boss_Connecters" );
			if( ( bool )parent ) {
		        // The counter is created only once; the multiplier is copied from powerUpRateSet
		        // only at that moment, so later blocks do not change it.
		        if( this.powerUpCount == null ) {
					effect = NGUITools.AddChild( parent, this.pfEffect[ (int)EFFECT.POWER_UP_COUNT ] );
					if( effect != null ) {
					    this.powerUpCount = effect;
					    this.powerUpRate[ enemy_index ] = this.powerUpRateSet;
					}
				}

				// バフペインにアタックアイコン設置
				if( ( bool )parent ) {
				    BossBuffPane pane = parent.GetComponentInChildren<BossBuffPane>();
                    {	//バフペインが開かれたのでエフェクトピクチャを非アクティブ状態にする。
				        // These handlers hide the logo and counter while the boss buff pane is
				        // open and show them again when it closes.
				        Action on_open = () =>
				        {
				            if( ( bool )this.powerUpLogo ) {
				                this.powerUpLogo.SetActive( false );
				            }
				            if( ( bool )this.powerUpCount ) {
				                this.powerUpCount.SetActive( false );
				            }
				        };
				        pane.OnOpenBuffPane += on_open;
				    }
                    {	//バフペインが閉じられたのでエフェクトピクチャをアクティブ状態にする。
				        Action on_close = () =>
				        {
				            if ((bool)this.powerUpLogo) {
				                this.powerUpLogo.SetActive(true);
				            }
				            if( (bool)this.powerUpCount ) {
				                this.powerUpCount.SetActive(true);
				            }
				        };
				        pane.OnCloseBuffPane += on_close;
				    }
				    pane.SetBuffIcon( this.pfEffect[ ( int )EFFECT.POWER_UP_COUNT_ZAKO ] );
                }
			}
		} else {
			GameObject parent = GameObject.Find( "Enemy_Connecters" );
			if( ( bool )parent ) {
				int index = enemy_index;
		        if( this.powerUpCountS[ index ] == null ) {
					// The pane path uses a one-based suffix: enemy index 0 gives
					// "Enemy_Connect_01".
					GameObject enemy_pane = parent.transform.Find( string.Format( "ip4_offset/Enemy_Connect_0{0}", ( enemy_index + 1 ) ) ).gameObject;
		        	//バフペインにアタックアイコン設置
		            EnemyBuffPane pane = enemy_pane.GetComponentInChildren<EnemyBuffPane>();
					// The icon returned by SetBuffIcon is kept so update_power_up_count can remove
					// it from the same pane later.
					effect = pane.SetBuffIcon( this.pfEffect[ ( int )EFFECT.POWER_UP_COUNT_ZAKO ] );
					if( effect != null ) {
				        this.powerUpCountS[ index ] = effect;
					    this.powerUpRate[ index ] = this.powerUpRateSet;
					}
				 }
			}
		}

		// Plays the appear sound once per update interval, even when several blocks are set in one
		// step.
		if ( !this.se_power_up_set )
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "ene_osawari_appear", true );
			this.se_power_up_set = true;
		}
	    update_power_up_count( enemy_index );
    }
    
    
	/// <summary>
	/// ブロック上に表示するロックアイコン生成
	/// </summary>
	/// <returns>
	/// ロックアイコン
	/// </returns>
	/// <param name="x">x座標</param>
	/// <param name="y">y座標</param>
	private GameObject CreatePowerUpEffect( int element, int x, int y )
	{
		// Converts grid coordinates to the panel's local position with z fixed at 0.
		Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition( x, y );
		Vector3 poss = new Vector3( pos.x, pos.y, 0.0f );
		
		GameObject effect = NGUITools.AddChild (
      		SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft,
            this.pfIcon );
		effect.transform.localPosition = poss;

		// ガードマーク（エレメント関係なく白のエフェクトを表示する）
		GameFieldEffectManager.EFFECT_ID effect_id = GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_GEM;
		ELEMENT element_tmp = ELEMENT.WHITE;
		// The guard gem effect always uses the white element.
		GameObject guardEffect = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect( effect_id, poss, element_tmp );
		// Reparents the effect, then resets its local position and scale so it matches the icon
		// under the same panel.
		guardEffect.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft.transform;
		guardEffect.transform.localPosition = poss;
		guardEffect.transform.localScale = Vector3.one;

		return( effect );
	}
	
	/// <summary>
	/// パワーアップ状態のブロック削除
	/// </summary>
	private void CheckPowerUpBlockObject( int x, int y )
	{
		ReleaseAttackBlock( x, y );
	}

	/// <summary>
	/// 指定座標のブロックの状態を解除
	/// </summary>
	public override void ReleaseAttackBlock( int x, int y )
	{
		// Blocks without POWER_UP are left untouched, so calling this on an ordinary block does
		// nothing.
		if( getBlock( x, y ).Test( BlockObject.BLOCK_STATUS.BLOCK_POWER_UP ) != false ) {
			BlockObject block = getBlock( x, y );
			GameObject effect = block.GetEffect( this );
			if( effect != null ) {
				// Setting endflag lets the guard animation finish before the queued object is
				// destroyed on a later update.
				Animator emgg = effect.transform.Find( "Sprite_st_dmg_guard" ).GetComponent<Animator>();
				if( emgg != null ) {
					emgg.SetBool( "endflag", true );
				}
				block.RemoveEffect( this, true );
				this.deleteList.Add( effect );
			}
		    BlockObject.BLOCK_STATUS status = block.getStatus();
			// Clears only the two flags set in setPowerUpBlock and keeps the others.
			status &= ~( BlockObject.BLOCK_STATUS.BLOCK_LOCK | BlockObject.BLOCK_STATUS.BLOCK_POWER_UP );
			block.setStatus( status );
		    int enemy_guid = block.enemy_guid;
		    int enemy_index = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyIndex( enemy_guid );
            // Lowers the count before update_power_up_count, so releasing the last block removes
            // the counter and resets the multiplier to 1.0.
            this.powerUpBlockCount[ enemy_index ]--;
		    update_power_up_count( enemy_index );

			//ブロック演出
			Vector3 world_pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint( x, y );
			GameObject gemBreakEffect = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect( GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_BREAK, world_pos, ELEMENT.WHITE );
			// The break effect is moved onto the released icon's position.
			gemBreakEffect.transform.position = effect.transform.position;

			// On the enemy's last block, plays the break sound and, for a boss, destroys the logo
			// and removes the pane icon by prefab name. Otherwise the other sound plays only once
			// until EndField clears se_break_set.
			if ( 0 >= this.powerUpBlockCount[ enemy_index ] )
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "ene_osawari_break", true );
				if( SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.IsBoss( enemy_guid ) != false ) {
					if( this.powerUpLogo != null ) {
						UnityEngine.Object.Destroy( this.powerUpLogo );
					    this.powerUpLogo = null;
					}
					GameObject parent = GameObject.Find( "Boss_Connecters" );
					if( ( bool )parent ) {
						BossBuffPane pane = parent.GetComponentInChildren<BossBuffPane>();
					    pane.RemoveBuffIcon( this.pfEffect[ ( int )EFFECT.POWER_UP_COUNT_ZAKO ].GameObject.name );
				    }
				}
			} else if (!this.se_break_set) {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "ene_osawari_breakall", true );
				this.se_break_set = true;
			}
		}
	}

    /// <summary>
    /// Does nothing while the count is positive. At zero or below it plays a break effect and
    /// destroys the shared boss counter if one exists, whichever index reached zero, then removes
    /// that index's pane icon and resets its multiplier.
    /// </summary>
    private void update_power_up_count( int enemy_index )
    {
		if ( 0 >= this.powerUpBlockCount[ enemy_index ] )
		{
			if( this.powerUpCount != null ) {
				SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect( GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_BREAK, this.powerUpCount.transform.position, ELEMENT.WHITE );
				UnityEngine.Object.Destroy( this.powerUpCount );
				this.powerUpCount = null;
			}
			if( this.powerUpCountS[ enemy_index ] != null ) {
				SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect( GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_BREAK, this.powerUpCountS[ enemy_index ].transform.position, ELEMENT.WHITE );
				//バフペインからアタックアイコン削除
				GameObject parent = GameObject.Find( "Enemy_Connecters" );
				GameObject enemy_pane = parent.transform.Find( string.Format( "ip4_offset/Enemy_Connect_0{0}", ( enemy_index + 1 ) ) ).gameObject;
		        EnemyBuffPane pane = enemy_pane.GetComponentInChildren<EnemyBuffPane>();
				pane.RemoveBuffIcon( this.powerUpCountS[ enemy_index ] );
				this.powerUpCountS[ enemy_index ] = null;
			}
			this.powerUpRate[ enemy_index ] = 1.0f;
		}
    }

    /// <summary>
    /// 設定した倍率を戻す
    /// </summary>
	/// <param name="enemy_index"></param>
    public float getPowerUpRate(int enemy_index )
    {
    	// Returns 1.0 unless this enemy's counter or icon was created and its blocks are still
    	// counted.
    	return( this.powerUpRate[ enemy_index ] );
    }

	/// <summary>
	/// フィールドの後処理
	/// </summary>
	public override void EndField()
	{
		// Resets the once-per-field limit on the break-all sound.
		this.se_break_set = false;
	}

    //----- セーブ＆ロード -----

	public override void SetEnemyAttack( int x, int y, int enemy_guid )
	{
		// SetEnemyAttack applies the test; Restore skips it and reuses the guid already stored on
		// the block.
		this.setPowerUpBlock( getBlock( x, y ), enemy_guid, true );
	}

	public override void Restore( BlockObject block, int x, int y )
	{
		this.setPowerUpBlock( block, block.enemy_guid, false );
	}
}
