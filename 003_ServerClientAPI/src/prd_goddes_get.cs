/*
 * Assigns the given witch and goddess textures to its two serialized UITexture components through
 * SetTexture; the component does nothing else.
 */
using UnityEngine;

public class prd_goddes_get : global::UnityEngine.MonoBehaviour
{
	//使用しているコンポーネント
	[SerializeField]
	private global::UITexture witchUITexture;

	[SerializeField]
	private global::UITexture goddessUITexture;
	//使用しているEvent

	//パラメータ

	//作成した関数グループ
	#region UI Event

	#endregion

	#region GameLogic

	public void SetTexture(global::UnityEngine.Texture witchTexture, global::UnityEngine.Texture goddessTexture)
	{
		witchUITexture.mainTexture = witchTexture;
		goddessUITexture.mainTexture = goddessTexture;
	}
	#endregion
}
