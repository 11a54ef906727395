/*
 * Contract for a pane that adds, looks up and removes buff icons by prefab or name; numeric buff
 * info passes by ref on set, so an implementer can write it back.
 */
using UnityEngine;

public interface IBuffPane
{
	GameObject SetBuffIcon(GameObject effectPref);
	GameObject GetBuffIcon(GameObject effectPref);
    void RemoveBuffIcon(GameObject effect);
    void RemoveBuffIcon(string prefabName);

	void SetNumericBuffObject(GameObject buffObjPrefab, ref EnemyManager.NumericBuffInfo buffInfo);
	void RemoveNumericBuffObject(GameObject buffObj, EnemyManager.NumericBuffInfo buffInfo);
}
