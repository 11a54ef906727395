/*
 * Shows one "+score" pop-up with thousands separators and tints a ghost copy by score size. It
 * then triggers the start animation, and OnAnimationEnd runs the stored callback and destroys the
 * object.
 */
using UnityEngine;

public class PuzzleScoreAddValue : MonoBehaviour
{
 [SerializeField] private UILabel value;
 [SerializeField] private UILabel ghost;
 [SerializeField] private Animator valueAnimator;
 
 /// <summary>オブジェクトの生成処理</summary>
 public void Toast( long score, UnityEngine.Events.UnityAction callback )
 {
  string displayScore = "+" + score.ToString("#,0");
  
  // Below 100,000 there is no ghost; below 1,000,000 it is white, below 10,000,000 yellow, and
  // red-tinted above that. The label's existing alpha is kept each time.
  if(score < 100000)
  {
   this.ghost.gameObject.SetActive(false);
  }    
  else if( score < 1000000 )
  {
   this.ghost.gameObject.SetActive(true);
   this.ghost.color = new Color(1.0f, 1.0f, 1.0f, this.ghost.color.a );
  }
  else if( score < 10000000 )
  {
   this.ghost.gameObject.SetActive(true);
   this.ghost.color = new Color(1.0f, 1.0f, 0.0f, this.ghost.color.a );
  }
  else
  {
   this.ghost.gameObject.SetActive(true);
   this.ghost.color = new Color(1.0f, 0.11764706f, 0.11764706f, this.ghost.color.a );
  }
  
  this.value.text = displayScore;
  if( this.ghost.gameObject.activeSelf )
  {
   this.ghost.text = displayScore;
  }
  
  // Kept until OnAnimationEnd, which runs it before destroying this object.
  this.callback = callback;
  
  StartAnimation();
 }
 
 private UnityEngine.Events.UnityAction callback;

 /// <summary>アニメーションの生成処理</summary>
 private void StartAnimation()
 {
  this.valueAnimator.SetTrigger( "start" );
 }

 /// <summary>アニメーションがおわった時に呼び出しする処理</summary>
 void OnAnimationEnd()
 {
  if(null != this.callback)
  {
   this.callback();
  }
  
  Object.DestroyObject( this.gameObject );
 }
}
