/*
 * Shows the running score total and queues score pop-ups. Toast enqueues an entry and starts
 * ToastProc, which spawns one addValuePrefab child per entry and hands it the score and callback,
 * 0.5 s apart. isRunning keeps a single loop draining the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleScoreRoot : MonoBehaviour
{
 [SerializeField] private UILabel value;
 
 [SerializeField] private GameObject addValuePrefab;
 
 [SerializeField] private Animator animator;
 
 private bool isRunning;
 
 private class PuzzleScoreToast
 {
  public long score;
  public UnityEngine.Events.UnityAction callback;
  
  public PuzzleScoreToast(long score, UnityEngine.Events.UnityAction callback)
  {
   this.score = score;
   this.callback = callback;
  }
 }
 
 private Queue<PuzzleScoreToast> puzzleScoreToastList = new Queue<PuzzleScoreToast>();

 /// <summary>スコアのセット処理</summary>
 public void SetScore( long score )
 {
  this.value.text = score.ToString("#,0");
 }

 /// <summary>右スライド表示位置処理</summary>
 public void EnableSlipPosition()
 {
  this.animator.SetBool("move", true);
 }

 /// <summary>左スライド表示位置処理</summary>
 public void DisableSlipPosition()
 {
  this.animator.SetBool("move", false);
 }

 /// <summary>トーストキューへの追加処理</summary>
 public void Toast( long score, UnityEngine.Events.UnityAction callback = null)
 {
  puzzleScoreToastList.Enqueue(new PuzzleScoreToast(score, callback));
  // Started on every call; the isRunning check inside makes the extra coroutines exit at once.
  StartCoroutine("ToastProc");
 }

 IEnumerator ToastProc()
 {
  // A coroutine started during a run ends here, and the active loop still shows the new entry
  // because it rechecks the queue count each pass.
  if( this.isRunning) yield break;
  
  this.isRunning = true;
  while(puzzleScoreToastList.Count > 0)
  {
   PuzzleScoreToast toast = puzzleScoreToastList.Dequeue();
   PuzzleScoreAddValue addValue = NGUITools.AddChild( this.gameObject, this.addValuePrefab ).GetComponent<PuzzleScoreAddValue>();
   addValue.Toast(toast.score, toast.callback);
   yield return new WaitForSeconds(0.5f);
  }
  
  this.isRunning = false;
 }
}
