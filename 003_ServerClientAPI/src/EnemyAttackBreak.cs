/*
 * Breaks gems on the field in a single step when the attack finishes. SetEnemyAttackStart clears
 * the coordinate list and SetEnemyAttack appends an x and then a y for each target.
 * SetEnemyAttackEnd uses breakParam from SetEnemyAttackParam: 1 breaks only the collected cells,
 * while any other value breaks every filled cell, and -1 also adds entries to forceGem. Per-gem
 * break sounds are muted during the loops and switched back on after a field event lasting
 * c_stopFrame frames is set.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// ブレイク
/// </summary>
public class EnemyAttackBreak : EnemyAttack
{
	/// <summary>
	/// 演出の終点までのフレーム数
	/// </summary>
	private const int c_stopFrame = 24;

	/// <summary>
	/// ブレイク演出用プレハブ
	/// </summary>
	private LazyLoadedGameObject pfEffectRes;

	/// <summary>
	/// パラメーター
	/// </summary>
	private int breakParam;

	/// <summary>
	/// 座標リスト
	/// </summary>
	private List<int> posXY = new List<int>();

	public EnemyAttackBreak() : base()
	{
		this.pfEffectRes = new LazyLoadedGameObject( "INGame/FX_Gem_Break_witch" );
	}

	
	/// <summary>
	/// フィールドが開始したタイミングでコールされる
	/// </summary>
	public override void SetEnemyAttackStart()
	{
		this.posXY.Clear();
	}

	/// <summary>
	/// フィールドが開始したタイミングでコールされる
	/// </summary>
	public override void SetEnemyAttack( int x, int y, int enemy_guid )
	{
		// Coordinates are stored as flat pairs, so the list length stays even. Example: {2,5,3,1}
		// means cells (2,5) and (3,1).
		this.posXY.Add( x );
		this.posXY.Add( y );
	}
	
	/// <summary>
	/// フィールドが開始した時の最後にコールされる
	/// </summary>
	public override void SetEnemyAttackEnd()
	{
		GameFieldObject field = SingletonMonoBehaviour<GameFieldObject>.Instance;
		// Mutes the per-gem sound so that one attack sound plays instead; it is re-enabled at the
		// end.
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.EnableGemBreakSE( false );
		switch ( this.breakParam ) {
		case -1 :	// ダミーブレイク（特殊指定）
		case 0 :	// 全色
		default :
			// Scans FIELD_H2 rows by FIELD_W columns and skips cells flagged NOBLOCK.
			for ( int y = 0 ; y < global.FIELD_H2 ; y++ )
			{
				for ( int x = 0 ; x < global.FIELD_W ; x++ )
				{
					if ( !field.GemManager.fieldBlocks[ x, y ].Test( BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK ) )
					{	// Gemの状態を解除
						field.GemManager.BreakGem( x, y, true );
						// Blockの状態を解除
						field.GemManager.ReleaseBlockObject( x, y );
						// 解除エフェクト生成
						createEffect( x, y );
					}
				}
			}
			if ( this.breakParam == -1 )
			{
				// 指定部分破壊
				int gemUID = SingletonMonoBehaviour<GameFieldGemManager>.Instance.blockUID;
				string targetGemUID = "123,129,125,126,127,122,116,115,114,113,108,103,98,99,105,106,107,102";
				int dirrence = -91;
		        string[] stringArray = targetGemUID.Split(',');
		        for (int i = 0; i < stringArray.Length; i++)
		        {
			        // Each listed id is parsed and shifted by the manager's current blockUID plus
			        // the fixed offset, then added to forceGem with value 1.
			        field.GemManager.forceGem.Add(int.Parse(stringArray[i]) + gemUID + dirrence, 1);
		        }
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "ene_break_all", true );
			break;
		case 1 :	// 指定個所
			// Reads pairs by stepping j by 2; cells flagged NOBLOCK are skipped.
			for ( int j = 0 ; j < this.posXY.Count ; j += 2  )
			{
				int x = this.posXY[ j ];
				int y = this.posXY[ j + 1 ];
				if ( !field.GemManager.fieldBlocks[ x, y ].Test( BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK ) )
				{	// Gemの状態を解除
					field.GemManager.BreakGem( x, y, true );
					// Blockの状態を解除
					field.GemManager.ReleaseBlockObject( x, y );
					// 解除エフェクト生成
					createEffect( x, y );
				}
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "ene_break_point", true );
			break;
		}
		
		//ダンジョン内プレイヤー操作不能：演出停止状態にしておく
		SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent( null, 0, c_stopFrame, true, GameFieldObject.GAME_STATUS.NONE );
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.EnableGemBreakSE( true );
	}
	
	/// <summary>
	/// パラメーター設定
	/// </summary>
	public override void SetEnemyAttackParam( int param, string param_str, ELEMENT elem, int enmy_guid )
	{
		this.breakParam = param;
	}
	
	/// <summary>
	/// ブレイク演出生成
	/// </summary>
	/// <param name="x">x座標</param>
	/// <param name="y">y座標</param>
	private void createEffect( int x, int y )
	{
		// Returns early when the prefab reference is null; otherwise places the effect at the
		// cell's local position under Panel_BottomLeft and copies the prefab's layer.
		if( pfEffectRes == null )return;
		
		GameObject effect = NGUITools.AddChild (
      		SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft,
            this.pfEffectRes );
		Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition( x, y );
		effect.transform.localPosition = pos;
		MenuUtil.SetLayer( effect, this.pfEffectRes );
	}
}
