/*
 * Counts frame time from each enable and destroys its object at lifeTime; disabling pauses the
 * count.
 */
using UnityEngine;

/// <summary>
/// 有効になると一回分の再生時間の後でオブジェクトを消すエフェクト。
/// </summary>
public class AnimationOneShot : MonoBehaviour
{
	public float lifeTime = 1.0f;	// 一回分の再生時間(秒)

	float time;

	void OnEnable()
	{
		time = 0.0f;
	}

	void Update()
	{
		time += Time.deltaTime;
		if (time >= lifeTime) {
			Destroy(gameObject);
		}
	}
}
