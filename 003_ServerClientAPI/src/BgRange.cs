/*
 * Centres the selection range display between two corners, keeping z: (0,0) and (4,2) give (2,1).
 */
using UnityEngine;

/// <summary>
/// 選択中に出す盤面の範囲表示。盤面の左下と右上(ワールド座標)に合わせて置く。
/// </summary>
public class BgRange : MonoBehaviour
{
	public void SetAnchor(Vector2 leftDown, Vector2 rightUp)
	{
		transform.position = new Vector3((leftDown.x + rightUp.x) * 0.5f, (leftDown.y + rightUp.y) * 0.5f, transform.position.z);
	}
}
