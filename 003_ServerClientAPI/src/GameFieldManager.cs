using UnityEngine;

/// <summary>
/// ゲームフィールドのマネージャー.
/// </summary>
public abstract class GameFieldManager<T> : SingletonMonoBehaviour<T> where T : MonoBehaviour
{
	#region methods
	/// <summary>
	///	データの復元.
	/// </summary>
	/// <param name="data">プレイデータ.</param>
	public virtual void OnRestoreData(PlayData data)
	{
	}

	/// <summary>
	/// データの保存.
	/// </summary>
	/// <param name="data">プレイデータ.</param>
	public virtual void OnWriteData(PlayData data)
	{
	}
	#endregion
}
