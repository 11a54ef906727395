/*
 * Drives the goddess appearance panel. Setup loads the portrait and attribute icon, SetTurnCount
 * and SetElementRate pick digit sprites by name, and the animation methods set Animator
 * parameters. StartInAnimation and StartRateUpAnimation start a loop: rateAnimation swaps the body
 * for the turn display, then turnAnimation pulses the digits, swaps back and restarts
 * rateAnimation. The loop runs until StopAllCoroutines, which StartOutAnimation, resetAnimation
 * and StartRateAnimation each call first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class goddes_advent : MonoBehaviour {
 private const int GODDES_RATE_POSITION_X = 212;
 
 
 [SerializeField] public UITexture imageUITexture;
 [SerializeField] private UILabel messageUILabel;
 [SerializeField] private UILabel turnCountUILabel;
 [SerializeField] private List< UISprite > digitList= new List<UISprite>();
 [SerializeField] GameObject attributionRateGameObject;
 [SerializeField] Transform upperDigit;
 [SerializeField] Transform lowerDigit;
 [SerializeField] Transform dot;
 [SerializeField] UISprite elementIconUISprite;
 [SerializeField] private GameObject _bodyObj;  
 [SerializeField] private GameObject _turnObj;   
 
 private Animator animator;
 
 public GameObject fxNGSign;
	
 // Use this for initialization
 void Start () {
  this.animator = GetComponent<Animator>();
 }

 // Update is called once per frame
 void Update () {
 
 }
 
 /// <summary>女神のセットアップ</summary>
 public void Setup( GoddessesData.GoddessData goddessData ) {
  // For example, image id 7 gives chL_0007. The texture is assigned only when the loader's
  // callback runs.
  string resource_id = string.Format("chL_{0:D4}", goddessData.image_id);
  GameResourceManager.Instance.LoadTexture(resource_id, delegate()
  {
   this.imageUITexture.mainTexture = GameResourceManager.Instance.Texture(resource_id);
  });
  
  // Goddess id 0 hides the attribute-rate display; any other id shows it with the icon for its
  // attribution.
  if (0 == goddessData.id) {
   attributionRateGameObject.SetActive( false );
  }
  else {
   attributionRateGameObject.SetActive( true );
   elementIconUISprite.spriteName = GetGoddessElementSpriteName( goddessData.attribution );
  }
 }

 /// <summary>女神の属性をリソースに変換</summary>
 private ELEMENT GetGoddessElementFromAttribution( int attribution){
  // Codes 1 to 5 and 99 map to elements; any other code falls back to RED.
  switch(attribution){
   case 1:
    return ELEMENT.WHITE;
   case 2:
    return ELEMENT.RED;
   case 3:
    return ELEMENT.BLUE;
   case 4:
    return ELEMENT.GREEN;
   case 5:
    return ELEMENT.PURPLE;
   case 99:
    return ELEMENT.MULTI;
   default:
    break;
  }
  return ELEMENT.RED;
 }
 
 /// <summary>女神の属性からアイコンスプライト名を取得</summary>
 private string GetGoddessElementSpriteName(int attribution) {
  // MULTI has no case here, so attribution 99 yields an empty sprite name.
  switch( GetGoddessElementFromAttribution( attribution ) ) {
   case ELEMENT.WHITE:
    return "atb_icon_48_w";
   case ELEMENT.RED:
    return "atb_icon_48_r";
   case ELEMENT.BLUE:
    return "atb_icon_48_b";
   case ELEMENT.GREEN:
    return "atb_icon_48_g";
   case ELEMENT.PURPLE:
    return "atb_icon_48_p";
  }
  return string.Empty;
 }

 /// <summary>女神のメッセージをセット</summary>
 public void SetGoddessMessage( string message ) {
  this.messageUILabel.text = message;
 }

 /// <summary>残りターンのセット</summary>
 public void SetTurnCount( int turnCount ) {
  // Only three digit sprites are filled, so larger values show as 999.
  if( 999 < turnCount )
   turnCount = 999;
  
  // All digits are hidden first so a shorter number does not leave earlier digits visible.
  for(int i = 0; i < this.digitList.Count; i++ ){
   GameObject sprite = this.digitList[i].gameObject;
   sprite.SetActive(false);
  }
  
  UISprite digitSprite;
  
  int digit = 0;
  
  // Hundreds and tens are shown only when needed and the ones digit always, all from the lower
  // sprite set. For example, 57 shows digitList[1] as 5 and digitList[2] as 7.
  if(100 <= turnCount ){
   digitSprite = this.digitList[0];
   digit = (turnCount / 100) % 10;
   digitSprite.gameObject.SetActive(true);
   digitSprite.spriteName = this.GetElementRateLowerSpriteName( digit );
  }
  
  if(10 <= turnCount){
   digitSprite = this.digitList[1];
   digit = (turnCount / 10) % 10;
   digitSprite.gameObject.SetActive(true);
   digitSprite.spriteName = this.GetElementRateLowerSpriteName( digit );
  }
  
  digitSprite = this.digitList[2];
  digit = (turnCount) % 10;
  digitSprite.gameObject.SetActive(true);
  digitSprite.spriteName = this.GetElementRateLowerSpriteName( digit );
 }


 #region エイニメーンション

 /// <summary>女神登場アニメーション開始</summary>
 public void StartInAnimation() {
  this.animator.SetBool("goddes_adv", true); 
  this.StartRateAnimation();
 }
	
 /// <summary>女神退場アニメーション開始</summary>
 public void StartOutAnimation() { 
  this.StopAllCoroutines();
  this.animator.SetBool("goddes_adv", false); 
 }
 
 public void DisappearAnimation() { 
  this.animator.SetTrigger("goddess_disappear"); 
 }

 /// <summary>属性倍率セット</summary>
 public void SetElementRate( int upper, int lower ) {
  // A zero fraction hides the dot and fraction digit and moves the whole-number digit to x 242.
  // Otherwise the digit sits at GODDES_RATE_POSITION_X, leaving room for them.
  if(lower == 0) {
   upperDigit.localPosition = new Vector3(242, upperDigit.localPosition.y, upperDigit.localPosition.z);
   dot.gameObject.SetActive( false );
   lowerDigit.gameObject.SetActive( false );
  }
  else {
   upperDigit.localPosition = new Vector3(GODDES_RATE_POSITION_X, upperDigit.localPosition.y, upperDigit.localPosition.z);
   dot.gameObject.SetActive( true );
   lowerDigit.gameObject.SetActive( true );
  }

  UISprite upperSprite = upperDigit.GetComponent<UISprite>();
  upperSprite.spriteName = GetElementRateUpperSpriteName( upper );

  UISprite lowerSprite = lowerDigit.GetComponent<UISprite>();
  lowerSprite.spriteName = GetElementRateLowerSpriteName( lower );
 }

 /// <summary>属性値取得</summary>
 private string GetElementRateUpperSpriteName( int number ) {
  // The number follows a literal 0, so 5 gives 18_count_m05.
  return "18_count_m0" + number;
 }

 /// <summary>属性値の小数点を取得</summary>
 private string GetElementRateLowerSpriteName( int number ) {
  return "18_count_n0" + number;
 }

 //女神初回出現ターンアニメーション
 public void StartRateUpAnimation() {
  // Stops the running loop and restores the body view before the state plays, so the cycle starts
  // clean.
  resetAnimation();
  animator.Play("goddes_adv_up");
  StartRateAnimation();
 }

 public void resetAnimation() {
  StopAllCoroutines();
 
  // A quick fade hides the turn display and shows the body.
  TweenAlpha.Begin(_turnObj, 0.1f, 0.0f);
  TweenAlpha.Begin(_bodyObj, 0.1f, 1.0f);
 }

 //アニメーション開始
 public void StartRateAnimation() {
  StopAllCoroutines();
  StartCoroutine( rateAnimation() );
 }

 //順送り穴あきアニメーション
 IEnumerator rateAnimation() {
  // The body stays visible for 1.5 s and then fades out. The turn display fades in 0.3 s later,
  // and turnAnimation takes over.
  yield return new WaitForSeconds(1.5f);
  //固定部分とターン部分の切り替わり
  TweenAlpha.Begin(_bodyObj, 0.5f, 0.0f);
  yield return new WaitForSeconds(0.3f);
  TweenAlpha.Begin(_turnObj, 0.5f, 1.0f);

  //ターン部分のアニメーション開始
  StartCoroutine(turnAnimation());

  yield return null;
 }

 //順送り穴あきアニメーション
 IEnumerator turnAnimation() {
  // Every digit shrinks to 0.7 and then 0.6 scale in 0.5 s steps. The display then swaps back to
  // the body and rateAnimation restarts, so the cycle repeats until coroutines are stopped.
  yield return  new WaitForSeconds(0.5f);
 
  for(int i =0 ;i< digitList.Count; i++) {
   TweenScale.Begin( digitList[i].gameObject, 0.3f, new Vector3(0.7f, 0.7f, 0.7f));
  }

  yield return  new WaitForSeconds(0.5f);
 
  for(int i =0 ;i< digitList.Count; i++) {
   TweenScale.Begin( digitList[i].gameObject, 0.3f, new Vector3(0.6f, 0.6f, 0.6f));
  }


  yield return  new WaitForSeconds(0.5f);
  TweenAlpha.Begin(_turnObj, 0.5f, 0.0f);
 
  yield return  new WaitForSeconds(0.3f);
  TweenAlpha.Begin(_bodyObj, 0.5f, 1.0f);

  StartCoroutine( rateAnimation() );
  yield return null;
 }
  #endregion
}
