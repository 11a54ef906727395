/*
 * Keeps one enemy buff icon per prefab name in a UIGrid, and places numeric-buff effects under a
 * separate container, numericBufItem. While any plain icon exists the container sits OFFSET units
 * down; when the last icon is removed it moves to the grid's local position. Numeric buff effects
 * are tracked locally in numericBuffItems and also recorded in the EnemyManager singleton's
 * NumericBuff entry chosen by buffInfo.index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EnemyBuffPane : MonoBehaviour, IBuffPane {

	/// <summary>
	/// 表示整形グリッド
	/// </summary>
	[SerializeField, Tooltip("表示整形グリッド")]
	private UIGrid itemGrid;

	/// <summary>
	/// バフ表示領域
	/// </summary>
	[SerializeField, Tooltip("バフ表示領域")]
	private GameObject bufItem;

	/// <summary>
	/// 数値付きバフ表示領域
	/// </summary>
	[SerializeField, Tooltip("数値付きバフ表示領域")]
	private GameObject numericBufItem;

	private Dictionary<string, GameObject> items = new Dictionary<string, GameObject>();
	private List<GameObject> numericBuffItems = new List<GameObject>();
	/// <summary>
	/// With any plain icon present, numericBufItem sits at local position (0, -10, 0).
	/// </summary>
	private const float OFFSET = 10f;
	
	
	public GameObject SetBuffIcon(GameObject effectPref) {
		if (this.items.ContainsKey (effectPref.name))
		{
			return null;
		}
		
		GameObject item = NGUITools.AddChild (this.itemGrid.gameObject, effectPref);
		items.Add (effectPref.name, item);
		this.itemGrid.Reposition ();

		// Just after Add, Count is at least 1, so every successful add moves the container down.
		if (this.items.Count > 0) {
			this.numericBufItem.transform.localPosition = Vector3.down*OFFSET;
		}
		
		return item;
	}

	public GameObject GetBuffIcon(GameObject effectPref) {
		GameObject effect=null;
		this.items.TryGetValue(effectPref.name,out effect);
		return effect;
	}

	public void RemoveBuffIcon(GameObject effect) {
		if (!this.items.ContainsValue (effect)) {
			return;
		}

		// The key is found by scanning for the value; the ContainsValue check above guarantees
		// First finds one.
		this.items.Remove (this.items.Where ((kv) => {
			return kv.Value == effect;
		}).First().Key);
		DestroyImmediate (effect);

		this.itemGrid.Reposition ();
		
		// With no plain icons left, the numeric container takes the grid's own local position.
		if (this.items.Count<1) {
			this.numericBufItem.transform.localPosition = this.itemGrid.gameObject.transform.localPosition;
		}
	}

	public void RemoveBuffIcon(string prefabName) {
		if (this.items.ContainsKey (prefabName)) {
			RemoveBuffIcon(this.items[prefabName]);
		}
	}

	public void SetNumericBuffObject(GameObject buffObjPrefab, ref EnemyManager.NumericBuffInfo buffInfo)
	{
		// The effect is parented under numericBufItem, so it moves with the container offset.
		// buffInfo is passed by ref so the caller gets the created effect back.
		buffInfo.effect = NGUITools.AddChild(this.numericBufItem,buffObjPrefab);
		this.numericBuffItems.Add(buffInfo.effect);
		SingletonMonoBehaviour<EnemyManager>.Instance.NumericBuff[buffInfo.index].numericBuffList.Add(buffInfo);
		SingletonMonoBehaviour<EnemyManager>.Instance.NumericBuff[buffInfo.index].current = 0;
	}

	public void RemoveNumericBuffObject(GameObject buffObj, EnemyManager.NumericBuffInfo buffInfo)
	{
		this.numericBuffItems.Remove(buffObj);
		SingletonMonoBehaviour<EnemyManager>.Instance.NumericBuff[buffInfo.index].numericBuffList.Remove(buffInfo);
		SingletonMonoBehaviour<EnemyManager>.Instance.NumericBuff[buffInfo.index].current = 0;
		// Destroy removes the object at the end of the frame, while plain icons use
		// DestroyImmediate.
		Destroy(buffObj);
	}

}
