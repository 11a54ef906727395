/*
 * Centres the board background between two world corners, keeping its depth, and sets its texture
 * when a renderer is attached.
 */
using UnityEngine;

/// <summary>
/// 盤面の背景画像。盤面の左下と右上(ワールド座標)に合わせて置く。
/// </summary>
public class BgImage : MonoBehaviour
{
	public void SetAnchor(Vector2 leftDown, Vector2 rightUp)
	{
		// Corners (0,0) and (6,8) give (3,4); z stays as it was.
		transform.position = new Vector3((leftDown.x + rightUp.x) * 0.5f, (leftDown.y + rightUp.y) * 0.5f, transform.position.z);
	}

	// 盤面の背景に貼る画像
	public void SetImage(Texture texture)
	{
		Renderer r = GetComponent<Renderer>();
		if (r != null)
		{
			r.material.mainTexture = texture;
		}
	}
}
