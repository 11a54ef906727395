/*
 * Clones a component's GameObject under the same parent and returns the same component type from
 * the clone. The clone keeps the source's name and local transform, can be moved to the front of
 * the sibling order, and can be passed to an optional callback.
 */
using UnityEngine;
using System;

public static class Hierarchy {
		public enum Sibling {
		First,
		Last,
	}

    /// <summary>
    /// オブジェクトを同じ親の下に複製する
    /// </summary>
	public static T CopyObject<T>(this T _object,Sibling _sibling = Sibling.Last,Action<T,T> _act = null)where T:Component {
        var go = GameObject.Instantiate(_object.gameObject) as GameObject;
        go.name = _object.name;

        //Unity4.3ではScaleが反映されないので手動でコピー
        go.transform.parent = _object.transform.parent;
        // Reparenting through transform.parent keeps world-space values, so the local scale,
        // position and rotation are copied again afterwards.
        go.transform.localScale = _object.transform.localScale;
        go.transform.localPosition = _object.transform.localPosition;
        go.transform.localRotation = _object.transform.localRotation;

        //GridなどのCellSort対応
        if(_sibling == Sibling.First) {
            go.transform.SetAsFirstSibling();
        }
		var obj = go.GetComponent<T>();
		// The callback receives the source first and the new copy second.
		if(_act != null)
			_act(_object,obj);
		return obj;
    }
}
