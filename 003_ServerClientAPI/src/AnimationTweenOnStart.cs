using UnityEngine;

/// <summary>
/// オブジェクトを再起動するたびにアニメーションさせるアニメーションツイーン
/// </summary>
public class AnimationTweenOnStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

	void traverseReset(GameObject obj){
		// Restarts the UITweeners on obj, then those under each child.
		UITweener[] tweens = obj.GetComponents<UITweener>();
		foreach(var tween in tweens){
			tween.ResetToBeginning();
			tween.PlayForward();
		}

		for(int i = 0, imax = obj.transform.childCount;i < imax; i++){
			traverseReset(obj.transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Runs each time the object is re-enabled, so tweens replay on every appearance.
	/// </summary>
	void OnEnable(){
		traverseReset(this.gameObject);
	}
}
