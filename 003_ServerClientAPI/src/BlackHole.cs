/*
 * Holds the cells of the current wave's black holes and removes any gem on them each turn.
 * WaveStart destroys the previous wave's marker objects, reads this wave's positions from the map
 * data using the enemy manager's wave count, and then calls Restore to build a marker under the
 * bottom-left panel for each cell. Update makes a single pass and returns.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ステージの仕掛けのブラックホール。ウェーブの開始で置かれ、毎ターンその升の宝石を吸い込む。
/// </summary>
public class BlackHole
{
	public class BlackHoleInfo
	{
		public int x;
		public int y;
		/// <summary>
		/// Excluded from serialization, so only x and y persist; Restore rebuilds the object.
		/// </summary>
		[System.NonSerialized]
		public GameObject go;

		public BlackHoleInfo()
		{
		}

		/// <summary>
		/// Copies only the coordinates, so the new entry has no display object until Restore runs.
		/// </summary>
		public BlackHoleInfo(BlackHoleInfo info)
		{
			x = info.x;
			y = info.y;
		}
	}

	public List<BlackHoleInfo> BlackHoles = new List<BlackHoleInfo>();

	GameObject prefab;

	public BlackHole(GameObject prefab)
	{
		this.prefab = prefab;
	}

	// 前のウェーブのブラックホールを消し、このウェーブの分を置く
	public void WaveStart()
	{
		Clear();
		GameSystem system = SingletonMonoBehaviour<GameSystem>.Instance;
		foreach (MapData.Position pos in system.mapData.WaveSets[system.enemy_manager.EnemyWaveCount].blackHoles) {
			BlackHoleInfo info = new BlackHoleInfo();
			info.x = pos.x;
			info.y = pos.y;
			BlackHoles.Add(info);
		}
		Restore();
	}

	// 保存した位置に表示を作り直す
	public void Restore()
	{
		foreach (BlackHoleInfo info in BlackHoles) {
			// Without a prefab the cells are still kept and Update still empties them; only the
			// markers are missing.
			if (prefab != null) {
				info.go = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, prefab);
				info.go.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(info.x, info.y);
			}
		}
	}

	// 一ターン分吸い込んで終わる(false で終了)
	public bool Update()
	{
		GameFieldGemManager gemManager = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager;
		foreach (BlackHoleInfo info in BlackHoles) {
			if (gemManager.fieldBlocks[info.x, info.y].IsBlock()) {
				// The enemy attack data on the cell is cleared before the gem is broken and its
				// objects released.
				SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(info.x, info.y);
				gemManager.BreakGem(info.x, info.y);
				gemManager.ReleaseBlockObject(info.x, info.y);
			}
		}
		// Always false: one call is one complete turn.
		return false;
	}

	void Clear()
	{
		foreach (BlackHoleInfo info in BlackHoles) {
			if (info.go != null) {
				Object.Destroy(info.go);
			}
		}
		BlackHoles.Clear();
	}
}
