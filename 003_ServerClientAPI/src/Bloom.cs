/// <summary>
/// 発光テクスチャの制御クラス
/// 発光効果を敏感にする場合は、
/// UITextureに、UI-Texture-Bloom（Materials）を適用して下さい
/// </summary>
using UnityEngine;

/// <summary>
/// Each frame, feeds emission and blur into the draw-call material of the sibling UITexture.
/// </summary>
public class Bloom : MonoBehaviour {

// Public //////////////////////////////////////////////////////////////////////////////////
	//外部のクラスからアクセス出来るメンバ変数とメソッド

	[Range(0.0f, 1.0f)] public float blur = 0.0f;
	[Range(0.0f, 100.0f)] public float emission = 0.0f;

// Private /////////////////////////////////////////////////////////////////////////////////
	//クラスでアクセス出来るメンバ変数とメソッド

		private UnityEngine.Material dynamicMaterial;

// Messages ////////////////////////////////////////////////////////////////////////////////
	//メッセージの送受信

	private void Update (){

		// No draw call yet means no material to write to, so nothing is done this frame.
		if (this.GetComponent <UITexture> ().drawCall == null)
			return;

		if (this.dynamicMaterial != null) {
			this.dynamicMaterial.SetFloat ("_Emit", this.emission);
			this.dynamicMaterial.SetFloat ("_Blur", this.blur);
		} else {
			// Caching only; the values first reach the shader on the following frame.
			this.dynamicMaterial = this.GetComponent <UITexture> ().drawCall.dynamicMaterial;
		}
	}
};
