// Stands in for NGUI.
using UnityEngine;

/// <summary>
/// Helpers on game objects: adding children, destroying.
/// </summary>
public static class NGUITools
{
	/// <summary>
	/// Copies the prefab under the parent, at the parent's origin with no rotation or scale, on the
	/// parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = parent != null
			? (GameObject)Object.Instantiate(prefab, parent.transform)
			: (GameObject)Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// Destroys the object at the end of the frame; a game object leaves its parent at once, so
	/// its siblings no longer count it.
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		// A transform stands for its object, as in NGUI.
		if (obj is Transform) obj = ((Transform)obj).gameObject;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null) Object.DestroyImmediate(obj);
	}

	public static void DestroyChildren(Transform t)
	{
		for (int i = t.childCount - 1; i >= 0; --i)
			Destroy(t.GetChild(i).gameObject);
	}
}
