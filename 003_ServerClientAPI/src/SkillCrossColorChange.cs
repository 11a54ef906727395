/*
 * A skill that lets the player pick a block and recolour a cross of blocks around it to elem_dst.
 * A first tap on a valid block marks the cross, and a second tap on the same block locks the
 * choice and closes the selection panel. makeCrossPosXY fills the shared posXY list when a block
 * is picked, and Update reads that same list after the cut-in to change colours. Cancelling
 * through the close button releases the marks and ends with END instead of DIRECT.
 */
using UnityEngine;

//十字範囲の色を変換するスキル
public class SkillCrossColorChange : SkillRectColorChange {

	//コンストラクタ
	public SkillCrossColorChange( int skillID , int imageID , int elementID , int left , int top , int right , int bottom , ELEMENT elem_dst ) : base ( skillID , imageID , elementID , left , top , right , bottom , elem_dst , 0 ) {
		
		//一つ左
		if( -1 < rc_left ) { rc_left = -1; }
		//一つ右
		if( rc_right < 1 ) { rc_right = 1; }
		//一つ上
		if( -1 < rc_top ) { rc_top = -1; }
		//一つ下
		if( rc_bottom < 1 ) { rc_bottom = 1; }
	}
	
	//更新
	public override Skill.RESULT Update() {
		
		//起動していないなら終わり
		if( !b_Active ) { return Skill.RESULT.IDLE; }
		//準備中なら終わり
		if( !IsLoadTexture ) { return Skill.RESULT.IDLE; }
		
		//ブロックを選択するまで繰り返し
		selectBlock();
		
		//ブロック選択パネルが出ていないなら
		if( !updateSelPanel() ) {
			
			//発動フラグOn
			if( Ready() ) {
				
				//カットイン開始
				startCutin();
				
				//スキル発動準備完了
				b_skill_ready = false;
				
				//終了
				return Skill.RESULT.IDLE;
			}
			
			// From here on, b_Active is false, so this colour pass runs on a single frame.
			bool b_se = false;
			b_Active = false;
			GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
			
			// posXY stores flat x,y pairs, so the loop steps by two.
			for( int i=0 ; i<posXY.Count ; i += 2 ) {
				
				int px = posXY[i];
				int py = posXY[i+1];
				
				//色変更
				if( field.GemManager.fieldBlocks[ px , py ].Test( BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE ) && !field.GemManager.fieldBlocks[ px , py ].Test( BlockObject.BLOCK_STATUS.BLOCK_ITEM ) ) {
					
					field.LookBlock( px , py );
					
					// b_se turns true only when at least one ChangeBlockElementOnly call reports
					// success.
					if( field.GemManager.ChangeBlockElementOnly( px , py , elem_dst ) ) {
						b_se = true;
					}
				}
			}
			
			//色変更成功時はSE鳴らす
			if( b_se ) { playConvertSE( ElementID == 4 ); }
			
			//選択ブロック解除
			releaseSelBlock();
			
			//中止されたならフィールド視点に戻る
			if( isCancel() ) {
				return Skill.RESULT.END;
			}
			
			//それ以外
			return Skill.RESULT.DIRECT;
			
		//パネルが出ているならパネル用の処理
		} else {
			
			//中止
			if( isCloseButtonOn() ) {
				
				//選択ブロック解除
				releaseSelBlock();
				
				//選択パネル閉じる
				closeSelPanel();
				
				//中止
				cancel();
			}
		}
		
		// While the panel is still showing, the skill keeps returning IDLE.
		return Skill.RESULT.IDLE;
	}
	
	//十字の座標リストを作る
	private void makeCrossPosXY( int cx , int cy ) {
		
		// Cells are clamped to columns 0..6 and rows 0..7. For example, with cx=0, rc_left=-1 and
		// rc_right=1, the row runs over x=0..1.
		int left = Mathf.Max( cx + rc_left , 0 );
		int top = Mathf.Max( cy + rc_top , 0 );
		int right = Mathf.Min( cx + rc_right , 6 );
		int bottom = Mathf.Min( cy + rc_bottom , 7 );
		
		// Clearing first makes a new selection replace the previous cross rather than add to it.
		posXY.Clear();
		for( int x=left ; x<=right ; ++x ) {
			posXY.Add( x );
			posXY.Add( cy );
		}
		// The centre (cx,cy) is added by both loops, so it appears twice in the list.
		for( int y=top ; y<=bottom ; ++y ) {
			posXY.Add( cx );
			posXY.Add( y );
		}
	}
	
	//ブロック選択
	private bool selectBlock() {
		
		// b_Lock is set once the choice is confirmed, so input is ignored after that.
		if( b_Lock ) { return false; }
		
		//クリック開始
		if( Input.GetMouseButtonDown( 0 ) ) {
			b_Touch = true;
		}
		
		if( Input.GetMouseButtonUp( 0 ) ) {
			
			b_Touch = false;
			
			//押した位置を座標に変換
			Vector2 p = SingletonMonoBehaviour<GameSystem>.Instance.param.getScreenToBlockPos( Input.mousePosition );
			int x = (int)p.x;
			int y = (int)p.y;
			// Taps outside 0..FIELD_W-1 and 0..FIELD_H1-1 are ignored.
			int maxX = FIELD_W - 1;
			int maxY = FIELD_H1 - 1;
			
			//タッチ範囲内なら
			if( 0 <= x && x <= maxX && 0 <= y && y <= maxY ) {
				
				//ブロック取得
				BlockObject block = getBlock( x , y );
				
				//有効なブロックなら
				if( block.IsBlock() ) {
					
					//同じブロックなら発動
					if( sel_block == block ) {
						
						// A second release on the already-selected block confirms it. Update then
						// sees b_skill_ready through Ready() and starts the cut-in.
						b_skill_ready = true;
						b_Lock = true;
						setTouchIconBlockPos( x , y , false );
						
						//強調演出中止
						hideTouchNg();
						
						//選択パネル閉じる
						closeSelPanel();
						
						return true;
						
					//新しいブロックが指定されたならそっちを選択
					} else {
						
						//ラベルテキストのスクロール初期化
						if( !isActiveTouchIcon() ) {
							textFade[ 0 ] = false;
							textFade[ 1 ] = true;
							
							//強調演出中止
							hideTouchNg();
							
							//スクロール初期値をループ半分に
							resetLabelScroll();
						}
						
						//タッチ位置はリキャストアイコン
						setTouchIconBlockPos( x , y , true );
						
						//以前選択していたブロック選択解除
						releaseSelBlock();
						
						//新しいブロック選択
						sel_block = block;
						
						//選択中ブロックを2個選択中のステータスで見えるように
						setBlockStatusReserve( sel_block );
					}
				}
			}
		}
		
		//ブロック長押し中
		if( b_Touch ) {
			
			// While the button is held, moving onto a different block drops the current selection.
			// Only the lower bounds are checked here.
			Vector2 p = SingletonMonoBehaviour<GameSystem>.Instance.param.getScreenToBlockPos( Input.mousePosition );
			int x = (int)p.x;
			int y = (int)p.y;
			
			if( 0 <= x && 0 <= y ) {
				
				//ブロック取得
				BlockObject block = getBlock( x , y );
				
				//違うブロックが指定されたら解除
				if( sel_block != block ) {
				
					//以前選択していたブロック選択解除
					releaseSelBlock();
					sel_block = null;
				}
			}
		}
		
		return false;
	}
	
	//2個選択中のステータスをセット
	private void setBlockStatusReserve( BlockObject selblock ) {
		
		//選択ブロックの場所を取得
		int x , y;
		x = selblock.GetX();
		y = selblock.GetY();
		
		// This fills posXY, which Update later walks to recolour the reserved cells.
		makeCrossPosXY( x , y );
		
		for( int i=0 ; i<posXY.Count ; i += 2 ) {
			
			//座標取得
			x = posXY[ i ];
			y = posXY[ i + 1 ];
			
			//ブロック取得
			BlockObject block = getBlock( x , y );
			
			//有効なブロックなら
			if( block.IsBlock() ) {
				
				//2個選択中ステータスをON
				block.Set( BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE );
				
				//目印表示
				setMarker( x , y );
			}
		}
	}
	
	//終了
	public override void EndSkill() {
		
		//選択ブロック解除
		releaseSelBlock();
		
		return;
	}
}
