/*
 * Shows and runs the stage's moving floors, the entries of the map data's MoveFloorList. Visible
 * builds one floor object per entry, CheckCellStatus clears the block status on each floor cell,
 * Update carries the normal gems on the floors one cell in each floor's direction, and DrawUpdate
 * puts the objects back on their cells. floorObjects and MoveFloorList share their order by index.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ステージの仕掛けの動く床。毎ターン、床の上の宝石を床の向きへ一マス運ぶ。
/// </summary>
public class MoveField
{
	List<GameObject> floorObjects = new List<GameObject>();

	public void Init()
	{
		floorObjects.Clear();
	}

	// 床を表示する
	public void Visible()
	{
		// Objects from an earlier call are destroyed first, so calling Visible again does not
		// stack floors.
		foreach (GameObject go in floorObjects) {
			Object.Destroy(go);
		}
		floorObjects.Clear();
		GameObject prefab = Resources.Load("INGame/move_floor") as GameObject;
		foreach (MapData.MoveFloor floor in SingletonMonoBehaviour<RootController>.Instance.mapData.MoveFloorList) {
			GameObject go = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, prefab);
			go.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(floor.x, floor.y);
			floorObjects.Add(go);
		}
	}

	// 床の升に宝石が入るよう、穴の印を外す
	public void CheckCellStatus()
	{
		GameFieldGemManager gemManager = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager;
		foreach (MapData.MoveFloor floor in SingletonMonoBehaviour<RootController>.Instance.mapData.MoveFloorList) {
			gemManager.fieldBlocks[floor.x, floor.y].Clear(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
		}
	}

	// 床の上の宝石を一斉に一マス運んで終わる(false で終了)
	public bool Update()
	{
		GameFieldGemManager gemManager = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager;
		List<MapData.MoveFloor> floors = SingletonMonoBehaviour<RootController>.Instance.mapData.MoveFloorList;
		// Every floor's element is read before any is written, so a gem carried onto another
		// floor's cell is not carried again in the same turn.
		List<ELEMENT> moving = new List<ELEMENT>();
		foreach (MapData.MoveFloor floor in floors) {
			moving.Add(gemManager.fieldBlocks[floor.x, floor.y].getElement());
		}
		for (int i = 0; i < floors.Count; i++) {
			int tx = floors[i].x + floors[i].dx;
			int ty = floors[i].y + floors[i].dy;
			// Only normal elements move, and only onto the field; a floor at x = FIELD_W - 1 with
			// dx = 1 gives tx = FIELD_W and is skipped.
			if (ElementUtil.IsNormal(moving[i]) && tx >= 0 && tx < global.FIELD_W && ty >= 0 && ty < global.FIELD_H1) {
				gemManager.ChangeBlock(tx, ty, moving[i], true);
			}
		}
		return false;
	}

	// 床の表示を盤面に合わせる
	public void DrawUpdate()
	{
		List<MapData.MoveFloor> floors = SingletonMonoBehaviour<RootController>.Instance.mapData.MoveFloorList;
		// The bound takes the smaller count, so a list that grew after Visible never indexes past
		// floorObjects.
		for (int i = 0; i < floorObjects.Count && i < floors.Count; i++) {
			floorObjects[i].transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(floors[i].x, floors[i].y);
		}
	}
}
