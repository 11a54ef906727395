/*
 * Centres its object between the two world-space corners, keeping its own z.
 */
using UnityEngine;

/// <summary>
/// 盤面の光彩。maskColor の透明度で強さを決める。盤面の左下と右上(ワールド座標)に合わせて置く。
/// </summary>
public class BgBloom : MonoBehaviour
{
	public Color maskColor = Color.white;

	public void SetAnchor(Vector2 leftDown, Vector2 rightUp)
	{
		// For example, corners (0,0) and (4,2) give (2,1).
		transform.position = new Vector3((leftDown.x + rightUp.x) * 0.5f, (leftDown.y + rightUp.y) * 0.5f, transform.position.z);
	}
}
