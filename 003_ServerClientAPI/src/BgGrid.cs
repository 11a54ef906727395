/*
 * Holds the board's block array and size from CreateMesh and marks each cell that is not a hole;
 * ReBuild rereads the same array, so call it after blocks change.
 */
using UnityEngine;

/// <summary>
/// 盤面の升目。穴(BLOCK_NOBLOCK)以外のマスに升目を置き、盤面の左下と右上(ワールド座標)に合わせる。
/// </summary>
public class BgGrid : MonoBehaviour
{
	public bool[,] cells;		// 升目を置くマス

	BlockObject[,] blocks;
	int width;
	int height;

	public void SetAnchor(Vector2 leftDown, Vector2 rightUp)
	{
		transform.position = new Vector3((leftDown.x + rightUp.x) * 0.5f, (leftDown.y + rightUp.y) * 0.5f, transform.position.z);
	}

	public void CreateMesh(ref BlockObject[,] blocks, int width, int height)
	{
		this.blocks = blocks;
		this.width = width;
		this.height = height;
		ReBuild();
	}

	// 盤面の穴に合わせて升目を作り直す
	public void ReBuild()
	{
		// Reallocated each time; blocks must be at least width by height.
		cells = new bool[width, height];
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
				cells[x, y] = !blocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
			}
		}
	}

	public void SetImage(string name)
	{
	}
}
