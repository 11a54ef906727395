using UnityEngine;

/// <summary>
/// イベントPrefabに付けるスクリプト.
/// EventManager が prefabEx で読み込んだ Prefab の終了通知と、開始パラメータの受け渡しを行う.
/// </summary>
public class EventObject : MonoBehaviour
{
	/// <summary>
	/// イベント終了コールバック型
	/// </summary>
	public delegate void callbackEvent(int param);

	/// <summary>
	/// イベント開始コールバック型
	/// </summary>
	public delegate void callbackEventStart(string param);

	/// <summary>
	/// 終了時に呼ぶコールバック (EventManager が設定する)
	/// </summary>
	public callbackEvent callBack = null;
	public int callBackParam = 0;

	/// <summary>
	/// 開始時に呼ぶコールバック (TutorialEvent / TutorialButton が Awake で設定する)
	/// </summary>
	public callbackEventStart callBackStart = null;

	/// <summary>
	/// prefabEx の「:」以降 (EventManager が設定する)
	/// </summary>
	public string callBackStringParam = null;

	void Start () {
		// EventManager sets callBackStringParam just after the prefab is added, so it is in place
		// here, one step after the Awake that set callBackStart.
		if (callBackStart != null) {
			callBackStart(callBackStringParam);
		}
	}
}
