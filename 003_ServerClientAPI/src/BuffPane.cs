/*
 * Cycles buff effect icons added as children: when more than one is active, each fades in and back
 * out in turn, and a single active icon is kept fully visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BuffPane : MonoBehaviour {
	[SerializeField]
	private float time = 1F;
	List<GameObject> parts = new List<GameObject> ();
	bool updating = false;
	public GameObject SetBuffEffect(GameObject effectPrefab) {
		GameObject sampleInstance = NGUITools.AddChild (gameObject, effectPrefab);
		parts.Add (sampleInstance);
		return sampleInstance;
	}
	public void RemoveBuffEffect(GameObject effectInstance) {
		if(effectInstance == null) {
			return;
		}
		effectInstance.SetActive (false);
		parts.Remove (effectInstance);
		NGUITools.DestroyImmediate(effectInstance);
	}
	void Update() {
		// updating blocks a new cycle until the running coroutine ends, so icons added mid-cycle
		// join on the next one.
		if(parts.Count(u => u != null && u.activeInHierarchy) > 1 && !updating) {
			StartCoroutine(Alpha());
		} else if(parts.Count(u => u != null && u.activeInHierarchy) == 1 && !updating) {
			// A single icon is shown at full alpha; this picks the entry that is active.
			parts.First(u => u != null && u.activeInHierarchy).GetComponent<UIWidget>().alpha = 1F;
		}
	}
	/// <summary>
	/// Snapshots the active parts, hides them all, then fades each in over time and out over time;
	/// with three icons and time 1 one cycle takes 6 seconds.
	/// </summary>
	IEnumerator Alpha() {
		updating = true;
		var activeParts = parts.Where (p => p != null && p.activeInHierarchy).ToList ();
		foreach(var part in activeParts) {
			part.GetComponent<UIWidget>().alpha = 0F;
		}
		foreach(var part in activeParts) {
			if(part != null) {
				TweenAlpha.Begin(part.gameObject, time, 1F);
			}
			yield return new WaitForSeconds(time);
			if(part != null) {
				TweenAlpha.Begin(part.gameObject, time, 0F);
			}
			yield return new WaitForSeconds(time);
		}
		updating = false;
	}
}
