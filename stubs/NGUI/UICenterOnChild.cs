// Stands in for NGUI.
using UnityEngine;

/// <summary>
/// On the content of a scroll view: springs the view so that one of its children sits at the
/// centre of the view, and says which.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;

	/// <summary>
	/// Called when the spring has brought the child to the centre.
	/// </summary>
	public SpringPanel.OnFinished onFinished;

	/// <summary>
	/// Called with the child being centred.
	/// </summary>
	public OnCenterCallback onCenter;

	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	// The view that the centred children move in: the nearest above this content, which the view
	// moves (a placeholder content would answer with a blank view of its own).
	UIScrollView FindScrollView()
	{
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			UIScrollView sv = t.GetComponent<UIScrollView>();
			if (sv != null) return sv;
		}
		return null;
	}

	void OnEnable()
	{
		UIScrollView sv = FindScrollView();
		if (sv != null) sv.centerOnChild = this;
	}

	void Start() { Recenter(); }

	/// <summary>
	/// Centres the active child nearest the centre of the view.
	/// </summary>
	public void Recenter()
	{
		UIScrollView sv = FindScrollView();
		if (sv == null || sv.panel == null) return;
		Vector4 clip = sv.panel.finalClipRegion;
		Vector3 centre = new Vector3(clip.x, clip.y, 0f);
		Transform closest = null;
		float min = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			Vector3 pos = sv.transform.InverseTransformPoint(t.position);
			pos.z = 0f;
			float d = (pos - centre).sqrMagnitude;
			if (d < min)
			{
				min = d;
				closest = t;
			}
		}
		if (closest != null) CenterOn(closest);
	}

	/// <summary>
	/// Springs the view so that the target sits at its centre, along the axes the view moves.
	/// </summary>
	public void CenterOn(Transform target)
	{
		UIScrollView sv = FindScrollView();
		if (sv == null || sv.panel == null || target == null) return;
		Vector4 clip = sv.panel.finalClipRegion;
		Vector3 offset = sv.transform.InverseTransformPoint(target.position) - new Vector3(clip.x, clip.y, 0f);
		if (!sv.canMoveHorizontally) offset.x = 0f;
		if (!sv.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		mCenteredObject = target.gameObject;
		SpringPanel.Begin(sv.gameObject, sv.transform.localPosition - offset, springStrength).onFinished = onFinished;
		if (onCenter != null) onCenter(mCenteredObject);
	}
}
