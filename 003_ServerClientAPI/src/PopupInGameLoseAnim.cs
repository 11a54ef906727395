/*
 * Shows a lose animation through a static instance. Start waits showTime seconds, then calls
 * onShowComplete if it is set. Hide plays every tweener on each object in tweenOnHide and destroys
 * the popup when the first listed tween finishes.
 */
using UnityEngine;
using System.Collections;



public class PopupInGameLoseAnim : MonoBehaviour
{
	public static PopupInGameLoseAnim instance = null;

	[SerializeField]
	private int showTime = 2;

	[SerializeField]
	private UITweener[] tweenOnHide = null;

	private EventDelegate.Callback mOnShowComplete;
	public EventDelegate.Callback onShowComplete
	{
		get
		{
			return mOnShowComplete;
		}
		set
		{
			mOnShowComplete = value;
		}
	}



	void Awake ()
	{
		instance = this;
	}

	void OnDestroy()
	{
		// The static is cleared only while it still points at this object, so a newer instance is
		// kept.
		if(instance == this)
		{
			instance = null;
		}
	}

	// Use this for initialization
	IEnumerator Start ()
	{
		yield return new WaitForSeconds(showTime);

		if (onShowComplete != null)
		{
			onShowComplete();
		}
	}

	public void Hide()
	{
		EventDelegate.Set(tweenOnHide[0].onFinished, () => {
			Destroy(gameObject);
		});
		foreach (var tween in tweenOnHide)
		{
			foreach (var t in tween.GetComponents<UITweener>())
			{
				t.PlayForward();
			}
		}
	}
}
