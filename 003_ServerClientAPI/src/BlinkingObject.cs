using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// if you need blink, you only need attach "BlinkingObject" component on blink target object with his child objects.
/// </summary>
public class BlinkingObject : MonoBehaviour {
	private UIWidget widget;
	public bool blinkOnSingle = false;
	[SerializeField]
	public TweenAlpha tween;
	public int currentIndex = 0;
	public List<UIWidget> m_List = new List<UIWidget>();

	public List<UIWidget> list {
		get {
			return m_List;
		}
		set {
			// Assigning a list restarts at the first child with the tween stopped; null empties
			// the current list.
			currentIndex = 0;
			tween.ResetToBeginning();
			tween.enabled = false;
			if(value!=null)
				m_List = value;
			else
				m_List.Clear();
			StartBlinking();
		}
	}

	void Awake(){

		widget = GetComponent<UIWidget>();
		tween = tween ?? GetComponent<TweenAlpha>();
		if(tween){
			tween.ResetToBeginning();
			tween.enabled=false;//prevent AspectResizer.cs reset DoTween from "OnEnable()";
			tween.SetOnFinished(StartBlinking);
		}

		StartBlinking();
	}
	public void StartBlinking(){
		// With nothing to show, the widget is left fully visible.
		if( list == null || list.Count == 0 ){
		    currentIndex = 0;
			if( tween ){
				tween.ResetToBeginning();
				tween.enabled=false;//prevent AspectResizer.cs reset DoTween from "OnEnable()";
				widget .alpha = 1;
			}
			return;
		}

		// The modulo keeps the index valid if the list shrank since the last call.
		int nowIndex = currentIndex%list.Count;
		// With one child the tween runs only when blinkOnSingle is set; otherwise it stays opaque.
		if( ( tween && blinkOnSingle ) || 1 < list.Count){
			// Toggle reverses direction, so each finish calls back here and fades the next child.
			tween.Toggle();
		}else{
			if(widget)widget.alpha = 1;//prevent TweenColor bug in this single line situation
		}
		for( int i=0;i<list.Count;i++ ){
			// Only one child is active at a time; destroyed entries are skipped.
			if(list[i])list[i].gameObject.SetActive( i==nowIndex );
		}
		currentIndex++;

	}
}
