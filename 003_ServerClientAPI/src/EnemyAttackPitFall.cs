/*
 * Enemy attack that opens pits: each targeted cell loses its attack block and gem, takes an empty
 * status, and gets a pitfall effect. SetEnemyAttackStart resets the sound flag, SetEnemyAttack
 * handles each cell, and SetEnemyAttackEnd rebuilds the background mesh.
 */
using UnityEngine;

public class EnemyAttackPitFall : EnemyAttack {
  int fallParam;
  //ダブらない様に
  bool se_pitfall;

  LazyLoadedGameObject[] pfEffect = new LazyLoadedGameObject[1];
  
  public EnemyAttackPitFall () {
    pfEffect[0] = new LazyLoadedGameObject( "InGame/fx_pitfall");
  }
  
  void setAttackBlock( BlockObject block){
    int x = block.GetX();
    int y = block.GetY();
    

    BlockObject.BLOCK_STATUS status;
    // The sign of the parameter picks the empty status. For example, -1 gives BLOCK_NONE, while 0
    // or 5 gives BLOCK_NOBLOCK.
    if(0 > fallParam) {
      status = BlockObject.BLOCK_STATUS.BLOCK_NONE;
    }else {
      status = BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK;
    }
    
    // In goddess mode, the bottom row's status is set through the field rather than by clearing
    // blocks and gems.
    if (SingletonMonoBehaviour<GameSystem>.Instance.field.InGameGoddess() && y == 0){
      SingletonMonoBehaviour<GameSystem>.Instance.field.SetBlockStatusBottom (x, status);
    }else{
      SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, null);
      SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.BreakGem(x, y, true);
      SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ReleaseBlockObject( x, y);
      getBlock(x, y).setStatus( status);
    }
    
    Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition( x, y);
    
    GameObject obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[0]);
    obj.transform.localPosition = pos;
    // The flag is reset in SetEnemyAttackStart, so the sound plays once per attack however many
    // cells fall.
    if(!se_pitfall) {
      SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_pitfall", true);
      se_pitfall = true;
    }
  }

  public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid) {
    fallParam = param;
  }

  public override void SetEnemyAttackStart() {
    se_pitfall = false;
  }

  public override void SetEnemyAttackEnd() {
    // クレーターを作る
    SingletonMonoBehaviour<GameSystem>.Instance.field.CreateBgMesh();
  }

  public override void SetEnemyAttack(int x, int y, int enemy_guid){
    setAttackBlock(getBlock(x, y));
  }

}
