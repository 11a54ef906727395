/*
 * Places treasure boxes where an enemy is displayed and tracks them in parallel lists until they
 * are collected. DropBox creates the box sprite, schedules its drop animation as a GameFieldObject
 * event, and puts the same icon into one of five numbered slots under dropBoxRoot. CheckDropBox
 * triggers the collect animations and then clears the pending boxes. SetGetDropBox replays every
 * recorded icon into the slots. dropBoxList and dropBoxIndexList are always appended and cleared
 * together; dropBoxGetNameList and dropBoxIndex are never reset in this class.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameFieldTreasureManager : GameFieldManager<GameFieldTreasureManager>
{
	/// <summary>
	/// Running count of drops, pre-incremented per drop, so the first box is 1. Because it only
	/// grows, slot icons are set only for the first five drops.
	/// </summary>
	public int dropBoxIndex;
	public GameObject dropBoxRoot;
	public List<int> dropBoxIndexList = new List<int>();
	public List<string> dropBoxGetNameList = new List<string>();
	public List<GameObject> dropBoxList = new List<GameObject>();

	/// <summary>
	/// データ復帰.
	/// </summary>
	/// <param name="data">Data.</param>
	public override void OnRestoreData( PlayData data )
	{
		base.OnRestoreData( data );

	}

	/// <summary>
	/// データ進行書き込み処理.
	/// </summary>
	/// <param name="data">Data.</param>
	public override void OnWriteData( PlayData data )
	{
		base.OnWriteData( data );

	}

	/// <summary>
	/// 宝箱ドロップ.
	/// </summary>
	public void DropBox( int enemyIndex, int type )
	{
		// Only the normal box sprite uses the clamped value: type 7 shows box 05 and type 0 shows
		// box 01. Types of 10 and above take the stone branch, which uses the piece id of the
		// current area instead.
		int idx = Mathf.Clamp( type, 1, 5 );
		Vector3 pos = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyDispPos( enemyIndex );
		GameObject boxObj = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, SingletonMonoBehaviour<GameFieldEffectManager>.Instance.PfEffect[7] );
		string	getKey;
		if ( type >= 10 ) {
			getKey = string.Format( "tx_ui_stone_{0}_1", SingletonMonoBehaviour<GlobalParamObject>.Instance.getPieceId( SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.area_id ));
		} else {
			getKey = string.Format( "TX_UI_TreasureBox_{0:D2}_0", idx );
		}
		MenuUtil.SpriteName( boxObj, "treasure", getKey );
		boxObj.transform.position = new Vector3( pos.x, pos.y, 0.0f );

		// The event receives the index the box will take, which is Count before the Add below. The
		// lambda checks Count again because CheckDropBox may clear the list before the event runs.
		SingletonMonoBehaviour<GameFieldObject>.Instance.SetEvent(
		(x) =>
			{
				if ( dropBoxList.Count > x ){
					MenuUtil.SetTrigger( dropBoxList[x], null, "drop" );
				}
			}, dropBoxList.Count, 90, false, GameFieldObject.GAME_STATUS.NONE
		);
		dropBoxList.Add( boxObj );

		// dropBoxIndex is pre-incremented, so indexes and slot names start at 1: the second drop
		// uses slot strongbox_02.
		dropBoxIndexList.Add( ++dropBoxIndex );
		dropBoxGetNameList.Add( getKey );
	       	if ( null != dropBoxRoot && 1 <= dropBoxIndex && dropBoxIndex <= 5 ) {
			string	pn = string.Format( "strongbox_{0:D2}/icon", dropBoxIndex );
			MenuUtil.SpriteName( dropBoxRoot, pn, getKey );
			if ( type >= 10 ) {
				MenuUtil.Position( dropBoxRoot, pn, -8.0f, -4.0f );
			}
		}
	}

	/// <summary>
	/// 宝箱獲得状態更新.
	/// </summary>
	public void SetGetDropBox()
	{
		// Slots are named by list position, not by dropBoxIndexList. The loop also covers boxes
		// already collected, because CheckDropBox keeps the name list.
		for (int i = 0; i < dropBoxGetNameList.Count; ++i) {
			MenuUtil.SpriteName( dropBoxRoot, string.Format( "strongbox_{0:D2}/icon",i + 1), dropBoxGetNameList[i] );
			MenuUtil.SetTrigger( dropBoxRoot, null, "get"+(i+1) );
		}
	}

	/// <summary>
	/// ドロップ宝箱チェック.
	/// </summary>
	/// <returns></returns>
	public bool CheckDropBox()
	{
		if ( dropBoxList.Count > 0 ) {
			int max = dropBoxList.Count;
			for ( int i = 0; i < max; ++i) {
				// dropBoxIndexList[i] belongs to dropBoxList[i] because DropBox appends to both
				// lists in the same call.
				MenuUtil.SetTrigger( dropBoxRoot, null, "get"+dropBoxIndexList[i] );
				MenuUtil.SetTrigger( dropBoxList[i], null, "get" );
			}

			SingletonMonoBehaviour<GameFieldObject>.Instance.SetEvent( null, 0, 60, true, GameFieldObject.GAME_STATUS.NONE);
			// Only the pending lists are cleared. dropBoxGetNameList stays intact for
			// SetGetDropBox.
			dropBoxList.Clear();
			dropBoxIndexList.Clear();

			return true;
		}
		return false;
	}
}
