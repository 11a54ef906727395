using UnityEngine;

/// <summary>
/// 一色分の選択中の宝石の描画。
/// </summary>
public class gem_2d_sel : MonoBehaviour
{
	public float sscl = 0.12875f;	// 選択枠の大きさ
}
