using UnityEngine;

/// <summary>
/// GameObjectの説明文を格納するコンポーネント。
/// </summary>
public class GameObjectInfomation : global::UnityEngine.MonoBehaviour
{
	//使用しているコンポーネント
	//使用しているEvent
	//パラメータ
	[SerializeField, global::UnityEngine.Multiline]
	private string info;

	/// <summary>
	/// Read-only; the text is entered in the Inspector through the multiline field.
	/// </summary>
	public string Info
	{
		get
		{
			return info;
		}
	}
}
