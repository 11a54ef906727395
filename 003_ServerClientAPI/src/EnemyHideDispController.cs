/*
 * Swaps an enemy's base icon for its hide icon, either with a one-second spin and crossfade or
 * instantly through the sprites' alpha. The stored hide flag lets animated calls skip a state
 * already shown.
 */
using UnityEngine;

public class EnemyHideDispController : MonoBehaviour {

	// UnityEditor上で編集する
	[SerializeField]
	private GameObject baseElementIcon;
	
	[SerializeField]
	private GameObject hideElementIcon;

	private bool hide;

	[SerializeField][Tooltip("回転数")]
	private int rotateNum = 5;


	public void SetVisibleAnimation(bool hide)
	{
		// Only the animated path skips a repeated state; SetVisibleForce always reapplies the
		// alphas.
		if(this.hide==hide)return;
		this.hide = hide;

		TweenRotation rA = TweenRotation.Begin(baseElementIcon,1f,Quaternion.identity);
		TweenRotation rB = TweenRotation.Begin(hideElementIcon,1f,Quaternion.identity);

		rA.from = rB.from = Vector3.zero;
		// With rotateNum 5, both icons spin 5 × 360 = 1800 degrees around Y in one second.
		rA.to = rB.to = Vector3.up * rotateNum * 360;

		// Hiding gives the base icon alpha 0 and the hide icon 1 − 0 = 1, so exactly one icon ends
		// up visible.
		int baseAlpha = hide ? 0 : 1;
		TweenAlpha.Begin(baseElementIcon,1f,baseAlpha);
		TweenAlpha.Begin(hideElementIcon,1f,1-baseAlpha);
	}

	public void SetVisibleForce(bool hide)
	{
		this.hide = hide;
		
		int baseAlpha = hide ? 0 : 1;
		baseElementIcon.GetComponent<UISprite>().alpha = baseAlpha;
		hideElementIcon.GetComponent<UISprite>().alpha = 1-baseAlpha;
	}
}
