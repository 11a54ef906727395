/*
 * Builds an accordion section whose items sit in a grid under childRoot, shown or hidden by
 * tweening childRoot's scale. When collapsed, the scale is flattened along the grid's layout axis.
 * Init must run before the arrangement, cell size or Add members are used, because it caches
 * childRoot's transform and grid. A click toggles the state, and OnExpand or OnCollapse fires
 * right after a scale tween starts.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIDragScrollView))]
public class UIAccordionElement : MonoBehaviour
{
	private Transform myTransform;
	[SerializeField]
	private float OffsetY;
	private Transform childTransform;
	[SerializeField]
	private GameObject childRoot;
	private GameObject childContainer;
	private UIGrid grid;
	private Vector3 targetScale = Vector3.one;
	
	public Action<UIAccordionElement> OnExpand;
	public Action<UIAccordionElement> OnCollapse;
	
	private TweenScale tweenScale;
	private bool isExpand;
	private bool isInit;
	public bool IsExpand {
		get {
			return isExpand;
		}
		set {
			if(value)
				Expand();
			else
				Collapse();
		}
	}
	
	private List<GameObject> list = new List<GameObject>();
	
	public int Count { get { return list.Count; } }
	public float CellHeight {
		get { return grid.cellHeight; }
		set {
			grid.cellHeight = value;
		}
	}
	public float CellWidth {
		get { return grid.cellWidth; }
		set {
			grid.cellWidth = value;
		}
	}
	public UIGrid.Arrangement arrangement {
		set {
			grid.arrangement = value;
			switch(value) {
			case UIGrid.Arrangement.Horizontal:
				// Setting the arrangement also applies the collapsed scale at once, which matches
				// isExpand starting as false.
				childTransform.localScale = targetScale = new Vector3(0f, 1f, 1f);
				break;
			case UIGrid.Arrangement.Vertical:
				childTransform.localScale = targetScale = new Vector3(1f, 0f, 1f);
				break;
			}
		}
		get {
			return grid.arrangement;
		}
	}
	
	// Use this for initialization
	void Awake()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	public void Init() {
		// Later calls do nothing, so the OffsetY placement is applied only once.
		if(isInit)
			return;
		var scrollView = GetComponent<UIDragScrollView>();
		myTransform = transform;
		childTransform = childRoot.transform;
		childRoot.transform.localPosition = new Vector3(0f, OffsetY, 0f);
		
		grid = childRoot.GetComponent<UIGrid>();
		isInit = true;
	}
	
	private void OnClick() {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Toggle();
	}
	
	public void Toggle() {
		IsExpand = !IsExpand;
	}
	
	public void Expand(float time = 0.2f) {
		// A request made while the previous scale tween is still running is ignored, so isExpand
		// and the events change only when a new tween starts.
		if(tweenScale != null && tweenScale.enabled) {
			return;
		}
		
		tweenScale = TweenScale.Begin(childRoot, time, Vector3.one);
		isExpand = true;
		OnExpand.Exec(this);
	}
	public void Collapse(float time = 0.2f) {
		if(tweenScale != null && tweenScale.enabled) {
			return;
		}
		
		// Shrinks back to the flattened scale chosen by the arrangement setter.
		tweenScale = TweenScale.Begin(childRoot, time, targetScale);
		isExpand = false;
		OnCollapse.Exec(this);
	}
	
	public GameObject Add(GameObject prefab) {
		var go = NGUITools.AddChild(childRoot, prefab);
		// Lays out the grid again with the new child included. The list count is what the panel
		// uses to move the headers below this one.
		grid.Reposition();
		list.Add(go);
		return go;
	}
}
