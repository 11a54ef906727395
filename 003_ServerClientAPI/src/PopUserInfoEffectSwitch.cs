/*
 * Plays the main and background particle systems while the object's world y lies strictly between
 * buttom and top, and pauses both outside that band.
 */
using UnityEngine;

public class PopUserInfoEffectSwitch : MonoBehaviour
{

	[SerializeField]
	private float top, buttom;
	[SerializeField]
	private ParticleSystem main;
	[SerializeField]
	private ParticleSystem bg;
	
	// Update is called once per frame
	void Update ()
	{
		float posY = transform.position.y;
		if(top > posY && posY > buttom){
			// Only a paused system is resumed; one that is stopped stays idle.
			if(main.isPaused)
				main.Play();
			if(bg.isPaused)
				bg.Play();
		}else{
			 if(main.isPlaying)
				main.Pause();
			if(bg.isPlaying)
				bg.Pause();
		}
	}
}
