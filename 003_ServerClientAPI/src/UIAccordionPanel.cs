/*
 * Builds a scroll view that, in Awake, collects the accordion elements among its children and
 * initializes each one. It matches their grid layout to the scroll direction, applies the
 * serialized cell size and subscribes to their expand and collapse events. When one element opens
 * or closes, every element after it in the list slides down or up by CellHeight times that
 * element's item count.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(UIPanel))]
public class UIAccordionPanel : UIScrollView
{
	private Transform myTransform;
	
	[SerializeField]
	private float CellHeight = 100f;
	[SerializeField]
	private float CellWidth = 100f;
	
	private List<UIAccordionElement> list = new List<UIAccordionElement>();
	
	public Action OnStarted;
	
	public bool IsAnimating {
		get {
			if(tweenPosition == null)
				return false;
			return tweenPosition.enabled;
		}
	}

	private TweenPosition tweenPosition;
	
	// Use this for initialization
	void Awake()
	{
		myTransform = transform;
		list = myTransform.GetComponentsInChildren<UIAccordionElement>().ToList();
		foreach(var ele in list) {
			ele.Init();
			ele.OnExpand += OnExpand;
			ele.OnCollapse += OnCollapse;
			switch(movement) {
			case Movement.Horizontal:
				ele.arrangement = UIGrid.Arrangement.Horizontal;
				break;
			case Movement.Vertical:
				ele.arrangement = UIGrid.Arrangement.Vertical;
				break;
			}
			ele.CellHeight = CellHeight;
			ele.CellWidth = CellWidth;
		}
		// Fires once, after every element has been set up.
		OnStarted.Exec();
	}
	
	// Update is called once per frame
	void Update()
	{
		// The reference is dropped once the slide has finished, so IsAnimating stays true
		// while headers are still moving.
		if(tweenPosition != null && !tweenPosition.enabled) {
			tweenPosition = null;
		}
	}
	
	private void OnExpand(UIAccordionElement element) {
		var index = list.IndexOf(element);
		for(int i=index+1; i<list.Count; ++i) {
			var ele = list[i];
			var pos = ele.transform.localPosition;
			// For example, an element with 3 items and a CellHeight of 100 moves each later header
			// 300 units down with x reset to 0. tweenPosition ends up holding only the last tween
			// started.
			tweenPosition = TweenPosition.Begin(ele.gameObject, 0.2f, new Vector3(0f, pos.y - CellHeight * element.Count, 0f));
		}
	}
	private void OnCollapse(UIAccordionElement element) {
		var index = list.IndexOf(element);
		for(int i=index+1; i<list.Count; ++i) {
			var ele = list[i];
			var pos = ele.transform.localPosition;
			// Mirrors OnExpand by moving the later headers up by the same distance.
			tweenPosition = TweenPosition.Begin(ele.gameObject, 0.2f, new Vector3(0f, pos.y + CellHeight * element.Count, 0f));
		}
	}
	
	public void ExpandAll() {
		foreach(var ele in list) {
			// An element whose own scale tween is still running skips this call.
			ele.Expand();
		}
	}
	public void CollapseAll() {
		foreach(var ele in list) {
			ele.Collapse();
		}
	}
	
	public void HideHeaders() {
		foreach(var ele in list) {
			ele.gameObject.SetActive(false);
		}
	}
	
	public UIAccordionElement this[int index] {
		get {
			// Indices follow the order the elements were collected in Awake.
			return list[index];
		}
	}
}
