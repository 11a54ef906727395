/*
 * Shows a left and right arrow pair for paged gacha items: initWithPages sets visibility and
 * collapses both arrows flat, and setPage then grows them back with a scale tween.
 */
using UnityEngine;

/// <summary>
/// ガチャアイテムの矢印イメージ
/// </summary>
public class GachaArrow : MonoBehaviour {

	public GameObject left;
	public GameObject right;

	private int maxPage;
	
	private void Awake() {
		maxPage = 0;
	}

	public void initWithPages(int pages) {
		maxPage = pages;
		if(1 < pages) {
			gameObject.SetActive(true);
		}
		
		releaseObjects();
		
		// With exactly one page the active state is left unchanged; zero or negative pages hide
		// the whole object.
		if(1 > pages) {
			gameObject.SetActive(false);
		}
	}

	public void setPage(int page) {
		TweenScale.Begin(left, 0.2f, new Vector3(-1f, 1f, 1f));
		TweenScale.Begin(right, 0.2f, new Vector3(1f, 1f, 1f));
	}

	public void releaseObjects() {
		left.transform.localScale = new Vector3(-1f, 0f, 1f);
		right.transform.localScale = new Vector3(1f, 0f, 1f);
	}
}
