using UnityEngine;

/// <summary>
/// References to the parts of a character scroll view, read by MenuDiverSelect.
/// </summary>
public class MenuDiverScroll : MonoBehaviour
{
	public UIScrollView scrollView;
	public UIWidget widget;
	public GameObject scrollViewObject;
	public GameObject scrollBarObject;
	public GameObject gridObject;
}
