/*
 * Shakes the object in place. Rumbling starts a coroutine that waits delay seconds, records
 * localPosition and sets the flag that Update polls. After time seconds it clears the flag and
 * restores that position.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 振動を管理するクラス
/// </summary>
public class RumblingGameObject : MonoBehaviour {
	//オブジェクトの初期生え元
	private Vector3 originalPosition = Vector3.zero;

	//振動のスイッチ
	private bool enableRumbling = false;

	//Updateで処理
	void Update () {
		//振動
		if (enableRumbling) {
			// The offset stays within 0.02 of the recorded position; zeroing z keeps the shake in
			// x and y.
			Vector3 fallenPosition = (Random.insideUnitSphere * 00.02f);
			fallenPosition.z = 0.0f;
			transform.localPosition = originalPosition + fallenPosition;
		}
	}

	//振動
	public void Rumbling (float time = 1.0f, float delay = 0.0f) {
		StartCoroutine(this.RumblingCoroutine(time, delay));
	}

	//振動
	private IEnumerator RumblingCoroutine(float time, float delay) {
		//DelayTime分だけ待つ
		yield return new WaitForSeconds(delay);

		//開始した時点でのオブジェクトの位置を覚えておく
		originalPosition = this.transform.localPosition;
		//振動スタート！
		enableRumbling = true;
		//指定した時間分だけ待つ
		yield return new WaitForSeconds(time);
		//振動をオフ
		enableRumbling = false;
		this.transform.localPosition = originalPosition;
	}
}
