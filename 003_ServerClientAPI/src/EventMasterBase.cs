/*
 * Defines a row type keyed by a string id and a generic ScriptableObject master that saves rows as
 * a list and rebuilds a lookup dictionary from it after each deserialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// EventのマスターデータのほげほげBase.
/// </summary>
[Serializable]
public class EventDataBase
{
	public string id;	//Dictionaryアクセス用のkeyにもなる

	/*
	 * シリアライズ直前に呼ばれるイベント
	 * データが編集されて問題が無いかチェックする
	 */
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void OnBeforeSerialize(){}

}

/// <summary>
/// Event表示物マスターのベースクラス.
/// </summary>
public class EventMasterBase<T> : ScriptableObject, ISerializationCallbackReceiver where T : EventDataBase, new()
{
	/// <summary>
	/// Not saved: edits made only to dic are lost on reload, because it is rebuilt from list.
	/// </summary>
	[NonSerialized]
	public Dictionary<string, T> dic = new Dictionary<string, T>();
	
	[SerializeField]
	List<T> list = new List<T>();
	public static T dummy = new T();
	
	public void OnBeforeSerialize()
	{
	}
	
	public void OnAfterDeserialize()
	{
		dic = new Dictionary<string, T>();

		//【メモ】ナルホド。Unityのシリアライザは、ディクショナリが苦手と見て良さそうですな、と……！
		// core#3540 undefined対応
		foreach( T param in list )
		{
			if( null != param )
			{
				// Null rows are skipped, and a repeated id keeps the later row.
				dic[ param.id ] = param;
			}
		}
	}
	
	/// <summary>
	/// 該当データを取得する.存在しない場合はデフォルトの情報を返す.
	/// </summary>
	/// <returns>The or default.</returns>
	/// <param name="id">Identifier.</param>
	public T GetOrDefault(string id){
		// A miss returns the one static dummy shared per T, so any change to it shows up on every
		// later miss.
		return (this.dic.ContainsKey(id))? this.dic[id]:dummy;
	}
};
