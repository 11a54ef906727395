/*
 * An NGUI tooltip that is created from a Resources prefab, filled with item prefabs, laid out by
 * two tables and faded in and out. Open instantiates it and fades it in. AddItem raises a flag
 * that makes Update call Reposition. Close fades it out and destroys it once the fade is over.
 */
using UnityEngine;

public class Tooltip : MonoBehaviour
{
	const float FADE_TIME = 0.2f;

	[SerializeField] UIPanel rootPanel;
	[SerializeField] GameObject itemContainer;
	[SerializeField] UITable itemContainerTable;

	[SerializeField] UITable layoutTable;

	// 背景は、幅高さを外部から設定できるようにして、その場に合わせた表示となるようにアレンジできるように.
	[SerializeField] UIWidget bg;

	/// <summary>
	/// Only AddItem sets this, and nothing clears it, so once an item is added Reposition runs
	/// every frame.
	/// </summary>
	private bool RepositionNow { get; set; }

	public int BGWidth {
		get { return bg.width; }
		set { bg.width = value; }
	}

	public int BGHeight {
		get { return bg.height; }
		set { bg.height = value; }
	}

	public void Reposition()
	{
		itemContainerTable.Reposition();
		layoutTable.Reposition();

		// The anchors are refreshed after both tables so that the background follows the new
		// layout.
		bg.ResetAndUpdateAnchors();
	}

	void ClearItems()
	{
		foreach (Transform child in itemContainer.transform)
		{
			GameObject.Destroy(child.gameObject);
		}
	}

	public GameObject AddItem(GameObject itemPrefab)
	{
		RepositionNow = true;
		return NGUITools.AddChild(itemContainer, itemPrefab);
	}

	void FadeIn()
	{
		TweenAlpha.Begin(rootPanel.gameObject, FADE_TIME, 1f);
	}

	void FadeOut()
	{
		TweenAlpha.Begin(rootPanel.gameObject, FADE_TIME, 0f);
	}
	
	void Update()
	{
		if (RepositionNow)
		{
			Reposition();
		}
	}

	public static Tooltip Open(GameObject parent)
	{
		GameObject prefab = Resources.Load<GameObject>("tooltip/Tooltip");
		var component = NGUITools.AddChild(parent, prefab).GetComponent<Tooltip>();
		// Gives the instance the prefab's own layer in place of the one it got on creation.
		component.gameObject.layer = prefab.layer;
		component.FadeIn();

		return component;
	}

	public static void Close(Tooltip tooltip)
	{
		tooltip.FadeOut();
		// Destruction is delayed by FADE_TIME so the fade-out can finish. Nulling the parameter
		// doesn't affect the caller's variable.
		GameObject.Destroy(tooltip.gameObject, FADE_TIME);
		tooltip = null;
	}

	public Vector2 Size()
	{
		return bg.localSize;
	}
}
