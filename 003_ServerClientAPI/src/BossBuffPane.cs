/*
 * Keeps one boss buff icon per prefab name as a child of a UIGrid, and re-lays the grid and raises
 * OnRepositionAfter after each add or remove. The pane counts as open while at least
 * SHOW_PANE_COUNT icons exist. Adding an icon raises OnOpenBuffPane, and removing the last one
 * raises OnCloseBuffPane. Numeric buffs do not go in the grid: their effects are registered in the
 * EnemyManager singleton's NumericBuff entry chosen by the buff's index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BossBuffPane : MonoBehaviour, IBuffPane {

	/// <summary>
	/// Each event starts with an empty handler, so it can be invoked without a null check.
	/// </summary>
	public event System.Action OnOpenBuffPane = () => { };
	public event System.Action OnCloseBuffPane = () => { };
	public event System.Action OnRepositionAfter = () => { };

	/// <summary>
	/// Keyed by prefab name, so a second icon from the same prefab is refused with null.
	/// </summary>
	private Dictionary<string, GameObject> items = new Dictionary<string, GameObject>();

	// 表示される項目の最低数
	private const int SHOW_PANE_COUNT = 1;


	/// <summary>
	/// 表示整形グリッド
	/// </summary>
	[SerializeField, Tooltip("表示整形グリッド")]
	private UIGrid itemGrid;

	public bool Showing {
		get { return this.items.Count >= SHOW_PANE_COUNT; }
	}

	public GameObject GetBuffIcon(GameObject effectPref) {
		GameObject effect=null;
		this.items.TryGetValue(effectPref.name,out effect);
		return effect;
	}

	public GameObject SetBuffIcon(GameObject effectPref) {
		if (this.items.ContainsKey (effectPref.name)) {
			return null;
		}

		GameObject item = NGUITools.AddChild (this.itemGrid.gameObject, effectPref);
		items.Add (effectPref.name, item);
		// The new icon starts hidden, but it has just been added, so Count is at least 1 and
		// Showing holds. All icons are then shown and OnOpenBuffPane fires on every successful
		// add.
		item.SetActive (false);
		if (this.Showing) {
			foreach (KeyValuePair<string, GameObject> kv in this.items) {
				kv.Value.SetActive (true);
			}
			this.OnOpenBuffPane ();
		}

		this.itemGrid.Reposition ();
		this.OnRepositionAfter ();

		return item;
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

		// Once the last icon is gone the loop has nothing to hide, but OnCloseBuffPane still
		// fires.
		if (!this.Showing) {
			foreach (KeyValuePair<string, GameObject> kv in this.items) {
				kv.Value.SetActive (false);
			}
			this.OnCloseBuffPane ();
		}

		this.itemGrid.Reposition ();
		this.OnRepositionAfter ();
	}

	public void RemoveBuffIcon(string prefabName) {
		if (this.items.ContainsKey (prefabName)) {
			RemoveBuffIcon(this.items[prefabName]);
		}
	}

	public void SetNumericBuffObject(GameObject buffObjPrefab, ref EnemyManager.NumericBuffInfo buffInfo)
	{
		// The effect is parented to this pane's grandparent object, not to the grid.
		GameObject enemyObj = this.transform.parent.parent.gameObject;
		buffInfo.effect = NGUITools.AddChild(enemyObj, buffObjPrefab);
		SingletonMonoBehaviour<EnemyManager>.Instance.NumericBuff[buffInfo.index].numericBuffList.Add(buffInfo);
		// buffInfo is passed by ref so the caller also sees the created effect. The stored info
		// holds that effect, and the entry's current is reset to 0.
		SingletonMonoBehaviour<EnemyManager>.Instance.NumericBuff[buffInfo.index].current = 0;
	}

	public void RemoveNumericBuffObject(GameObject buffObj, EnemyManager.NumericBuffInfo buffInfo)
	{
		SingletonMonoBehaviour<EnemyManager>.Instance.NumericBuff[buffInfo.index].numericBuffList.Remove(buffInfo);
		SingletonMonoBehaviour<EnemyManager>.Instance.NumericBuff[buffInfo.index].current = 0;
		Destroy(buffObj);
	}
}
