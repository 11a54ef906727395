/*
 * Keeps the gem puzzle grid as a 2D array of BlockObject cells indexed [x,y], with y = 0 drawn
 * lowest on screen and new gems spawned into row 8, and runs its falling, matching, recoloring and
 * drawing. Initialize must run before gemLoad and CreateField, because both write into
 * fieldBlocks. A falling round goes CheckMoveBlock (plans moves as reserved/moveTo links between
 * cells), StartMoveBlock (copies each gem into its reserved cell with an offset back to where it
 * came from), UpdateMovingBlock (shrinks that offset each frame until the gem lands) and
 * OrderNewBlock (refills empty cells of row 8). Colors come from get_element, a weighted draw over
 * the stage's gem list and rate table, which a drop-rate buff can swap out. The per-cell findFlag
 * is shared scratch state: the flood fills store group sizes in it and the random pickers mark
 * chosen cells with 0, so a new search starts with ClearFindFlag or RandomPosStatusStart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class GameFieldGemManager : GameFieldManager<GameFieldGemManager>
{
	public readonly int FIELD_X = 7, FIELD_Y = 8, TOP_HIDDEN_Y = 1;	// 盤面の横、見える段、隠れ段
	/// <summary>
	/// Instance of the Gem2DE or Gem2DEs prefab created by gemLoad; its children, named after each
	/// color, carry the renderers collected into gems_2de and gems_2de_sel.
	/// </summary>
	public GameObject gem2D;
	/// <summary>
	/// Sized [global.FIELD_W, global.FIELD_H2] by Initialize, with one BlockObject per cell created
	/// there. Gems move by copying state from cell to cell (MoveBlock), not by moving the cell
	/// objects.
	/// </summary>
	public BlockObject[,] fieldBlocks;
	/// <summary>
	/// Next id handed out by CreateBlockObject, which post-increments it on every creation. It is
	/// saved and restored with the resume data so ids keep counting after a resume, and forceGem is
	/// keyed by it.
	/// </summary>
	[HideInInspector] public int blockUID;
	/// <summary>
	/// When true, DrawUpdate sets MARKED on every cell below FIELD_H1 each frame, after all the
	/// other marking passes.
	/// </summary>
	public bool fieldBlackMask = false;//false 視界不良あり　ture 視界良好

	//////////////////////////////////////////////////////
	//　ブロック落下処理関連　//////////////////////////////
	//////////////////////////////////////////////////////
	private float calc_aspect_gem;
	/// <summary>
	/// Screen-space corners of the grid area that DrawUpdate last pushed to the background anchors.
	/// They start at 0, so the first frame with nonzero board offsets pushes them.
	/// </summary>
	private float ancLB_x = 0f;
	private float ancLB_y = 0f;
	private float ancRT_x = 0f;
	private float ancRT_y = 0f;
	
	///////////////////////////////////////////////////////

	public GameObject[] pfBlocks = new GameObject[10];
	/// <summary>
	/// Toggled between 0 and 1 by each CheckMoveBlock call, so that the diagonal-slide scan
	/// alternates between left-to-right and right-to-left order.
	/// </summary>
	private int BlockFallFlag = 0;
	/// <summary>
	/// Set by EnableGemBreakSE; BreakGem reads it through field.GemManager before it plays the
	/// crush sound.
	/// </summary>
	private bool enableGemBreakSE = true;

	//////////////////////////////////////////////////////
	//　ブロック移動処理関連　//////////////////////////////
	//////////////////////////////////////////////////////
	public List<BlockObject.BLOCK_STATUS> bottomBlockStatus = new List<BlockObject.BLOCK_STATUS>();

	/// <summary>
	/// Added to a falling gem's vel every frame, with vel capped at BlockFallVelMax;
	/// UpdateMovingBlock turns vel into fall progress.
	/// </summary>
	private float BlockFallGravity = 0.05f;
	private float BlockFallVelMax  = 0.2f;

	//////////////////////////////////////////////////////
	//　ブロック選択処理関連　//////////////////////////////
	//////////////////////////////////////////////////////
	private int BlockSelectRot =  8;

	//////////////////////////////////////////////////////
	//　ブロック停止処理関連　//////////////////////////////
	//////////////////////////////////////////////////////
	private float BlockBoundGravity = -0.5f;
	/// <summary>
	/// Bounce after landing: the landing speed times BlockBoundE sets the first bounce speed,
	/// DrawUpdate adds BlockBoundGravity each frame, and a height under BlockBoundAdj ends the
	/// bounce.
	/// </summary>
	private float BlockBoundE = 0.3f;
	private float BlockBoundAdj = 0.2f;

	// 予約属性
	public List<ELEMENT> Gems = new List<ELEMENT>();
	/// <summary>
	/// Maps a blockUID to an element number. When CreateBlockObject hands out that uid, the mapped
	/// element replaces the requested one.
	/// </summary>
	public Dictionary<int, int> forceGem = new Dictionary<int, int>();
	///////////////////////////////////////////////////////

	List<gem_2d_eff> gems_2de = new List<gem_2d_eff>();
	List<gem_2d_sel> gems_2de_sel = new List<gem_2d_sel>();

	public List<int> deleteGemCount
	{
		get;
		set;
	}

	/// <summary>
	/// One-shot switch read by the next get_element call, which then draws from the stage's full
	/// gem list and clears the switch.
	/// </summary>
	public bool DropDefaultRateOnce
	{
		get;
		set;
	}
	
	/// <summary>
	/// Allocates the grid and one BlockObject per cell, each initialized with its own grid
	/// coordinates, and appends one ZERO entry per column to bottomBlockStatus. It must run before
	/// gemLoad, whose SetGems call reads row 8.
	/// </summary>
	public void Initialize()
	{
		fieldBlocks = new BlockObject[global.FIELD_W,global.FIELD_H2];

		for(int i = 0; i < global.FIELD_W; i++)
		{
			bottomBlockStatus.Add(BlockObject.BLOCK_STATUS.ZERO);
		}
		for(int iy = 0; iy < global.FIELD_H2; iy++)
		for(int ix = 0; ix < global.FIELD_W; ix++)
		{
			fieldBlocks[ix,iy] = new BlockObject();
			fieldBlocks[ix,iy].Init(new Vector2(ix,iy));
		}
		deleteGemCount = new List<int>();
	}

	///////////////////////////////////////////////////////
	/// <summary>
	/// 宝石初期化
	/// </summary>
	public void gemLoad(){

		// Low-spec mode loads the lighter Gem2DEs renderer and sets the bloom mask alpha to zero.
		if(SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC)){
			gem2D = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Gem2DEs"));
			SingletonMonoBehaviour<GameSystem>.Instance.field.bgBloom.maskColor.a=0f;

		} else {
			gem2D = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Gem2DE"));
		}

		// DrawUpdate indexes gems_2de by (int)element, so position i in this list is the renderer
		// used for gems whose element value is i. If a child is missing, Find returns null and the
		// GetComponent call throws.
		gems_2de.Add (gem2D.transform.Find("white").GetComponent<gem_2d_eff>());
		gems_2de.Add (gem2D.transform.Find("red").GetComponent<gem_2d_eff>());
		gems_2de.Add (gem2D.transform.Find("blue").GetComponent<gem_2d_eff>());
		gems_2de.Add (gem2D.transform.Find("green").GetComponent<gem_2d_eff>());
		gems_2de.Add (gem2D.transform.Find("purple").GetComponent<gem_2d_eff>());

		gems_2de.Add (gem2D.transform.Find("life").GetComponent<gem_2d_eff>());
		gems_2de.Add (gem2D.transform.Find("multi").GetComponent<gem_2d_eff>());

		// The _sel renderers sit under each color child; apart from this setup, only
		// AdjustGemScale touches them.
		gems_2de_sel.Add (gem2D.transform.Find("white/white_sel").GetComponent<gem_2d_sel>());
		gems_2de_sel.Add (gem2D.transform.Find("red/red_sel").GetComponent<gem_2d_sel>());
		gems_2de_sel.Add (gem2D.transform.Find("blue/blue_sel").GetComponent<gem_2d_sel>());
		gems_2de_sel.Add (gem2D.transform.Find("green/green_sel").GetComponent<gem_2d_sel>());
		gems_2de_sel.Add (gem2D.transform.Find("purple/purple_sel").GetComponent<gem_2d_sel>());

		gems_2de_sel.Add (gem2D.transform.Find("life/life_sel").GetComponent<gem_2d_sel>());
		gems_2de_sel.Add (gem2D.transform.Find("multi/multi_sel").GetComponent<gem_2d_sel>());

		if(SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC)){
			// Slots 6 and 7 hold the two rainbow effect prefabs, and low-spec mode puts the same
			// eco prefab in both. CreateBlockObject uses slot 7 for a MULTI gem created with
			// MultiGem2.
			pfBlocks[6] = Resources.Load ("INGame/fx_gem_rainbow_eco") as GameObject;
			pfBlocks[7] = Resources.Load ("INGame/fx_gem_rainbow_eco") as GameObject;
		}else{
			pfBlocks[6] = Resources.Load ("INGame/fx_gem_rainbow") as GameObject;
			pfBlocks[7] = Resources.Load ("INGame/fx_gem_rainbow_2") as GameObject;
		}
		
		// Passing null loads the stage's own gem list; it also rerolls the colors of the normal
		// gems already in row 8.
		SetGems (null);
	}
	
	///////////////////////////////////////////////////////
	public void CreateField()
	{
		// Builds the starting board from mapData. Every cell is first emptied, cells marked 1 in
		// fieldData become NOBLOCK walls, and each InitSets position gets a random-colored idle
		// gem with its visual.
		short[,] fieldData = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info.fieldData;

		for(int x = 0; x < global.FIELD_W ;x++)
		for(int y = 0; y < global.FIELD_H2; y++)
		{
			fieldBlocks[x,y].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NONE);
			fieldBlocks[x,y].setElement(ELEMENT.NONE);
		}

		for(int x = 0; x < global.FIELD_W ;x++)
		for(int y = 0; y < global.FIELD_H2; y++)
		{
			// Board row y reads fieldData row 8 - y, so the data rows run in the opposite order to
			// board y; y = 0 reads data row 8, and FIELD_H2 must not exceed 9 for the index to
			// stay non-negative.
			if(fieldData[8 - y, x] == 1)
			{
				fieldBlocks[x,y].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
			}
		}

		// Initial gems are set straight to IDLE with zero offset, direction, speed and progress,
		// so they start at rest instead of falling in. get_element(false) still honors
		// DropDefaultRateOnce.
		for(int i = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets.Count, j = 0; j < i; j++){
			int initPos_x = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[j].x;
			int initPos_y = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[j].y;
			int element = get_element(false);//最初からあるGemはランダム
			fieldBlocks[initPos_x,initPos_y].SetOffset(new Vector2(0.0f,0.0f));
			fieldBlocks[initPos_x,initPos_y].setDir(0);
			fieldBlocks[initPos_x,initPos_y].vel = 0.0f;
			fieldBlocks[initPos_x,initPos_y].mov = 0.0f;
			fieldBlocks[initPos_x,initPos_y].setElement((ELEMENT)element);
			fieldBlocks[initPos_x,initPos_y].setStatus(BlockObject.BLOCK_STATUS.BLOCK_IDLE);
			CreateBlockObject(initPos_x,initPos_y,element,new Vector2(0.0f,0.0f), false);

		}	
	}

	///////////////////////////////////////////////////////
	public BlockObject CreateBlockObject(int GridX,int GridY,int element,Vector2 distance, bool MultiGem2 = false)//宝石生成
	{
		// Gives cell (GridX, GridY) a new uid and element and rebuilds its effect object; the
		// cell's status is not changed and callers set it themselves. distance shifts the stored
		// 2D/3D position, but the effect is placed at the plain grid position.
		int x = GridX;
		int y = GridY;

		GameFieldParam param = SingletonMonoBehaviour<GameFieldParam>.Instance;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		BlockObject block = fieldBlocks[x,y];
		// Frees whatever the cell was still bound to before a new effect is attached, so calling
		// this again on one cell does not stack effects.
		block.ReleaseBindObject();

		// A forceGem entry for the uid about to be assigned overrides the element argument. The
		// prefab choice further down still uses the element argument.
		if (forceGem.Count > 0) {
			if (forceGem.ContainsKey(blockUID)) {
				block.element = (ELEMENT)forceGem[blockUID];
			} else {
				block.element = (ELEMENT)element;
			}
			// Each creation consumes one uid. For example, with blockUID at 41 this cell gets uid
			// 41 and the next creation gets 42.
			block.uid = blockUID++;
		} else {
			block.uid = blockUID++;
			block.element = (ELEMENT)element;
		}
   		// Lower-left screen corner of the cell is the board offset plus grid index times cell size
   		// plus distance, and half a cell more gives the center. For example, offset_x 20, bwidth
   		// 100, x 3 and distance 0 give px 320 and a center x of 370.
   		float px = param.offset_x+ x * param.bwidth + distance.x;
		float py = param.offset_y+ y * param.bheight + distance.y;

		Vector2 lowerPoint = new Vector2(px, py);
		
		block.position2D = lowerPoint + new Vector2(0.5f * param.bwidth, 0.5f * param.bheight);//画面内位置　2D
		block.position3D = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint(new Vector3(block.position2D.x , block.position2D.y , 0));//画面内位置　3D
		GameObject prefab = null;
		// Only a MULTI gem created with MultiGem2 uses the slot-7 prefab, and it also gets a
		// sparkle effect from PfEffect[8]. Any other case uses pfBlocks[element] when that slot is
		// filled, and gets no effect when it is empty.
		if(element == (int)ELEMENT.MULTI && MultiGem2) { 
			prefab = pfBlocks[7];
		}
		if(prefab != null){
			block.gem_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, prefab);
			block.gem_effect.transform.localPosition = param.getLocalPosition(x,y);
			GameObject sparkleSet = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, field.EffectManager.PfEffect[8]);

			sparkleSet.transform.localPosition = param.getLocalPosition(x,y);
		}
		else if(pfBlocks[element] != null) {
			block.gem_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfBlocks[element]);
			block.gem_effect.transform.localPosition = param.getLocalPosition(x,y);
		}
			
		CheckCreateEffectMulti (x, y, block, (ELEMENT)element);
		return block;
	}

	/// <summary>
	/// Restores the drop-rate override and the uid counter from resume data. A null PUZZLE_INFO
	/// returns before blockUID is restored, and the saved rates are converted from doubles into a
	/// fresh GemElementRate.
	/// </summary>
	public override void OnRestoreData(PlayData data)
	{
		PlayData._PUZZLE_INFO puzzle = data.RESUME_INFO.PUZZLE_INFO;
		if(puzzle == null)	return;

		if(puzzle.colorDropUpRateData != null)
		{
			ColorDropRateIsUp = puzzle.colorDropRateIsUp;
			ColorDropUpResultElementList = puzzle.colorDropUpResultElementList;
			ColorDropUpTargetElementList = puzzle.colorDropUpTargetElementList;
			ColorDropUpRateData = new GameSystemData.GemElementRate ();
			for( int i = 0 ; i < puzzle.colorDropUpRateData.Count ; ++i )
			{
				// Assumes the new GemElementRate's rate array has at least as many entries as were
				// saved.
				ColorDropUpRateData.rate[i] = (float)puzzle.colorDropUpRateData[i];
			}
		}

		blockUID = data.RESUME_INFO.blockUID;
	}

	/// <summary>
	/// Mirror of OnRestoreData: the drop-rate fields are written only while an override exists, and
	/// blockUID is always written.
	/// </summary>
	public override void OnWriteData(PlayData data)
	{
		PlayData._PUZZLE_INFO puzzle = data.RESUME_INFO.PUZZLE_INFO;
		if(ColorDropUpRateData != null)
		{
			puzzle.colorDropRateIsUp = ColorDropRateIsUp;
			puzzle.colorDropUpResultElementList = ColorDropUpResultElementList;
			puzzle.colorDropUpTargetElementList = ColorDropUpTargetElementList;
			puzzle.colorDropUpRateData = new List<double>();
			foreach( float v in ColorDropUpRateData.rate )
			{
				puzzle.colorDropUpRateData.Add(v);
			}			
		}
		
		data.RESUME_INFO.blockUID = this.blockUID;
	}

	///////////////////////////////////////////////////////
	public void SetGems(List<ELEMENT> gems)
	{
		// null loads a copy of the stage's gem list. A non-null list is stored as the same object,
		// so later changes the caller makes to it show up here.
		if (null == gems) {
			Gems = new List<ELEMENT>(SingletonMonoBehaviour<RootController>.Instance.mapData.Gems);//クエスト情報による生成色制御
		} else {
			Gems = gems;
		}
		gemRate.SetDefinitelyShowGem (Gems);

		// 最下部は色を切り替え
		for (int i = 0; i < global.FIELD_W; i++)
		{
			// Row 8 is the row OrderNewBlock spawns into; normal gems already waiting there are
			// rerolled so they match the new color list.
			BlockObject block = fieldBlocks [i, 8];
			if (block.IsBlock() && block.IsNormal())
			{
				block.setElement((ELEMENT)get_element());
			}
		}
	}

	/// <summary>
	/// Acts only on MULTI gems. Every MULTI starts at the combo system's default power, and one on
	/// a row below global.FIELD_H1 also gets a rainbow-drop effect at its cell.
	/// </summary>
	public void CheckCreateEffectMulti(int GridX,int GridY, BlockObject block, ELEMENT element){
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;

		//マルチならエフェクト生成
		if(element == ELEMENT.MULTI) {
			bool fall = (GridY < global.FIELD_H1);
			if(fall){//出現と同時に落ちる場合
				Vector3 start = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(GridX, GridY);
				SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.RAINBOW_DROP, start, ELEMENT.WHITE);
			}
			block.specialPow = SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboDefaultPow;
			block.ActiveEffect(fall);
		}
	}

	/// <summary>
	/// The override applies only while the GemDropRateChange buff exists and is active and
	/// ColorDropUpRateData has been set. GetGemElementList and GetGemRateList both switch on this
	/// check, so the element list and the rate table change together.
	/// </summary>
	private bool IsGemRateChange()
	{
		var buff = FieldBuff.GetInstance<GemDropRateChange> ();
		if (buff != null && buff.IsBuffActivate && ColorDropUpRateData != null) {
			return true;
		}
		return false;
	}

	public List<ELEMENT> GetGemElementList()
	{
		var elementList = Gems;
		if( IsGemRateChange() )
		{
			elementList = ColorDropUpResultElementList;
		}
		return elementList;
	}

	public float[] GetGemRateList()
	{
		var rateList = GemAppearRates;
		if( IsGemRateChange() )
		{
			rateList = ColorDropUpRateData.rate;
		}
		return rateList;
	}

	///////////////////////////////////////////////////////
	public int get_element(bool defaultRate = false)//Gem ランダム取得
	{
		// Weighted random color: each element in the chosen list adds its entry of the rate array
		// (indexed by (int)element), a point is drawn in [0, total), and the first element whose
		// running sum exceeds the point wins.
		if (null == Gems) {
			Gems = new List<ELEMENT>(SingletonMonoBehaviour<RootController>.Instance.mapData.Gems);
		}

		var elementList = GetGemElementList ();
		var rateList = GetGemRateList ();
		
		// 強制デフォルトレート（以後も適用するなら SetDefaultRates() を呼ぶ）
		if (defaultRate || DropDefaultRateOnce)
		{
			// 全色有効に切り替え
			elementList = SingletonMonoBehaviour<RootController>.Instance.mapData.Gems;
		}
		// Cleared on every call, so a one-shot default rate affects exactly one draw. Forcing the
		// default only switches the element list to the stage's full list; the rate array still
		// comes from GetGemRateList.
		DropDefaultRateOnce = false;

		int gems = elementList.Count;		// キャラ出現宝石数
		// An empty list falls back to Random.Range(0, 5), which is an integer from 0 to 4.
		if (gems <= 0) {
			// キャラ出現色がない場合はランダムで返す
			return UnityEngine.Random.Range(0, 5);
		}
		// 宝石を確率的に決める
		float max = 0;
		// For example, with WHITE, RED and BLUE at rates 0.5, 0.3 and 0.2 the total is 1.0. A
		// point of 0.65 is not below 0.5 at WHITE but is below 0.8 at RED, so RED is returned.
		for (int i = 0; i < gems; i++) {
			max += rateList[(int)elementList[i]];
		}
		float point = UnityEngine.Random.value * max;
		max = 0;
		for (int i = 0; i < gems; i++) {
			max += rateList [(int)elementList[i]];
			if (point < max) {
				return (int)elementList [i];
			}
		}
		// Reached only when no running sum exceeded the point, for example when every rate is 0 or
		// rounding leaves the point equal to the total.
		return (int)elementList[gems-1];
	}

	//パワー宝石になるかどうか
	public bool SetPowerGem (BlockObject blk)
	{
		// PowerGemAppearRates holds a percentage per element, and Random.Range(0, 100) yields 0 to
		// 99. A rate of 30 therefore succeeds on 30 of the 100 values, a rate of 100 always
		// succeeds and a rate of 0 never does.
		int gemType = (int)blk.element;
		int powRate = PowerGemAppearRates [gemType];
		
		if (powRate > UnityEngine.Random.Range(0,100)){
			return true;
		}
		return false;
	}
	
	///////////////////////////////////////////////////////
	public void UpdateBlockPosition(int x,int y)
	{
		// Recomputes the cell's 2D center and 3D world position from its grid index alone, without
		// any offset. The effect object is not moved.
		GameFieldParam param = SingletonMonoBehaviour<GameFieldParam>.Instance;
		BlockObject block = fieldBlocks[x,y];
		
		float px = param.offset_x+ x * param.bwidth;
		float py = param.offset_y+ y * param.bheight;
		Vector2 lowerPoint = new Vector2(px, py);
		
		block.position2D = lowerPoint + new Vector2(0.5f * param.bwidth, 0.5f * param.bheight);//画面内位置　2D
		block.position3D = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint(new Vector3(block.position2D.x , block.position2D.y , 0));//画面内位置　3D
	}

	///////////////////////////////////////////////////////
	public void UpdateBlockObject(int x,int y,int element, bool combo = false) 
	{
		// Replaces a cell's element and effect in place, without giving it a new uid. With combo
		// set, the effect comes from the next prefab slot, pfBlocks[element + 1].
		GameFieldParam param = SingletonMonoBehaviour<GameFieldParam>.Instance;
		BlockObject block = fieldBlocks[x,y];

		// ブロック紐付け物を解放する
		block.ReleaseBindObject();

		block.element = (ELEMENT)element;
		if(pfBlocks[element] != null) {
			if(!combo){
				block.gem_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfBlocks[element]);
			}else{
				block.gem_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfBlocks[element+1]);
			}
			block.gem_effect.transform.localPosition = param.getLocalPosition(x,y);
		}
		CheckCreateEffectMulti (x, y, block, (ELEMENT)element);
	}
	
	///////////////////////////////////////////////////////
	void UpdateBlockList()
	{
		// Rebuilds the SELECTED bit each frame: it is cleared on every cell and then set on each
		// block in field.selList, so that list is the only source of the bit.
		for(int iy = 0;iy < global.FIELD_H2;iy++)
		for(int ix = 0;ix < global.FIELD_W;ix++)
			fieldBlocks[ix,iy].Clear(BlockObject.BLOCK_STATUS.BLOCK_SELECTED);
		
		foreach(BlockObject block in SingletonMonoBehaviour<GameSystem>.Instance.field.selList)
		{
			block.Set(BlockObject.BLOCK_STATUS.BLOCK_SELECTED);
		}
	}
	///////////////////////////////////////////////////////
	public void ReleaseBlockObject(int x,int y)
	{
		// Empties a cell: frees its visuals, zeroes motion, element and offset, and drops its move
		// target; its reserved link is left as it is. A NOBLOCK cell keeps its status, and any
		// other cell becomes BLOCK_NONE.
		BlockObject block = fieldBlocks[x,y];
		
		// ブロック紐付け物を解放する
		block.ReleaseBindObject();
		
		block.setDir(0);
		block.vel = 0.0f;
		block.mov = 0.0f;
		block.setElement(ELEMENT.NONE);
		block.SetOffset(new Vector2(0,0));
		
		if(!fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
		{
			fieldBlocks[x,y].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NONE);
		}
		
		block.setMoveTo(null);
		
		// ブロック紐付け物を解放する
		block.ReleaseBindObject();
	}
	///////////////////////////////////////////////////////
	public void SetPositionBlockObject(int x,int y,Vector2 distance,bool bSetField)
	{
		// Places a cell's gem at its grid spot shifted by distance. position2D/position3D take the
		// full distance, the effect takes half of it in local units, and with bSetField the
		// distance is also stored as the cell's offset. ActiveEffect is told whether y is below
		// global.FIELD_H1.
		GameFieldParam param = SingletonMonoBehaviour<GameFieldParam>.Instance;

		float px = param.offset_x+ x * param.bwidth + distance.x;
		float py = param.offset_y+ y * param.bheight + distance.y;
		
		Vector2 lowerPoint = new Vector2(px, py);
		
		BlockObject block = fieldBlocks[x,y];
		
		block.position2D = lowerPoint + new Vector2(0.5f * param.bwidth, 0.5f * param.bheight);//画面内位置　2D
		block.position3D = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint(new Vector3(block.position2D.x , block.position2D.y , 0));//画面内位置　3D
		if(bSetField)block.SetOffset(distance);

		Vector2 localp = param.getLocalPosition(x,y) + distance / 2.0f;
		block.MoveEffect (localp);
		bool fall = (y < global.FIELD_H1);
		block.ActiveEffect (fall);
	}
	
	///////////////////////////////////////////////////////
	void MoveBlock(int dst_x,int dst_y,int src_x,int src_y)
	{
		// Carries the gem in (src_x, src_y) into (dst_x, dst_y), one row lower and at most one
		// column to the side, then resets the source cell. The new offset points back to where the
		// gem was drawn, so UpdateMovingBlock can shrink it to zero and show a smooth fall.
		GameFieldParam param = SingletonMonoBehaviour<GameFieldParam>.Instance;
		int difx = src_x - dst_x;
		//宝石同様予約状態から移動開始
		fieldBlocks[dst_x, dst_y].MoveBindObject (fieldBlocks[src_x, src_y]);

		Vector2 offset = fieldBlocks[src_x,src_y].GetOffset();
		// For example, a gem sliding from column 3 into column 2 gets difx 1. Its offset grows by
		// one cell width to the right and one cell height up, so it first appears exactly over its
		// old cell.
		offset.x += difx * param.bwidth;
		offset.y += param.bheight;
		fieldBlocks[dst_x,dst_y].SetOffset(offset);
		// Only the ITEM bit is carried over; the new status is MOVE plus that bit.
		BlockObject.BLOCK_STATUS istatus = fieldBlocks [src_x, src_y].getStatus () & BlockObject.BLOCK_STATUS.BLOCK_ITEM;

		fieldBlocks[dst_x,dst_y].setElement(fieldBlocks[src_x, src_y].getElement());
		fieldBlocks[dst_x,dst_y].setStatus(BlockObject.BLOCK_STATUS.BLOCK_MOVE | istatus);
		fieldBlocks[dst_x,dst_y].setDir(difx);
		fieldBlocks[dst_x,dst_y].vel = fieldBlocks[src_x,src_y].vel;
		fieldBlocks[dst_x,dst_y].setReserved (null);
		fieldBlocks[dst_x,dst_y].uid = fieldBlocks[src_x,src_y].uid;
		fieldBlocks[dst_x,dst_y].specialPow = fieldBlocks[src_x,src_y].specialPow;
		fieldBlocks[dst_x,dst_y].powerGem = fieldBlocks[src_x,src_y].powerGem;
		fieldBlocks[dst_x,dst_y].select_count = 0;	// 座標が一緒だと無反応なので消しておく
		
		BlockObject rblock = fieldBlocks[src_x,src_y].getReserved();	// 次の予約もありえますので保存しておく
		// InitParam wipes the source cell, and the saved reservation is written back afterwards. A
		// gem that was heading into the source cell is therefore still moved in later in the same
		// StartMoveBlock pass.
		fieldBlocks[src_x,src_y].InitParam();
		fieldBlocks[src_x,src_y].setReserved(rblock);

		/////////////////////////////////////////////////////////
		BlockObject block = fieldBlocks[dst_x,dst_y];

		// The position includes the offset just stored, so the gem is drawn at its previous place
		// until it starts falling.
		float px = param.offset_x+ dst_x * param.bwidth + block.offset.x;
		float py = param.offset_y+ dst_y * param.bheight + block.offset.y;

		Vector2 lowerPoint = new Vector2(px, py);
		
		block.position2D = lowerPoint + new Vector2(0.5f * param.bwidth, 0.5f * param.bheight);//画面内位置　2D
		block.position3D = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint(new Vector3(block.position2D.x , block.position2D.y , 0));//画面内位置　3D
		/////////////////////////////////////////////////////////
	}
	
	///////////////////////////////////////////////////////
	bool isMvBlock_Ready(int x,int y)
	{
		// A gem can be planned to move only when Equal matches its status against IDLE or
		// IDLE|ITEM and it has no move target yet; cells in MOVE or carrying other flags stay
		// where they are.
		if(fieldBlocks[x,y].Equal(BlockObject.BLOCK_STATUS.BLOCK_IDLE) || fieldBlocks[x,y].Equal(BlockObject.BLOCK_STATUS.BLOCK_IDLE | BlockObject.BLOCK_STATUS.BLOCK_ITEM)){
			if (fieldBlocks [x, y].getMoveTo () == null)
				return true;
		}
		return false;
	}
	///////////////////////////////////////////////////////
	bool isMvBlock_Move(int x,int y)
	{
		if(fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_MOVE))
			return true;
		return false;
	}
	///////////////////////////////////////////////////////
	bool isMvBlock_Lock(int x,int y)
	{
		// Walls (NOBLOCK) and shielded cells (LOCK) cannot move, and they also end each column
		// scan in isMVBlock_ReservedLine.
		if(fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
			return true;
		if(fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK))//シールド判定
			return true;
		return false;
	}
	///////////////////////////////////////////////////////
	// 空いてるか？
	bool isMvBlock_Space(int x,int y)
	{
		// A cell counts as free when it is empty, or when its gem is already scheduled to leave
		// (moveTo set). In both cases nothing may have reserved it yet, which limits each cell to
		// one incoming gem per plan.
		if (fieldBlocks [x, y].Equal (BlockObject.BLOCK_STATUS.BLOCK_NONE) && fieldBlocks [x, y].getReserved () == null) {
			return true;
		}
		if (fieldBlocks [x, y].getMoveTo () != null && fieldBlocks [x, y].getReserved () == null ) {
			return true;
		} 
		return false;
	}
	///////////////////////////////////////////////////////
	bool isMvBlock_Item(int x,int y)
	{
		if(fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM))
			return true;
		return false;
	}

	///////////////////////////////////////////////////////
	void MvBlock_Move(int sx,int sy,int dx,int dy)
	{
		// Records a planned move as a two-way link. The target keeps its incoming gem, which
		// StartMoveBlock consumes, and the source keeps its target, which makes isMvBlock_Ready
		// false and isMvBlock_Space true for that source.
		fieldBlocks[dx,dy].setReserved(fieldBlocks[sx,sy]);//次に来るべきブロック
		fieldBlocks[sx,sy].setMoveTo(fieldBlocks[dx,dy]);//移動先座標を定義
	}

	///////////////////////////////////////////////////////
	bool isMVBlock_ReservedLine(int x,int sy)	// 移動スペースの検索
	{
		// 未来の添え字から探索
		for(int y = sy;y < global.FIELD_H2; y++)
		{
			// Reports whether column x already has a gem on the way in the stretch around row sy
			// that is bounded by walls or locks. It scans upward from sy and downward from sy - 1,
			// and each scan stops at the first wall or lock, after that cell has itself been
			// checked. Any reserved or moving cell found means a diagonal slide into this column
			// has to wait.
			if(fieldBlocks[x,y].getReserved() != null)	return true;
			if(isMvBlock_Move(x,y) == true)				return true;
			if(isMvBlock_Lock(x,y) == true)				break;
		}
		// 過去の添え字から探索
		for(int y = sy-1;y >= 0 ; y--)
		{
			if(fieldBlocks[x,y].getReserved() != null)	return true;
			if(isMvBlock_Move(x,y) == true)				return true;
			if(isMvBlock_Lock(x,y) == true)				break;
		}
		
		return false;
	}
	///////////////////////////////////////////////////////
	public void CheckMoveBlock()
	{
		// Plans one round of moves without moving anything: first straight drops, then diagonal
		// slides around walls and items, then it settles gems that did not move. All planning goes
		// through MvBlock_Move links, which StartMoveBlock later carries out.
		int width = global.FIELD_W;
		int height = global.FIELD_H2;
		
		//    画面内                     
		// 0,1,2,3,4,5,6 - 7,8,「ブロック移動処理範囲」  0 「盤面から舞台の落とし処理範囲」
		
		for(int y = 1; y < height ; y++) {
			// Straight drops are planned from the bottom rows up. Once a gem is linked downward,
			// its own cell counts as free, so the gem above can link into it in the same pass and
			// a whole column drops together; row 0 has nothing below it and is skipped.
			for(int x = 0; x < width; x++) {
				// 転移先検索
				if(isMvBlock_Ready(x,y) == true && isMvBlock_Space(x,y-1) == true){
					MvBlock_Move(x,y,x,y-1);
				}
			}
		}

		// 交互決め遷移フラグ
		BlockFallFlag = BlockFallFlag^1;

		// 転送先候補　移動できるブロックの左右インデックスを登録していく。（両方向の場合は後で決める）
		List<int>[] movelist = new List<int>[width];
		// movelist[t] collects, for the current row, the columns of gems that want to slide
		// diagonally into column t one row lower. A target with two candidates is resolved after
		// the row scan.
		for(int ix = 0;ix < width;ix++)
			movelist[ix] = new List<int>();
		
		// Rows are processed from the top down to row 1; row 0 cannot slide any lower.
		for(int y = height-1; y > 0 ; y--)
		{
			// 移動可能位置状態初期化
			for(int x = 0;x < width;x++)
				movelist[x].Clear ();
			
			// 左右チェック
			for(int x = 0; x < width; x++)
			{
				// 左右判定順番入れ替え
				int ex = BlockFallFlag == 0 ? x : width-1 - x;
				
				// 移動可能ブロック判定
				if (isMvBlock_Ready (ex, y) == true)
				{
					// 当たり判定
					bool left = false;
					bool right = false;

					// enableleft/enableright mean the neighboring column has no gem on its way
					// (see isMVBlock_ReservedLine); left/right mean a slide to that side is
					// wanted.
					bool enableleft = false;	// 左方向に進めるか
					bool enableright = false;	// 右方向に進めるか

					// 左に進めるか
					if(ex > 0)
					{
						if(isMVBlock_ReservedLine(ex-1,y)==false)
							enableleft = true;
					}
					// 右に進めるか
					if( ex < width-1)
					{
						if(isMVBlock_ReservedLine(ex+1,y)==false)
							enableright = true;
					}

					// The top row never sets left or right, so its gems only drop straight. A
					// slide is wanted when nothing can fall onto the gem from above (the cell
					// above is a wall, a lock or free), or when a wall or lock stands beside it on
					// the same row. An item wants both sides that exist.
					if( y < height -1 )
					{
						if(isMvBlock_Lock(ex,y+1) == true || isMvBlock_Space(ex,y+1) == true)//自身の一つ上のブロックが移動不可のとき、もしくは上が移動ブロックの場合
						{
							if(enableleft)	left = true;
							if(enableright)	right = true;
						}

						if( ex > 0 && isMvBlock_Lock(ex-1,y) == true ) {
							left = true;
							if(enableright)	right = true;
						}
						
						if( ex < width-1 && isMvBlock_Lock(ex+1,y) == true ) {
							right = true;
							if(enableleft)	left = true;
						}

						//どこかしらにアイテムがある場合
						if( isMvBlock_Item(ex,y) == true )
						{
							if(ex > 0)			left = true;
							if(ex < width-1)	right = true;
						}
					}

					// 左側判定 端の通り道候補
					if(ex > 0)	{
						// Each side is finally kept only if the diagonal cell one row down on that
						// side is free.
						if ( isMvBlock_Space (ex-1, y - 1) != true )
							left = false;
					}
					// 右側判定
					if(ex < width-1) {
						if ( isMvBlock_Space (ex+1, y - 1) != true )
							right = false;
					}

					// When both sides are open, the cell below (ex, y - 1) decides with its
					// dirSwitch bit: 0 sends the gem into the left column and any other value into
					// the right one. The bit is then flipped, so the next tie goes the other way.
					if (left && right) {//両側に隙間があったとき
						//直近で移動した方向と逆に移動
						if (fieldBlocks [ex, y - 1].dirSwitch == 0) {
							movelist [ex - 1].Add (ex);//左がtrue
						} else {
							movelist [ex + 1].Add (ex);//右がtrue
						}
						fieldBlocks [ex, y - 1].dirSwitch = fieldBlocks [ex, y - 1].dirSwitch ^ 1;
					} else if (left) {
						movelist [ex - 1].Add (ex);
					} else if (right) {
						movelist [ex + 1].Add (ex);
					}
				}
			}
			
			// 移動情報更新
			int dirSwitch = 0;
			// Each target column is then resolved. With one candidate, that gem moves. With two
			// candidates, one from each side, the target's dirSwitch picks between them in scan
			// order, except that a candidate carrying an item wins, and if both carry one the
			// second check decides. Every accepted slide flips the target's dirSwitch.
			for(int x = 0; x < width; x++)
			{
				switch(movelist[x].Count)
				{
				case 1:		//一つの隙間に移動ブロック一つの場合
					MvBlock_Move(movelist[x][0],y,x,y-1);
					fieldBlocks [x, y - 1].dirSwitch = fieldBlocks [x, y - 1].dirSwitch ^ 1;
					break;
				case 2:
					// 交互和え
					dirSwitch = fieldBlocks [x, y - 1].dirSwitch;
					if (fieldBlocks [movelist [x] [0], y].Test (BlockObject.BLOCK_STATUS.BLOCK_ITEM))//左がアイテムならば右へ移動
						dirSwitch = 0;
					if (fieldBlocks [movelist [x] [1], y].Test (BlockObject.BLOCK_STATUS.BLOCK_ITEM))//右がアイテムならば左へ
						dirSwitch = 1;
					MvBlock_Move(movelist[x][dirSwitch],y,x,y-1);
					fieldBlocks [x, y - 1].dirSwitch = fieldBlocks [x, y - 1].dirSwitch ^ 1;
					break;
				}
			}
		}
		
  		// Gems still ready after planning are not moving, so their fall speed and progress are
  		// zeroed. One that just landed (bound_se raised by UpdateMovingBlock) plays the Fall sound
  		// once, except in the top row.
  		for(int x = 0; x < width; x++)
 		for(int y = 0; y < height; y++)
 		{
 			if(isMvBlock_Ready(x,y) == true)
 			{
 				fieldBlocks[x,y].vel = 0.0f;
 				fieldBlocks[x,y].mov = 0.0f;
 				if(fieldBlocks[x,y].bound_se > 0){
 					fieldBlocks[x,y].bound_se = 0;
 					if (y < height - 1)
 						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Fall", 0);
 				}
 			}
		}
	}
	///////////////////////////////////////////////////////
	public void CheckItemBlock()
	{
		// Removes items that reached the bottom. In each column it looks upward from row 0,
		// passing NOBLOCK cells, to the first real cell within 1 row, or 2 rows when
		// InGameGoddess() is true. If that cell is an idle item other than a random box, it is
		// reported to enemy_atk_manager and emptied.
		for(int x = 0;x < global.FIELD_W; x++)
		{
			int inBattleAreaY = SingletonMonoBehaviour<GameSystem>.Instance.field.InGameGoddess() ? 2 : 1;
			
			for(int y = 0; y < inBattleAreaY; y++)
			{
				if((fieldBlocks[x,y].Equal(BlockObject.BLOCK_STATUS.BLOCK_IDLE | BlockObject.BLOCK_STATUS.BLOCK_ITEM)) &&
					!ElementUtil.IsRandomBox(fieldBlocks[x,y].element)
				)
				{
					SingletonMonoBehaviour<GameSystem>.Instance.field.enemy_atk_manager.CheckFieldBottom(x, y);//特殊ギミック用
					ReleaseBlockObject(x,y);
					break;
				}
				
				if(!fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
				{
					break;
				}
			}
		}
	}
	///////////////////////////////////////////////////////
	public bool StartMoveBlock()
	{
		// Carries out every planned move and returns true when at least one happened.
		bool bRes = false;

		// Scanning x and then y upward matters for straight drops: cell (x, y) is filled from (x,
		// y + 1) before that source is itself refilled from (x, y + 2), and MoveBlock keeps the
		// source's reservation so the chain continues.
		for(int x = 0; x < global.FIELD_W; x++)
		for(int y = 0; y < global.FIELD_H2; y++)
		{
			BlockObject block = fieldBlocks[x,y].getReserved();
			if (block != null)
			{
				MoveBlock(x,y,block.GetX(),block.GetY());
				
				bRes = true;
			}
		}
		return bRes;
	}

	///////////////////////////////////////////////////////
	public bool UpdateMovingBlock()
	{
		// Advances every MOVE cell by one frame and returns true if any cell was in MOVE this
		// frame. vel grows toward the cap, mov adds vel up to 1, and the stored offset is scaled
		// by 1 - mov; the gem lands when the scaled y offset reaches 0.
		GameFieldParam param = SingletonMonoBehaviour<GameFieldParam>.Instance;
		bool bRes = false;
		
		for(int x = 0; x < global.FIELD_W; x++)
		for(int y = 0; y < global.FIELD_H2; y++)
		{
			BlockObject block = fieldBlocks[x,y];
			if(block.Test(BlockObject.BLOCK_STATUS.BLOCK_MOVE))
			{
				Vector2 offset = block.GetOffset();
				// Starting from vel 0 at normal time scale, mov goes 0.05, 0.15, 0.3, 0.5, 0.7,
				// 0.9, 1.0, so the gem lands on the seventh frame. A gem from OrderNewBlock starts
				// with mov 1 and vel at the cap, so it lands on its first update.
				block.vel += BlockFallGravity;
				block.vel = Mathf.Min(block.vel, BlockFallVelMax);
				
				block.mov += block.vel;
				// When getMulTime() is below 1, the difference is added to mov as extra progress;
				// at exactly 1 it adds nothing. The clamp keeps mov in [0, 1].
				block.mov += 1.0f - SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime();
				block.mov = Mathf.Clamp(block.mov ,0, 1);
				
				// While the gem is in flight, SetPositionBlockObject below gets bSetField false,
				// so the stored offset stays the one set when the move started. Each frame
				// therefore scales that original offset instead of compounding.
				offset *= 1.0f - block.mov;
				
				if(offset.y <= 0.0f)
				{
					offset.x = 0.0f;
					offset.y = 0.0f;
					block.setDir(0);
					// Landing keeps the ITEM bit, snaps the offset to 0 and starts the bounce with
					// bound_v = bheight * vel * -0.3; for example, bheight 100 and vel 0.2 give
					// -6. bound_se is counted up so CheckMoveBlock can play the landing sound.
					block.setStatus(BlockObject.BLOCK_STATUS.BLOCK_IDLE | (block.getStatus() & BlockObject.BLOCK_STATUS.BLOCK_ITEM));
					SetPositionBlockObject(x,y,offset,true);
					block.mov = 0;
					block.bound_l = 0;
					block.bound_v = param.bheight * block.vel * -BlockBoundE;
					block.select_count = 0;	// フェードのオフセット
					block.bound_se++;
				}else{
					SetPositionBlockObject(x,y,offset,false);
				}
				bRes = true;
			}
		}
		
		return bRes;
	}
	
	///////////////////////////////////////////////////////
	public bool OrderNewBlock()
	{
		// Refills row 8. Each cell there whose status Equal-matches BLOCK_NONE gets a new gem,
		// offset one cell height up, at full speed and progress and in MOVE status, and the gem
		// may also become a power gem. Returns true if any gem was spawned.
		GameFieldParam param = SingletonMonoBehaviour<GameFieldParam>.Instance;
		bool bRes = false;
		
		int y = 8;
		
		for(int x = 0; x < global.FIELD_W; x++)
		{
			if(fieldBlocks[x,y].Equal(BlockObject.BLOCK_STATUS.BLOCK_NONE))
			{
				int element = get_element(false);
				// The GEM_WL debug flag replaces the draw with a 50/50 choice between WHITE and
				// LIFE.
				if(SaveData.TestDebugFlag(SaveData.DEBUG_FLAG.GEM_WL))
				{
					element = UnityEngine.Random.Range(0, 2) == 0 ? (int)ELEMENT.WHITE : (int)ELEMENT.LIFE;
				}
				
				CreateBlockObject(x,y,element,new Vector2(0,param.bheight),false);
				fieldBlocks[x,y].SetOffset(new Vector2(0,param.bheight));
				fieldBlocks[x,y].setDir(0);
				fieldBlocks[x,y].vel = BlockFallVelMax;
				fieldBlocks[x,y].mov = 1;
				fieldBlocks[x,y].setStatus(BlockObject.BLOCK_STATUS.BLOCK_MOVE);
				
				bRes = true;

				if(SetPowerGem(fieldBlocks[x,y])){
					CreatePowerGem(fieldBlocks[x,y],(ELEMENT)element);
				}
			}
		}
		
		return bRes;
	}
	
	///////////////////////////////////////////////////////
	bool CheckSame(int x,int y,ELEMENT elem)
	{
		// Decides whether a neighbor may join the current same-color group. It must be on a row
		// below FIELD_H1, match elem (or be a multi gem while bTraverseContainMulti is on) and be
		// IDLE. It must not be an item or lock unless it also has GUARD or POWER_UP, and it must
		// not have been visited yet (findFlag still negative).
		if(x < 0 || x >= global.FIELD_W || y < 0 || y >= global.FIELD_H1)
			return false;
		
		if(fieldBlocks[x,y].getElement() != elem) {
			if (bTraverseContainMulti) {
				if (!ElementUtil.IsMulti (fieldBlocks [x, y].getElement ())) {
					return false;
				}
			} else {
				return false;
			}
		}

		if(!fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
			return false;

		if(fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK))
			if(!fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD | BlockObject.BLOCK_STATUS.BLOCK_POWER_UP))
				return false;
		
		if(fieldBlocks[x,y].findFlag >= 0)
			return false;

		return true;
	}

	/// <summary>
	/// When true, CheckSame lets multi gems join a group of any color.
	/// </summary>
	bool bTraverseContainMulti = true;
	public void TraverseContainMulti (bool isContain)
	{
		bTraverseContainMulti = isContain;
	}

	///////////////////////////////////////////////////////
	public void TraverseSameBlock(ref List<int> blockList,int x,int y,ELEMENT elem,bool ignoreNotNormalBlock = false)
	{
		// 再帰処理の為に情報を登録する
		blockList.Add(BlockObject.PackedXY(x,y));
		// Recursive eight-direction flood fill. The cell is added and marked visited (findFlag 0)
		// before its own checks, so a start cell that fails them still forms a group of one.
		// Neighbors go through CheckSame before recursion, so each cell is added at most once.
		fieldBlocks[x,y].findFlag = 0;

		if(!fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
			return;

		if(fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK))
			if(!fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD | BlockObject.BLOCK_STATUS.BLOCK_POWER_UP))
				return;

		// ignoreNotNormalBlock stops the fill from spreading out of non-normal blocks, though such
		// a block is still counted in the list.
		if (ignoreNotNormalBlock && !fieldBlocks [x, y].IsNormal ())
			return;

		if(CheckSame(x-1,y-1,elem))	TraverseSameBlock(ref blockList,x-1,y-1,elem,ignoreNotNormalBlock);
		if(CheckSame(x  ,y-1,elem))	TraverseSameBlock(ref blockList,x  ,y-1,elem,ignoreNotNormalBlock);
		if(CheckSame(x+1,y-1,elem))	TraverseSameBlock(ref blockList,x+1,y-1,elem,ignoreNotNormalBlock);
		
		if(CheckSame(x-1,y  ,elem))	TraverseSameBlock(ref blockList,x-1,y  ,elem,ignoreNotNormalBlock);
		if(CheckSame(x+1,y  ,elem))	TraverseSameBlock(ref blockList,x+1,y  ,elem,ignoreNotNormalBlock);
		
		if(CheckSame(x-1,y+1,elem))	TraverseSameBlock(ref blockList,x-1,y+1,elem,ignoreNotNormalBlock);
		if(CheckSame(x  ,y+1,elem))	TraverseSameBlock(ref blockList,x  ,y+1,elem,ignoreNotNormalBlock);
		if(CheckSame(x+1,y+1,elem))	TraverseSameBlock(ref blockList,x+1,y+1,elem,ignoreNotNormalBlock);
	}

	/// <summary>
	/// Writes the group size into findFlag of every member; for example, each cell of a 4-gem group
	/// holds 4. ChangeBlock_One later looks for cells holding 2.
	/// </summary>
	void SetTraverseCount(ref List<int> blockList)
	{
		int count = blockList.Count;

		for(int i = 0; i < blockList.Count; i++){
			int ix = BlockObject.UnPackedX(blockList[i]);
			int iy = BlockObject.UnPackedY(blockList[i]);
			
			fieldBlocks[ix,iy].findFlag = count;
		}
	}
	
	///////////////////////////////////////////////////////
	public void ClearFindFlag()
	{
		// -1 means unvisited or unpicked, both for the flood fills and for the random pickers.
		for(int y = 0; y < global.FIELD_H2;y++)
		for(int x = 0; x < global.FIELD_W;x++)
		{
			fieldBlocks[x,y].findFlag = -1;
		}
	}
	///////////////////////////////////////////////////////
	bool CheckSelectEnable(int x,int y)
	{
		// Works like CheckSame but ignores color and admits no items or locks at all, so it grows
		// regions of any selectable gems.
		if(x < 0 || x >= global.FIELD_W || y < 0 || y >= global.FIELD_H1)
			return false;

		if(!fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
			return false;

		if(fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK))
			return false;
		
		if(fieldBlocks[x,y].findFlag >= 0)
			return false;
		
		return true;
	}
	///////////////////////////////////////////////////////
	void TraverseEnableBlock(ref List<int> blockList,int x,int y)
	{
		// 再帰処理の為に情報を登録する
		blockList.Add(BlockObject.PackedXY(x,y));
		// Same flood fill as TraverseSameBlock, with CheckSelectEnable as the neighbor test.
		fieldBlocks[x,y].findFlag = 0;

		if(!fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
			return;
		
		if(fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK))//アイテムかblock
		   return;

		if(CheckSelectEnable(x-1,y-1))	TraverseEnableBlock(ref blockList,x-1,y-1);
		if(CheckSelectEnable(x  ,y-1))	TraverseEnableBlock(ref blockList,x  ,y-1);
		if(CheckSelectEnable(x+1,y-1))	TraverseEnableBlock(ref blockList,x+1,y-1);
		
		if(CheckSelectEnable(x-1,y  ))	TraverseEnableBlock(ref blockList,x-1,y  );
		if(CheckSelectEnable(x+1,y  ))	TraverseEnableBlock(ref blockList,x+1,y  );
		
		if(CheckSelectEnable(x-1,y+1))	TraverseEnableBlock(ref blockList,x-1,y+1);
		if(CheckSelectEnable(x  ,y+1))	TraverseEnableBlock(ref blockList,x  ,y+1);
		if(CheckSelectEnable(x+1,y+1))	TraverseEnableBlock(ref blockList,x+1,y+1);
	}
	
	///////////////////////////////////////////////////////
	public bool CheckDeleteBlock()
	{
		// Splits the cells below FIELD_H1 into same-color regions and reports whether any region
		// has 3 or more members. Each visited cell's findFlag is left holding its group size,
		// which ChangeBlock_One relies on.
		ClearFindFlag();
	
		bool bRes = false;

		List<int> tmpList = new List<int>();
	
		for(int y = 0; y < global.FIELD_H1; y++)
		for(int x = 0; x < global.FIELD_W; x++)
		{
			// Cells that already belong to a group hold its size in findFlag and are not used as a
			// start again.
			if(fieldBlocks[x,y].findFlag == -1)
			{
				tmpList.Clear();
				TraverseSameBlock(ref tmpList,x,y,fieldBlocks[x,y].getElement());
				
				SetTraverseCount(ref tmpList);
				
				if(tmpList.Count >= 3)
				{
					bRes = true;
				}
			}
		}
		return bRes;
	}

	///////////////////////////////////////////////////////
	public bool ChangeBlock(int x,int y,ELEMENT elem, bool is_ignore_elem = false)
	{
		// Recolors an idle gem that is neither item nor lock on a row below FIELD_H1, and rebuilds
		// its visuals, which also gives it a fresh uid. Returns false when the cell is out of
		// range, already that color (unless is_ignore_elem) or not eligible.
		if(x < 0 || x >= global.FIELD_W || y < 0 || y >= global.FIELD_H1)
			return false;
		
		if (!is_ignore_elem && fieldBlocks [x, y].getElement () == elem)
			return false;

		if(!fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
			return false;

		if(fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK))
			return false;

		// 変更する
		fieldBlocks[x,y].setElement(elem);
		CreateBlockObject(x,y,(int)elem,new Vector2(0.0f,0.0f));
		
		return true;
	}

	// 宝石の色のみ変更する（エフェクト変更なし）
	public bool ChangeBlockElementOnly(int x,int y,ELEMENT elem)
	{
		// Changes a gem's color without a new uid or a new base effect. It refuses cells that
		// match the NONE|NOBLOCK test, multi, witch-breath and random-box gems, dust while a skill
		// shuffle runs, and reserved cells. Any power-up effect is removed, which also resets
		// powerGem, and turning into MULTI adds the multi effect.
		if(x < 0 || x >= global.FIELD_W)
			return false;
		
		BlockObject block = fieldBlocks[x,y];

		// 変更不可
		if( block.Test(BlockObject.BLOCK_STATUS.BLOCK_NONE| BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
			return false;
		// マルチは変更不可
		if( ElementUtil.IsMulti(block.getElement()) )
			return false;
		if ( ElementUtil.IsWitchBreathe (block.getElement ()) )
			return false;
		if ( ElementUtil.IsRandomBox (block.getElement ()) )
			return false;
		if( SingletonMonoBehaviour<GameSystem>.Instance.field.b_skill_shuffle && ElementUtil.IsDust(block.getElement()))
			return false;
		// 予約中も不可
		if( block.getReserved() != null)
			return false;

		block.setElement(elem);

		RemovePowerUpGemEffect (block);
		if(ElementUtil.IsMulti(elem)){
			block.gem_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfBlocks[(int)elem]);
			block.gem_effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x,y);
			CheckCreateEffectMulti (x, y, block, elem);
		}
		return true;
	}

	/// <summary>
	/// Works like ChangeBlock, except that item or lock cells are accepted when they also carry
	/// GUARD or POWER_UP, and a target already of that color is always refused.
	/// </summary>
	public bool ChangeBlockMulti(int GridX,int GridY,ELEMENT elem)
	{
		int x = GridX;
		int y = GridY;
		
		if(x < 0 || x >= global.FIELD_W || y < 0 || y >= global.FIELD_H1)
			return false;
		
		if (fieldBlocks [x, y].getElement () == elem)
			return false;
		
		if(!fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
			return false;
		
		if(!fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD | BlockObject.BLOCK_STATUS.BLOCK_POWER_UP) && fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK))
			return false;
		
		// 変更する
		fieldBlocks[x,y].setElement(elem);
		CreateBlockObject(x,y,(int)elem,new Vector2(0.0f,0.0f));
		
		return true;
	}

	// 指定Slotの属性を変換する
	public bool ChangeBlock_One()
	{
		// なるべく同色の1つ隣を選びたい。
		int ox = UnityEngine.Random.Range (0, 6);
		// First tries to grow a pair (findFlag 2 from an earlier CheckDeleteBlock) into three by
		// recoloring one of its eight neighbors to the pair's color. The scan starts at a random
		// column ox from 0 to 5 and wraps with % 7; for example, ox 4 visits 4, 5, 6, 0, 1, 2, 3.
		for (int y = 0; y < global.FIELD_H1; y++) {
			for(int x=0; x<global.FIELD_W ; x++) {
				int ix = (ox + x) % 7;
				if (fieldBlocks [ix, y].findFlag == 2) {
					// ChangeBlock rejects neighbors that are off the board, already that color or
					// not eligible, so the first neighbor it accepts wins.
					if (ChangeBlock (ix - 1, y, fieldBlocks [ix, y].getElement (), false))
						return true;
					if (ChangeBlock (ix + 1, y, fieldBlocks [ix, y].getElement (), false))
						return true;
					if (ChangeBlock (ix - 1, y - 1, fieldBlocks [ix, y].getElement (), false))
						return true;
					if (ChangeBlock (ix, y - 1, fieldBlocks [ix, y].getElement (), false))
						return true;
					if (ChangeBlock (ix + 1, y - 1, fieldBlocks [ix, y].getElement (), false))
						return true;
					if (ChangeBlock (ix - 1, y + 1, fieldBlocks [ix, y].getElement (), false))
						return true;
					if (ChangeBlock (ix, y + 1, fieldBlocks [ix, y].getElement (), false))
						return true;
					if (ChangeBlock (ix + 1, y + 1, fieldBlocks [ix, y].getElement (), false))
						return true;
				}
			}
		}

		// なければ3つつなげてそれをすべて同色に
		List<int> blockList = new List<int>();
		// Fallback: find a connected region of at least three selectable gems and give its first
		// three members one random color. The first three entries of the depth-first list are
		// connected: the second touches the first, and the third touches the second or the first.
		if(FindBlock_Three(ref blockList) && 3 <= blockList.Count)
		{
			ELEMENT elem = ElementUtil.GetRandom ();
			// Lets a member that already has the chosen color still be recreated instead of
			// rejected.
			bool is_ignore_elem = true;
			for (int i = 0; i < 3; i++) {
				int ix = BlockObject.UnPackedX (blockList [i]);
				int iy = BlockObject.UnPackedY (blockList [i]);
				ChangeBlock (ix, iy, elem, is_ignore_elem);
			}
			return true;
		}
		
		return false;
	}
	
	///////////////////////////////////////////////////////
	public void DrawUpdate()
	{
		// Per-frame view update. It runs the bounce animation and stillness counters, the combo
		// labels on multi gems, the MARKED bits, the screen-size and anchor refresh, and finally
		// one batched submit of all drawable gems to the gem renderers. Later marking passes
		// override earlier ones, so the black-mask and event passes win over selection marking.
		GameFieldParam param = SingletonMonoBehaviour<GameFieldParam>.Instance;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		UpdateBlockList();
		
		Vector3 AxisLight = SingletonMonoBehaviour<RootViewController>.Instance.AxisLight.transform.position;

		BlockObject.BLOCK_STATUS invalid = BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK;

		// ブロック状態更新エフェクト
		for(int x = 0; x < global.FIELD_W; x++)
		for(int y = 0; y < global.FIELD_H1; y++)
		{
			BlockObject block = fieldBlocks[x,y];
			if(block.Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE) == true)
			{
				// bound_l is the gem's height above its cell and bound_v its speed. Each frame the
				// height moves by the speed; when its size drops under 0.2 the bounce ends,
				// otherwise -0.5 is added to the speed, and a height below 0 is reset to 0 with
				// the speed turned upward at 30%. For example, bound_v -6 gives height -6 and
				// speed -6.5, then a reset to 0 with speed 1.95, and the gem rises and falls in
				// smaller hops.
				if(Mathf.Abs(block.bound_v) > 0.0f)
				{
					block.bound_l += block.bound_v;
					if(Mathf.Abs(block.bound_l) < BlockBoundAdj)
					{
						block.bound_v = 0.0f;
						block.bound_l = 0.0f;
					}else{
						block.bound_v += BlockBoundGravity;
						float absv = Mathf.Abs(block.bound_v);
						if(block.bound_l < 0.0f)
						{
							block.bound_l = 0.0f;
							block.bound_v = absv * BlockBoundE;
						}
					}
					Vector2 offset = new Vector2(0,block.bound_l);
					SetPositionBlockObject(x,y,offset,false);
				}
				// fixed_count counts consecutive idle frames up to 10 and drops to 0 whenever the
				// cell is not idle.
				block.fixed_count = Mathf.Min(block.fixed_count+1,10);
			}else{
				block.fixed_count = 0;
			}

			// The label appears once a multi gem's power exceeds the default and shows 1 +
			// specialPow * dmgRateCombo with one decimal; for example, power 3 and rate 0.5 show
			// 2.5. It follows the gem, offset included.
			if(block.element == ELEMENT.MULTI && block.specialPow > field.ComboCtx.ComboDefaultPow){//マルチジェムのコンボ数表示
				if (block.combo_number == null) {
					block.combo_number = NGUITools.AddChild (SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, field.EffectManager.PfEffect [3]);
					MenuUtil.SetLayer (block.combo_number, field.EffectManager.PfEffect [3].layer);
					block.combo_number.GetComponent<Animator> ().SetBool ("active", true);
				}
				float dmgRate = 1 + block.specialPow * SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo;
				MenuUtil.LabelText (block.combo_number, "combo_num", dmgRate.ToString("f1") , false);
				block.combo_number.transform.localPosition = param.getLocalPosition(block.GetX(),block.GetY()) + block.GetOffset();
			}
		}

 		// Outside input, or with nothing selected, no cell below FIELD_H1 is MARKED. Otherwise a
 		// cell is MARKED unless it shares the last selected gem's color (ElementUtil.Equal) or is
 		// a wall; in multi-only mode every cell that is neither multi nor a wall is MARKED.
 		// Selected blocks with CONNECT are then unmarked.
 		if(field.selList.Count <= 0 || field.GameStatus != GameFieldObject.GAME_STATUS.INPUT)
		{
			for(int i = 0; i < global.FIELD_H1; i++)
				for(int j = 0; j < global.FIELD_W; j++)
			{
				fieldBlocks[j,i].Clear(BlockObject.FIELD_STATUS.MARKED);
			}
		}
		else
		{
			// 現在選択中の属性
			BlockObject srcBlock = field.selList[field.selList.Count-1];

			if (field.MultiTestOnly()) {
				for (int i = 0; i < global.FIELD_H1; i++)
					for (int j = 0; j < global.FIELD_W; j++) 
				{
					if (fieldBlocks [j, i].getElement () != ELEMENT.MULTI && !fieldBlocks [j, i].Test (invalid)) {
						fieldBlocks [j, i].Set (BlockObject.FIELD_STATUS.MARKED);
					} else
						fieldBlocks [j, i].Clear (BlockObject.FIELD_STATUS.MARKED);
				}
			} else {
				for (int i = 0; i < global.FIELD_H1; i++)
					for (int j = 0; j < global.FIELD_W; j++)
				{
					if (ElementUtil.Equal (srcBlock.getElement (), fieldBlocks [j, i].getElement ()) || fieldBlocks[j,i].Test(invalid))
						fieldBlocks [j, i].Clear (BlockObject.FIELD_STATUS.MARKED);
					else
						fieldBlocks [j, i].Set (BlockObject.FIELD_STATUS.MARKED);
				}
			}

			for(int i = 0; i < field.selList.Count; i++)
			{
				if(field.selList[i].Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT))
					field.selList[i].Clear(BlockObject.FIELD_STATUS.MARKED);
			}
		}
		
		// Every cell below FIELD_H1 is MARKED while fieldBlackMask is true, and also during
		// ENEMY_ATK_CHECK unless the enemy attack changes the field.
		bool checkBlack = fieldBlackMask;
		switch (field.GameStatus)
		{
		case GameFieldObject.GAME_STATUS.ENEMY_ATK_CHECK:
			if (field.enemy_atk_manager != null && !field.enemy_atk_manager.IsChangeField ())
				checkBlack = true;
			break;
		}
		if (checkBlack) {
			for (int i = 0; i < global.FIELD_H1; i++)
				for (int j = 0; j < global.FIELD_W; j++) {
					fieldBlocks [j, i].Set (BlockObject.FIELD_STATUS.MARKED);
				}
		}

		//5b出現フラグ
		if( SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent && field.GameStatus == GameFieldObject.GAME_STATUS.INPUT)
		{
			// During an in-game event at input time, every cell is MARKED except the packed
			// positions listed in HilightBlocks.
			for(int i = 0; i < global.FIELD_H1;i++)
			{
				for(int j = 0; j < global.FIELD_W;j++)
				{
					fieldBlocks[j,i].Set(BlockObject.FIELD_STATUS.MARKED);
				}
			}
			foreach(int key in field.HilightBlocks)
			{
				fieldBlocks[BlockObject.UnPackedX(key),BlockObject.UnPackedY(key)].Clear(BlockObject.FIELD_STATUS.MARKED);
			}
		}


		// 画面サイズ更新
		if(!RootViewController.LockAspect){
			// The ratio of the current screen height to RootViewController.screenHeight is cached
			// in calc_aspect_gem. When it changes, every non-empty cell below FIELD_H1 recomputes
			// its positions, offset included; the cache starts at 0, so the first unlocked call
			// recomputes.
			float current_aspect_gem =((float)Screen.height / RootViewController.screenHeight);
			
			// 画面のサイズが変わっていたら更新する
			if(calc_aspect_gem != current_aspect_gem)
			{
				calc_aspect_gem = current_aspect_gem;
				
				for(int x = 0; x < global.FIELD_W; x++)
				for(int y = 0; y < global.FIELD_H1; y++)
				{
					BlockObject block = fieldBlocks[x,y];
					
					if(block.element != ELEMENT.NONE)
					{
						float gpx = param.offset_x+ block.GetX() * param.bwidth + block.offset.x;
						float gpy = param.offset_y+ block.GetY() * param.bheight + block.offset.y;
						Vector2 lowerPoint = new Vector2(gpx, gpy);
						
						block.position2D = lowerPoint + new Vector2(0.5f * param.bwidth, 0.5f * param.bheight);//画面内位置　2D
						block.position3D = field.CamNGUI.ScreenToWorldPoint(new Vector3(block.position2D.x , block.position2D.y , 0));//画面内位置　3D
					}
				}
			}
		}
		
		// 背景とグリッドの角を算出
		float currAncLB_x = param.offset_x;
		float currAncLB_y = param.offset_y;
		// The grid area spans 7 cells across and 9 up from the board offset. Anchors are pushed to
		// the background layers only when a corner has moved.
		float currAncRT_x = param.offset_x + 7f * param.bwidth;
		float currAncRT_y = param.offset_y + 9f * param.bheight;

		if (	ancLB_x != currAncLB_x ||
		    ancLB_y != currAncLB_y ||
		    ancRT_x != currAncRT_x ||
		    ancRT_y != currAncRT_y )
		{
			ancLB_x = currAncLB_x;
			ancLB_y = currAncLB_y;
			ancRT_x = currAncRT_x;
			ancRT_y = currAncRT_y;

			Vector2 lowerPoint = new Vector2 (ancLB_x, ancLB_y);// プレイフィールド下
			Vector2 upperPoint = new Vector2 (ancRT_x, ancRT_y);// プレイフィールド上

			Vector2 environmentLeftDown = field.CamNGUI.ScreenToWorldPoint (new Vector3 (lowerPoint.x, lowerPoint.y, 0));
			Vector2 environmentRightUp = field.CamNGUI.ScreenToWorldPoint (new Vector3 (upperPoint.x, upperPoint.y, 0));

			field.bgMask.SetAnchor (environmentLeftDown, environmentRightUp);
			field.bgGrid.SetAnchor (environmentLeftDown, environmentRightUp);
			field.bgBloom.SetAnchor (environmentLeftDown, environmentRightUp);
			field.bgRange.SetAnchor (environmentLeftDown, environmentRightUp);

			// 背景用のプレイフィールド補正
			float bgHeight = Mathf.Abs (environmentRightUp.y - environmentLeftDown.y) / 9f;
			// The background image stops one ninth of the grid height, one row, below the top
			// corner.
			field.bgImage.SetAnchor (environmentLeftDown, environmentRightUp - Vector2.up * bgHeight);	
		}
		
		
		// Each renderer gets the light direction, is reset with BeginPoint, is fed one SetPoint
		// per drawable gem and is closed with EndPoint.
		foreach(gem_2d_eff g2de in gems_2de){
			if(g2de != null){
				g2de.LightDir = AxisLight;
				g2de.BeginPoint();
			}
		}

		for(int x = 0; x < global.FIELD_W; x++)
		for(int y = 0; y < global.FIELD_H1; y++)
		{
			BlockObject block = fieldBlocks[x,y];
			
			// 表示しない場合
			if(block.Test(invalid) == true || block.element == ELEMENT.NONE|| (int)block.element >= gems_2de.Count ||				block.item != null)//アイテム上の宝石は表示がおかしくなるため
				continue;

			// select_count counts down by one per frame toward 0.
			if(block.select_count > 0)
				block.select_count--;
			// The power passed to the renderer is specialPow raised to at least 1 and capped at 3.
			float power = Mathf.Clamp((float)Mathf.Max(block.specialPow, 1), 0.0f, 3.0f);

			gems_2de[(int)block.element].SetPoint(block.position3D,
				block.select_dx,
				block.select_dy,
				block.select_count,
				0,
			    (block.Test(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE | BlockObject.BLOCK_STATUS.BLOCK_SELECTED)) ? 1 : 0,
				power);
		}
		
		foreach(gem_2d_eff g2de in gems_2de)
		{
			if(g2de != null){
				g2de.EndPoint();
			}
		}
	}

	///////////////////////////////////////////////////////
	bool FindBlock_Three(ref List<int> blockList)
	{
		// Clears findFlag, then flood-fills selectable regions from start cells beginning at a
		// random column (0 to width - 2) and wrapping. It returns true with the first region of 3
		// or more left in blockList; rows up to height - 2 are tried as starts.
		ClearFindFlag();
	
		int width = global.FIELD_W;
		int height = global.FIELD_H2;
		int startX = UnityEngine.Random.Range(0, width - 1);
		for (int j = 0; j < height - 1; j++)
		for(int i = 0; i < width; i++)
		{
			int x = (startX + i) % width;
			if(fieldBlocks [x, j].findFlag == -1)
			{
				blockList.Clear();
				TraverseEnableBlock(ref blockList,x,j);
				
				SetTraverseCount(ref blockList);
				
				if(3 <= blockList.Count)
					return true;
			}
		}
		return false;
	}
	
	///////////////////////////////////////////////////////
	public void AllDeleteFieldBlock()
	{
		// Calls Release on every cell, the last row included.
		for(int y = 0; y < global.FIELD_H2; y++)
		for(int x = 0; x < global.FIELD_W; x++)
		{
			fieldBlocks[x,y].Release();
		}
	}
	///////////////////////////////////////////////////////
	public bool RandomPosStatus(ref int px,ref int py,BlockObject.BLOCK_STATUS status)
	{
		// Visits every cell of rows 0 to height - 2 once, starting at a random column and row and
		// wrapping both, and returns the first cell whose status Equal-matches. On failure, px and
		// py still hold the last cell visited. For example, with width 7 and startX 5 the columns
		// go 5, 6, 0, 1, 2, 3, 4.
		int width = global.FIELD_W;
		int height = global.FIELD_H2;
		int startX = UnityEngine.Random.Range(0, width - 1);
		int startY = UnityEngine.Random.Range(0, height - 2);
		
		for(int j = 0; j < height - 1; j++)
		for(int i = 0; i < width; i++)
		{
			px = (startX + i) % width;
			py = (startY + j) % (height - 1);
			
			if(fieldBlocks[px,py].Equal(status))
				return true;
		}
		return false;
	}

	///////////////////////////////////////////////////////
	public bool RandomPosStatusNoOverlap(ref int px,ref int py,BlockObject.BLOCK_STATUS status)
	{
		// Uses the same scan but skips cells already picked (findFlag 0 or more) and marks the
		// chosen one with 0, so successive calls after RandomPosStatusStart return different
		// cells.
		int width = global.FIELD_W;
		int height = global.FIELD_H2;
		int startX = UnityEngine.Random.Range(0, width - 1);
		int startY = UnityEngine.Random.Range(0, height - 2);

		for(int j = 0; j < height - 1; j++)
		for(int i = 0; i < width; i++)
		{
			px = (startX + i) % width;
			py = (startY + j) % (height - 1);

			if(fieldBlocks[px,py].Equal(status) && fieldBlocks[px,py].findFlag < 0)
			{
				fieldBlocks[px,py].findFlag = 0;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Also skips cells already of color elem and, unless is_ignore_multi, multi gems.
	/// </summary>
	public bool RandomPosStatusElemNoOverlap(ref int px,ref int py,BlockObject.BLOCK_STATUS status,ELEMENT elem,bool is_ignore_multi = false)
	{
		int width = global.FIELD_W;
		int height = global.FIELD_H2;
		int startX = UnityEngine.Random.Range(0, width - 1);
		int startY = UnityEngine.Random.Range(0, height - 2);
		
		for(int j = 0; j < height - 1; j++)
		for(int i = 0; i < width; i++)
		{
			px = (startX + i) % width;
			py = (startY + j) % (height - 1);
			
			if(!is_ignore_multi && ElementUtil.IsMulti(fieldBlocks[px,py].getElement()))
				continue;

			if(fieldBlocks[px,py].Equal(status) && fieldBlocks[px,py].findFlag < 0 && fieldBlocks[px,py].getElement ()!=elem)
			{
				fieldBlocks[px,py].findFlag = 0;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Accepts only cells whose color is in elems.
	/// </summary>
	public bool RandomPosStatusElemNoOverlap(ref int px,ref int py,BlockObject.BLOCK_STATUS status,List<ELEMENT> elems)
	{
		int width = global.FIELD_W;
		int height = global.FIELD_H2;
		int startX = UnityEngine.Random.Range(0, width - 1);
		int startY = UnityEngine.Random.Range(0, height - 2);
		
		for(int j = 0; j < height - 1; j++)
		for(int i = 0; i < width; i++)
		{
			px = (startX + i) % width;
			py = (startY + j) % (height - 1);
			
			
			if(fieldBlocks[px,py].Equal(status) && fieldBlocks[px,py].findFlag < 0 && 
			   ElementUtil.Contain(elems, fieldBlocks[px,py].getElement())
			)
			{
				fieldBlocks[px,py].findFlag = 0;
				return true;
			}
		}
		return false;
	}

	///////////////////////////////////////////////////////
	public void RandomPosStatusStart()
	{
		// Resets findFlag so the pickers can choose any cell again; this also discards the group
		// sizes left by CheckDeleteBlock.
		ClearFindFlag();
	}

	///////////////////////////////////////////////////////
	public bool RandomPosStatusElem(ref int px,ref int py,BlockObject.BLOCK_STATUS status,ELEMENT elem,System.Func<BlockObject,bool> predicate = null)
	{
		// ANY matches every color and GEM every normal color. The cell must also match status, be
		// unpicked (findFlag exactly -1) and satisfy predicate when one is given, and the chosen
		// cell is marked with 0.
		int width = global.FIELD_W;
		int height = global.FIELD_H2;
		int startX = UnityEngine.Random.Range(0, width - 1);
		int startY = UnityEngine.Random.Range(0, height - 2);

		for(int j = 0; j < height - 1; j++)
		for(int i = 0; i < width; i++)
		{
			px = (startX + i) % width;
			py = (startY + j) % (height - 1);

			if(
				elem == ELEMENT.ANY ||
				(elem == ELEMENT.GEM && ElementUtil.IsNormal(fieldBlocks[px,py].getElement()))||
			   fieldBlocks[px,py].getElement() == elem
			  )
			{
				if(fieldBlocks[px,py].Equal(status) && fieldBlocks[px,py].findFlag == -1)
				{
					if(predicate == null)
					{
						fieldBlocks[px,py].findFlag = 0;
						return true;
					}
					else if(predicate(fieldBlocks[px,py]))
					{
						fieldBlocks[px,py].findFlag = 0;
						return true;
					}
				}
			}
		}
		return false;
	}
	
	///////////////////////////////////////////////////////
	public bool RandomPosElem(ref int px,ref int py,ELEMENT elem)
	{
		// Any idle non-item cell of the wanted color qualifies, and ENEMY_SP cells qualify in any
		// status; both must still be unpicked. The chosen cell is marked with findFlag 0.
		int width = global.FIELD_W;
		int height = global.FIELD_H2;
		int startX = UnityEngine.Random.Range(0, width - 1);// Random.Range(0,6) 0 - 5 の ランダムウェイト
		int startY = UnityEngine.Random.Range(0, height - 2);
		
		for(int j = 0; j < height-1; j++)
		{
			for(int i = 0; i < width; i++)
			{
				px = (startX + i) % width;
				py = (startY + j) % (height - 1);
				
				if(
					elem == ELEMENT.ANY ||
					(elem == ELEMENT.GEM && ElementUtil.IsNormal(fieldBlocks[px,py].getElement()))||
					fieldBlocks[px,py].getElement() == elem
					)
				{

					if (!fieldBlocks [px, py].Test (BlockObject.BLOCK_STATUS.BLOCK_ITEM)
					    && fieldBlocks [px, py].Test (BlockObject.BLOCK_STATUS.BLOCK_IDLE) && fieldBlocks [px, py].findFlag == -1) {
						fieldBlocks [px, py].findFlag = 0;
						return true;
					}
					if(elem == ELEMENT.ENEMY_SP 
					   && fieldBlocks[px,py].getElement() == elem && fieldBlocks[px,py].findFlag == -1 
					  )
					{
						fieldBlocks[px,py].findFlag = 0;
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Scans rows 0 to height - 2, bottom row first, and returns every cell matching both status
	/// and color.
	/// </summary>
	public List<BlockObject> GetBlockList(BlockObject.BLOCK_STATUS status,ELEMENT elem)
	{
		int width = global.FIELD_W;
		int height = global.FIELD_H2;

		List<BlockObject> list = new List<BlockObject> ();

		for(int j = 0; j < height-1; j++)
		{
			for(int i = 0; i < width; i++)
			{
				if (fieldBlocks [i, j].Equal (status) && fieldBlocks [i, j].getElement () == elem) {
					list.Add (fieldBlocks [i, j]);
				}

			}
		}

		return list;
	}

	///////////////////////////////////////////////////////
	public bool FindBlock(ref int px,ref int py,int uid)
	{
		// Returns the first cell in rows 0 to height - 2 that holds uid, scanning from the bottom
		// row; GetBlockObjectWithUID also covers the last row.
		int width = global.FIELD_W;
		int height = global.FIELD_H2;
		
		for(int j = 0; j < height-1; j++)
		{
			for(int i = 0; i < width; i++)
			{
				if (fieldBlocks [i, j].uid == uid) {
					px = i;
					py = j;
					return true;
				}
			}
		}

		return false;
	}

	public void BreakGem(int x, int y, bool isPlayBreakEffect= true)
	{
		// The bounds include the rows up to FIELD_H2. The enemy attack manager is told first, and
		// the marker at the cell is removed when the cell is below the valid bottom index or is
		// not a position marker. Only gem elements free their visuals, play one of three crush
		// levels (0 to 2) and, if asked, spawn the break effect chosen by element.
		if (x < 0 || x >= global.FIELD_W || y < 0 || y >= global.FIELD_H2) {
			return;
		}

		GameFieldParam param = SingletonMonoBehaviour<GameFieldParam>.Instance;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		field.enemy_atk_manager.CheckBlockDelete(x, y);

		if(y < field.GetValidBottomIndex () || !field.enemy_manager.blockMarker.IsPositionMarker(x, y)) {
			field.enemy_manager.blockMarker.RemoveMarkerPos(x, y);
		}
		if (ElementUtil.IsGem(fieldBlocks [x, y].getElement())) {
			int index = (int)fieldBlocks [x, y].getElement ();
			fieldBlocks [x, y].ReleaseBindObject ();
			if (field.GemManager.enableGemBreakSE) {
				int randlevel = UnityEngine.Random.Range(0,3);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Crush",randlevel);
			}
			if(isPlayBreakEffect){
				GameObject eff = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, field.EffectManager.EffectBreak[index]);
				eff.transform.localPosition = param.getLocalPosition(x, y);
			}
		}
	}
	public void EnableGemBreakSE(bool isEnable)
	{
		enableGemBreakSE = isEnable;
	}

	public void SetDefaultRates()
	{
		// Resets Gems to a copy of the stage list and rebuilds GemAppearRates from the default
		// weights, normalized over that list; elements not in the list get 0. For example, weights
		// 2 and 1 for the two listed colors give 0.667 and 0.333.
		var defaultWeights = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.GemCreateRateData.rate;
		var elements = new List<ELEMENT>(SingletonMonoBehaviour<RootController>.Instance.mapData.Gems);
		Gems = elements;
		var avalableTotal = elements.Select((x) => defaultWeights[(int)x]).Sum();
		GemAppearRates = defaultWeights.Select((x, i) => elements.Contains((ELEMENT)i) ? x/avalableTotal : 0).ToArray();
	}

	public static float[] CalcSetRates(ELEMENT target, int rate, float[] rates, ref List<ELEMENT> elements)
	{
		// targetを指定色にしたい場合、現在持っている添え字に入っている割合を効加算量に変換してそこを足す
		var orgRate = rates[(int)target];
		// Turns an absolute percentage into a change of the target's share: rate 50 with a current
		// share of 0.2 gives +0.3, and rate 10 gives -0.1.
		var upRate = Mathf.Clamp(rate / 100.0f - orgRate, -1, 1);// ビット出現率63%って値が来た場合の対応
		return CalcAddRates(target, upRate, rates, ref elements);
	}

	public static float[] CalcAddRates(ELEMENT target, int rate, float[] rates, ref List<ELEMENT> elements)
	{
		var orgRate = rates[(int)target];
		// Adds rate percent to the target's share, clamped so that the result stays within [0, 1].
		// A share of 0.2 with rate 30 gives +0.3, and with rate 90 only +0.8.
		var upRate = Mathf.Clamp(orgRate + rate / 100.0f, 0, 1) - orgRate;
		return CalcAddRates(target, upRate, rates, ref elements);
	}

	private static float[] CalcAddRates(ELEMENT target, float upRate, float[] rates, ref List<ELEMENT> elements)
	{
		// Works on a copy of rates. The target gains upRate, and every other share is scaled by 1
		// - upRate / (1 - old target share), so a table summing to 1 still sums to 1; a target of
		// 0.2 raised by 0.3 becomes 0.5 and the others are scaled by 0.625.
		var ret = rates.ToArray();
		ret[(int)target] += upRate;
		var down = upRate / (1.0f - rates[(int)target]);
		
		// elements is rebuilt to list the indices 0 to 6 whose new share is above 0.001; smaller
		// shares are set to 0.
		elements.Clear();
		for(var i = 0; i < 7; i++)
		{
			var element = (ELEMENT)i;
			if (target != element) {
				ret[i] -= down * ret[i];
			}

			if (0.001f < ret[i]) {
				elements.Add(element);
			} else {
				ret[i] = 0;
			}
		}
		return ret;
	}

	[SerializeField]
	public GemRate gemRate;

	/// <summary>
	/// Both PrintDebugGemRate overloads carry Conditional("DEBUG_LOG"), so calls to them are
	/// dropped unless that symbol is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_LOG")]
	public void PrintDebugGemRate()
	{
	}
	[System.Diagnostics.Conditional("DEBUG_LOG")]
	public static void PrintDebugGemRate(IEnumerable<float> rates, IEnumerable<ELEMENT> elements)
	{
		if( !elements.Any() )		return;
	}

	/// <summary>
	/// Raises the target's power-gem percentage by addrate, capped at 100. It writes into the array
	/// passed in and returns that same array.
	/// </summary>
	public static int[] CalcPowerGemAddRates(ELEMENT target, int addrate, int[] rateList)
	{
		var orgRate = rateList[(int)target];
		rateList[(int)target] = Mathf.Min(orgRate + addrate, 100);
		return rateList;
	}

	public int[] PowerGemAppearRates {
		get { return powerGemAppearRate;}
		set { powerGemAppearRate = value;}
	}
	public float[] GemAppearRates {
		get { return gemAppearRate;}
		set { gemAppearRate = value;}
	}
	/// <summary>
	/// Both are indexed by (int)ELEMENT over 7 entries: appear weights used by get_element, and
	/// power-gem percentages used by SetPowerGem.
	/// </summary>
	private float[] gemAppearRate = new float[7];
	private int[] powerGemAppearRate = new int[7];

	/// <summary>
	/// State of the drop-rate override. The rate table and result element list are what get_element
	/// uses while the GemDropRateChange buff is active, and all four values travel with the resume
	/// data while ColorDropUpRateData is set.
	/// </summary>
	public bool ColorDropRateIsUp
	{
		set { colorDropRateIsUp = value; }
		get { return colorDropRateIsUp; }
	}
	
	public GameSystemData.GemElementRate ColorDropUpRateData
	{
		set { colorDropUpRateData = value; }
		get { return colorDropUpRateData; }
	}
	bool colorDropRateIsUp = false;
	GameSystemData.GemElementRate colorDropUpRateData = null;
	
	public List<ELEMENT> ColorDropUpResultElementList
	{
		set { colorDropUpResultElementList = value; }
		get { return colorDropUpResultElementList; }
	}
	private List<ELEMENT> colorDropUpResultElementList = null;
	
	public List<ELEMENT> ColorDropUpTargetElementList
	{
		set { colorDropUpTargetElementList = value; }
		get { return colorDropUpTargetElementList; }
	}
	private List<ELEMENT> colorDropUpTargetElementList = null;


	/// <summary>
	/// Picks up to num random normal gems of the listed colors (ANY matches all) on rows 1 to
	/// FIELD_H1 - 1 that are neither already picked (findFlag 0) nor power gems. Ordering by fresh
	/// GUIDs shuffles them, and fewer are returned when fewer qualify.
	/// </summary>
	public List<BlockObject> GetRandomElemFromList(List<ELEMENT> elemList, int num)
	{
		return fieldBlocks.Cast<BlockObject>().Where(x=>x.IsBlock() && x.IsNormal()) //有宝石
			.Where(x=>x.GetY() < global.FIELD_H1 && x.GetY() > 0 && x.findFlag != 0 && x.powerGem == 0 )			//指定属性アンロック
			.Where(x=>elemList.Any(y => y == ELEMENT.ANY ||y == x.getElement()))	//指定属性
			.OrderBy(x=>System.Guid.NewGuid())	//順番をランダムに
			.Take(num)
			.ToList()	//ボス/パワー宝石以外のブロックを列挙
			;

	}

	/// <summary>
	/// Recolors each block, marks it picked (findFlag 0) so GetRandomElemFromList skips it, and
	/// gives it the power-gem damage value and its effect with the change flash. One shared sound
	/// is played at the end.
	/// </summary>
	public void ChangeBlockToPowerGem( List<BlockObject> blockList, ELEMENT destElement)
	{
		foreach( var block in blockList )
		{
			block.setElement(destElement);
			block.findFlag = 0;
			block.powerGem = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgPowerGem;
			SetPowerUpGemEffect(block.GetX(), block.GetY(), block);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("dvrskl_convert", true);//音は共通
	}
	
	/// <summary>
	/// Same as one ChangeBlockToPowerGem step, but without the change flash and the sound;
	/// OrderNewBlock uses it for newly spawned gems.
	/// </summary>
	public void CreatePowerGem( BlockObject block, ELEMENT element)
	{
		block.setElement(element);
		block.findFlag = 0;
		block.powerGem = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgPowerGem;
		SetPowerUpGemEffect(block.GetX(), block.GetY(), block, false);
	}
	
	public void SetPowerUpGemEffect(int x, int y, BlockObject block, bool createEff = true)
	{
		// Adds the tinted power-up effect only when the block has a positive powerGem and no
		// effect object yet, so a block that already carries an element effect from pfBlocks keeps
		// that effect. createEff adds a one-off change effect at the same spot.
		GameObject prefab = Resources.Load ("INGame/fx_gem_powerup") as GameObject;
		if (0 < block.powerGem && null == block.gem_effect) {
			block.gem_effect = NGUITools.AddChild (SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, prefab);
			block.gem_effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
			setPowerUpGemColor(block.gem_effect,block.element);

			if(createEff){
				GameObject prefab2 = Resources.Load ("INGame/FX_Gem_Change_02") as GameObject;
				GameObject fadeEff = NGUITools.AddChild (SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, prefab2);
				fadeEff.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
				setPowerUpGemColor(fadeEff,block.element);
			}
		}
	}
	
	public void RemovePowerUpGemEffect(BlockObject block)
	{
		// Destroys the block's current effect object and clears powerGem, but only when both a
		// power value and an effect exist.
		if (0 < block.powerGem && null != block.gem_effect) {
			GameObject.Destroy(block.gem_effect);
			block.powerGem = 0;
		}
	}
	
	private void setPowerUpGemColor(GameObject g, ELEMENT elem)
	{
		// Expects children named back and front with ParticleSystem components: back takes the
		// element color and front takes the gauge color.
		g.transform.Find ("back").GetComponent<ParticleSystem> ().startColor = SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor ((int)elem);
		g.transform.Find ("front").GetComponent<ParticleSystem> ().startColor = SingletonMonoBehaviour<GlobalParamObject>.Instance.getGaugeColor ((int)elem);
	}
	
	public BlockObject GetBlockObjectWithUID(int uid)
	{
		for(int iy = 0;iy < global.FIELD_H2;iy++)
		for(int ix = 0;ix < global.FIELD_W;ix++)
		{
			var block = fieldBlocks[ix,iy];
			if(block.uid == uid) {
				return block;
			}
		}
		return null;
	}

	public List<BlockObject> GetBlockObjectFromBlockByPosition(BlockObject block, List<Vector2> positionList)
	{
		// Returns the cells at the given offsets from block's grid position, skipping any outside
		// the 7-by-9 area, and returns null for a null or empty list. For example, a block at (6,
		// 2) with offsets (1, 0) and (-1, 1) yields only cell (5, 3).
		if (positionList.IsNullOrEmpty ()) {
			return null;
		}
		var ret = new List<BlockObject> ();
		var current = block.GetPosition ();
		foreach (var position in positionList) {
			var index = current + position;
			if (0f <= index.x && 0f <= index.y && index.x < 7f && index.y < 9f && fieldBlocks[(int)index.x, (int)index.y] != null) {
				ret.Add(fieldBlocks[(int)index.x, (int)index.y]);
			}
		}
		return ret;
	}

	public void AdjustGemScale(int contentHeight)
	{
		// Heights of 1280 and above set the gem scale to 0.13 and the selection scale to 0.14, and
		// both branches use the same values. Below 1280 the scales are left unchanged.
		if (contentHeight >= 1385)
		{
			// iphone6 plus
			foreach( var gem in gems_2de ){
				gem.sscl = 0.13f;
			}
			
			foreach( var gemSel in gems_2de_sel ){
				gemSel.sscl = 0.14f;
			}
		}
		// iphone6,5e,5c は標準（sscl = 0.118f / 0.12875f）なので処理無し
		else if (contentHeight >= 1280)
		{
			foreach( var gem in gems_2de ){
				gem.sscl = 0.13f;
			}
			
			foreach( var gemSel in gems_2de_sel ){
				gemSel.sscl = 0.14f;
			}
		}
	}
	
}
