/*
 * Centres the board's dimming cover between two corners, keeping z: (0,0) and (4,2) give (2,1).
 */
using UnityEngine;

/// <summary>
/// 盤面の暗幕。盤面の左下と右上(ワールド座標)に合わせて置く。
/// </summary>
public class BgMask : MonoBehaviour
{
	public void SetAnchor(Vector2 leftDown, Vector2 rightUp)
	{
		transform.position = new Vector3((leftDown.x + rightUp.x) * 0.5f, (leftDown.y + rightUp.y) * 0.5f, transform.position.z);
	}
}
