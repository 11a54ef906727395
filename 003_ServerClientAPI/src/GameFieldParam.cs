/*
 * Maps the 7×9 puzzle grid between cell indices and screen positions, scaled to the current screen
 * against the reference height from RootViewController. Update recomputes the scaled cell size and
 * offsets every frame. getBlockPos, the grid-to-world conversion and touch lookup all read those
 * scaled values, so they are only current after updateScale has run. getLocalPosition uses the
 * unscaled base values instead.
 */
using UnityEngine;

public class GameFieldParam : SingletonMonoBehaviour<GameFieldParam> {
		public const int PUZZLE_GRID_MAX_X = 7;
		public const int PUZZLE_GRID_MAX_Y = 9;
		
		/// <summary>
		/// Picks a vertical offset from the reference screen height by descending thresholds. For
		/// example, a height of 1300 fails the 1385, 1330 and 1315 checks and passes 1280, giving
		/// 220.
		/// </summary>
		public static float PUZZLE_GRID_ADJUST_OFS_Y{
			get{
				float ret = 152.0f;
				int height = RootViewController.screenHeight;
				if( height >= 1385 ){//1440P
					ret = 270.0f;
				}else if( height >= 1330 ){//Note2
					ret = 250.0f;
				}else if( height >= 1315 ){//アシュラ(XperiaZL)
					ret = 240.0f;
				}else if( height >= 1280 ){//ASUS(Nexus7)
					ret = 220.0f;
				}else{//初期値
					ret = 152.0f;
				}
				return ret;
			}
		}

		float _offset_lx = 5f;
		float _offset_x ; 
		float _offset_ly ; 
		float _offset_y ; 
		float _bwidth = 90f ; 
		float _bheight = 90f ; 
		float _grid_width = 90f ; 
		float _grid_height = 90f ; 
		float _rateW;
		float _rateH;
		
		public float offset_lx
		{
			get { return _offset_lx; }
			set { _offset_lx = value; }
		}		
		
		public float offset_x
		{
			get { return _offset_x; }
			set { _offset_x = value; }
		}
		
		public float offset_ly
		{
			get { return _offset_ly; }
			set { _offset_ly = value; }
		}

		public float offset_y
		{
			get { return _offset_y; }
			set { _offset_y = value; }
		}

		public float bwidth
		{
			get { return _bwidth; }
			set { _bwidth = value; }
		}

		public float bheight
		{
			get { return _bheight; }
			set { _bheight = value; }
		}

		public float grid_width
		{
			get { return _grid_width; }
			set { _grid_width = value; }
		}

		public float grid_height
		{
			get { return _grid_height; }
			set { _grid_height = value; }
		}

		public float rateW
		{
			get { return _rateW; }
			set { _rateW = value; }
		}

		public float rateH
		{
			get { return _rateH; }
			set { _rateH = value; }
		}

		void Update() {
			updateScale();

		}

		void updateScale() {
			// The ratio of the actual to the reference height scales every grid size and offset.
			// For example, 960 / 1280 = 0.75 turns a 90-unit cell into 67.5.
			float rate = (float)Screen.height / RootViewController.screenHeight;
			
			bwidth = grid_width * rate ; 
			bheight = grid_height * rate ; 
			rateH = rate;
			// The width ratio is taken against a fixed 640, not the reference height.
			rateW = Screen.width / 640f;
			if( RootViewController.LockAspect2x3 ){
				// f is the screen width in reference-height units, and mg is half the difference
				// between f and the real width. Both feed the centred left offset.
				float f = Screen.width * ( (float)RootViewController.screenHeight / Screen.height );
				float mg = ( f - Screen.width )/2;
				offset_x = ((Screen.width - 630) / 2 + mg) * rate;
			}else{
			offset_x = offset_lx * rate;
			}
			offset_y = offset_ly * rate;
				
		}

		public Vector2 getLocalPosition(int GridX, int GridY)
		{
			// Returns the centre of the cell in unscaled units, ignoring the screen-scaled values.
			return new Vector2( offset_lx + GridX * grid_width + ( grid_width / 2 ) , offset_ly + GridY * grid_height + ( grid_height / 2 ) );	
		}

		public Vector2 getLocalPosition(float GridX, float GridY)
		{
			return new Vector2( offset_lx + GridX * grid_width + ( grid_width / 2 ) , offset_ly + GridY * grid_height + ( grid_height / 2 ) );	
		}

		public Vector2 getBlockPos(int x, int y)
		{
			// Returns the cell centre in screen units, using the sizes and offsets set by
			// updateScale.
			return new Vector2( offset_x + x * bwidth + ( bwidth / 2 ) , offset_y + y * bheight + ( bheight / 2 ) );
		}

		/// <summary>
		/// グリッドからNGUIカメラのワールド座標を求める / グリッドの左上が0,0 横が7 縦が9 /
		/// </summary>
		/// <returns>ワールド座標</returns>
		public Vector3 getGridScreenToWorldPoint(int GridX , int GridY) {
			return (SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint(this.getBlockPos(GridX,GridY)));
		}

		/// <summary>
		/// 中心からタッチ位置までの距離 / 
		/// </summary>
		/// <param name="x">グリッド位置</param>
		/// <param name="y">グリッド位置</param>
		/// <param name="touchPos">タッチ位置(2DのUnity座標)</param>
		/// <returns>タッチ位置までの距離</returns>
		public float getCenterToTouchDist(int x , int y , Vector2 touchPos) {
			Vector2 center_pos = this.getBlockPos(x,y);
			return Vector2.Distance(center_pos , touchPos);
		}

		/// <summary>
		/// スクリーン座標からグリッド位置を求める / 左上が 0,0 横が7まで 縦が9まで /
		/// </summary>
		/// <param name="touchPos">スクリーン座標</param>
		/// <returns>x,yともに範囲外だったら-1が入ります</returns>
		public Vector2 getScreenToBlockPos(Vector2 touchPos) {
			// グリッド位置
			float tx = (float)(touchPos.x - this.offset_x) / this.bwidth;
			float ty = (float)(touchPos.y - this.offset_y) / this.bheight;

			// The tx < 0 test is needed because the int cast truncates toward zero. Without it, tx
			// = -0.5 would become column 0 instead of -1.
			int x = (int)tx;
			if (tx < 0 || x >= PUZZLE_GRID_MAX_X) {
				x = -1;
			}

			int y = (int)ty;
			if (ty < 0 || y >= PUZZLE_GRID_MAX_Y) {
				y = -1;
			}

			return new Vector2(x , y);
		}

		public Vector3 NguiWP2WP(Vector3 pos)
		{
			Vector3 sp = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.WorldToScreenPoint( pos );
			// The screen point is re-projected through the main camera at a fixed depth of -4, so
			// the result lies on that plane.
			return SingletonMonoBehaviour<GameSystem>.Instance.field.Cam.ScreenToWorldPoint(
				new Vector3( sp.x, sp.y, -4 )
				);
		}



}
