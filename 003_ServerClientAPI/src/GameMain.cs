using System;
using UnityEngine;

public class EnemyAttackAllBreak : EnemyAttack
{
  /// <summary>
  /// Walks every row i and column ii, and for each cell whose block is not flagged BLOCK_NOBLOCK
  /// breaks the gem first, then releases the block object; fieldBlocks is indexed [x, y].
  /// </summary>
  public override void					SetEnemyAttackEnd()
	{
    for (int i = 0; i < GameSystem.Instance.field.y_max;  i ++) {
      for (int ii = 0; ii < GameSystem.Instance.field.x_max; ii ++ ){
        if (false == GameSystem.Instance.field.fieldBlocks[ii, i ].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK) ){
          GameSystem.Instance.field.BreakGem(ii ,i);
          GameSystem.Instance.field.ReleaseBlockObject(ii, i );
        }
      }
    }
    // Only when the stored parameter is -1 is the fixed list turned into forceGem entries, each
    // keyed relative to the current block UID.
    if (this.breakParam == -1) {
      int uid = GameSystem.Instance.field.GetBlockUID();
      string num = "123,129,125,126,127,122,116,115,114,113,108,103,98,99,105,106,107,102";
      int offset = -91;
      var nn = num.Split (',');
      for (int ii = 0; ii < nn.Length; ii++) {
        // Each key is entry + uid - 91, added with value 1; for example, entry 123 with uid 1000
        // gives 1032.
        GameSystem.Instance.field.forceGem.Add (int.Parse(nn[ii]) + uid+offset,1);
      }
    }
	}

  /// <summary>
  /// Written by SetEnemyAttackParam and read in SetEnemyAttackEnd, so the param call must come
  /// first for the -1 case to apply.
  /// </summary>
  private int breakParam;
	public override void					SetEnemyAttackParam(int param,ELEMENT elem)
	{
    // Only the integer is stored; elem is not used.
    this.breakParam = param;
	}
}

/// <summary>
/// コリブリ火
/// </summary>
public class WitchBreatheItemObject : MonoBehaviour
{
  private UILabel countLabel;
  private ParticleSystem particle;

  public int seq = 0;
  public int blast_count = 3;
	public int DamagePower { get; set; }
  public int dev = 30;
  public int count = 0;
  public Vector2 startPos = new Vector2(0f,0f );
  public Vector2 endPos = new Vector2(64f,840f);
  public Vector2 interPos = new Vector2(320f,960f);

  public ELEMENT Element = ELEMENT.PURPLE;
  private bool b_anim_end = false;
  private bool b_oneshot = false;

  /// <summary>
  /// Both children are optional; if either is missing, its field stays null, and later code checks
  /// for null.
  /// </summary>
  void Awake() {
    if(transform.Find("breath_count") != null){
      this.countLabel = transform.Find("breath_count").GetComponent<UILabel>();
    }
    if(transform.Find ("breath_fx") != null){
      this.particle = transform.Find("breath_fx").GetComponent<ParticleSystem>();
      MenuUtil.SetLayer(this.particle.gameObject, gameObject.layer);
    }
    b_anim_end = false;
    b_oneshot = false;
  }

  // Use this for initialization
  void Start () 
  {
  }
  void Update() 
  {
    // With no particle, b_anim_end stays false and the object is never destroyed here.
    if(particle != null ){
      if(particle.IsAlive() == false ){
        b_anim_end = true;
        if( b_oneshot ){
          Destroy( this.gameObject );
        }
      }
    }
    // seq is a small state machine: 0 idles until startTrance, 1 captures the start position, 2
    // animates for dev frames, and 3 means finished.
    switch(seq){
      case 0:
      break;
      case 1:
      {
        var pos = transform.localPosition;
        startPos.x = pos.x;
        startPos.y = pos.y;
        seq++;
      }
      break;
      case 2:
      count++;
      if(count <= dev){
        var end_c = (count > dev )?dev:count;
        // per runs from 1/dev up to 1; with dev 30, count 15 gives 0.5. If dev is 0 or less, the
        // branch is skipped and seq advances at once.
        float per = (1f / dev )*end_c;
        Vector2 interPos1;
        // Two linear blends, then a blend of those two, give a quadratic Bezier point from
        // startPos through interPos to endPos.
        interPos1.x = (float)((1d-per)*startPos.x + per * interPos.x );
        interPos1.y = (float)((1d-per)*startPos.y + per * interPos.y );
        Vector2 interPos2;
        interPos2.x = (float)((1d-per)*interPos.x+ per * endPos.x );
        interPos2.y = (float)((1d-per)*interPos.y+ per * endPos.y );
        Vector2 interPos3;
        // The Vector2 indexers [0] and [1] are x and y.
        interPos3.x = (float)((1d-per)*interPos1[0] + per * interPos2[0] );
        interPos3.y = (float)((1d-per)*interPos1[1] + per * interPos2[1] );
        transform.localPosition = new Vector3(interPos3.x,interPos3.y,0f);
      }else{
        seq++;
      }
    break;
      case 3:
    break;
    }
  }
	public int getBlastCount(){
    return blast_count;
  }
  /// <summary>
  /// コリブリカウント
  /// </summary>
	public void setBlastCount(int count)
  {
		blast_count = count;
    if (this.countLabel != null) {
      this.countLabel.text = blast_count.ToString();
    }
  }
  /// <summary>
  /// 開始まで待つ
  /// </summary>
  public void startTrance() 
  {
    this.seq = 1;
  }
  /// <summary>
  /// 終わった？
  /// </summary>
  public bool IsEnd() 
  {
    return seq == 3;
  }
  public bool IsParticleAnimEnd()
  {
    return this.b_anim_end;
  }
  /// <summary>
  /// The destroy happens in Update once the particle system is no longer alive.
  /// </summary>
  public void enableOneShot()
  {
    this.b_oneshot = true;
  }
}
