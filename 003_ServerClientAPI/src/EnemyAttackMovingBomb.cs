/*
 * Runs an enemy attack that drops countdown bombs onto field blocks, moves each bomb to one
 * scripted cell per turn, and blows it up with its four neighbours once its script runs out. The
 * parameter string is parsed into BombInfo entries up front. SetEnemyAttack reserves one entry per
 * hit block, and the cbChangeBom event later turns that entry into a live bomb object. Each turn,
 * UpdateField detonates the bombs whose turn counter has passed their action count.
 * UpdateFieldAfter returns true while move coroutines run, then counts every bomb down. The b_done
 * flag keeps this to once per turn until EndField clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyAttackMovingBomb : EnemyAttack { 
    /// <summary>
    /// Prefabs are loaded on first use and cast to GameObject where spawned: the bomb body, its
    /// drop effect, its explosion and its clear effect.
    /// </summary>
    LazyLoadedGameObject pfEffect;
    LazyLoadedGameObject pfSpawn;
    LazyLoadedGameObject pfBreak;
    LazyLoadedGameObject pfClear;

    /// <summary>
    /// Shared out-parameters for FindBlock in cbChangeBom, overwritten on every call.
    /// </summary>
    int px, py;

    /// <summary>
    /// Each flag lets its sound play once per phase: set by the first play, reset in
    /// SetEnemyAttackStart or EndField.
    /// </summary>
    bool seBombSet;
    bool seBombMove;
    bool seBombClear;

    /// <summary>
    /// An entry is pending while startBlockUid is set and go is null, and live once go exists.
    /// </summary>
    public List<BombInfo> bombList = new List<BombInfo>();
    /// <summary>
    /// Bombs whose move coroutine is still running; UpdateFieldAfter waits until this is empty.
    /// </summary>
    List<BombInfo> movingBombList = new List<BombInfo>();
    /// <summary>
    /// Packed cells of bombs detonated in the current UpdateField, used both to spread the blast
    /// and to stop it breaking another exploding bomb's cell.
    /// </summary>
    List<int> explosionBombList = new List<int>();

    public class BombInfo {
        public GameObject go;
        public UISprite sprite;
        public UISprite spriteBack;
        public UILabel  label;
        public Animator anim;
        /// <summary>
        /// Uid of the block picked in SetEnemyAttack, held until cbChangeBom places the bomb, then
        /// reset to -1.
        /// </summary>
        public int startBlockUid = -1;
        public int x;
        public int y;
        public int enemyGuid;
        public int currentTurn = 0;
        public int power = 0;
        public ELEMENT element = ELEMENT.NONE;
        public List<Action> actions = new List<Action>();

        public class Action {
            public enum Direction
            {
                Horizontal = 0,
                Vertical = 1
            };
            public Direction direction = Direction.Horizontal;
            public int x = 1;
            public int y = 1;
            public int count = 1;
        };

        public BombInfo(){}

        /// <summary>
        /// Parses actions separated by '|', each "x,y,dir,count" with 1-based x and y counted from
        /// the other end. "1,2,v,3" becomes x=0, y=6, Vertical, count 3. Pieces with fewer than
        /// four fields are skipped. A field that fails int.TryParse becomes 0, so its x turns into
        /// -1 or its y into 8.
        /// </summary>
        public BombInfo(string bombData) {
            List<string> actionList = new List<string>(bombData.Split('|'));
            foreach (var actionS in actionList) {
                List<string> actionParam = new List<string>(actionS.Split(','));
                if (actionParam.Count < 4) {
                    continue;
                }

                Action act = new Action();
                int.TryParse(actionParam[0].Trim(), out act.x);
                int.TryParse(actionParam[1].Trim(), out act.y);
                act.x       = act.x - 1;
                act.y       = 8 - act.y;
                act.direction = (actionParam[2].Trim() == "v") ? Action.Direction.Vertical : Action.Direction.Horizontal;
                int.TryParse(actionParam[3].Trim(), out act.count);
                actions.Add(act);
            }
        }

        /// <summary>
        /// Copies position, reservation and turn state only. The actions list is shared by
        /// reference, and the visuals, power and element are left at their defaults.
        /// </summary>
        public BombInfo(BombInfo info) {
            this.x              = info.x;
            this.y              = info.y;
            this.startBlockUid  = info.startBlockUid;
            this.enemyGuid      = info.enemyGuid;
            this.currentTurn    = info.currentTurn;
            this.actions        = info.actions;
        }
    }

    public EnemyAttackMovingBomb(){}

    public override void Init() {
        pfEffect    = new LazyLoadedGameObject("INGame/Gem_MovingBomb");
        pfSpawn     = new LazyLoadedGameObject("INGame/Effect_Bom_Drop");
        pfBreak     = new LazyLoadedGameObject("INGame/Effect_Bom_001");
        pfClear     = new LazyLoadedGameObject("INGame/Effect_Bom_cl");
    }

    /// <summary>
    /// Walks backwards so Remove does not skip entries. A bomb on the deleted cell is cleared, with
    /// its clear effect placed where the bomb object currently sits.
    /// </summary>
    public override void CheckBlockDelete(int x, int y) {
        for (int i = bombList.Count -1; i >= 0; i--) {
            if (bombList[i].go != null && x == bombList[i].x && y == bombList[i].y) {
                createEndEffect(x, y, (GameObject)pfClear, bombList[i].go);
                GameObject.Destroy(bombList[i].go);
                bombList.Remove(bombList[i]);
                if (!seBombClear) {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_clear", true);
                    seBombClear = true;
                }
            }
        }
    }

    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid) {
        // Splits one bracketed group per bomb. "[a|b][c]" trims to "a|b][c", splits into "a|b]"
        // and "c", and each piece loses its trailing ']'. Entries are appended to bombList, not
        // replacing earlier ones.
        List<string> bombDatas = new List<string>(param_str.Trim().Trim(new char[]{'[',']'}).Split('['));

        foreach (string bombData in bombDatas) {
            bombList.Add(new BombInfo(bombData.Trim().Trim(new char[]{']'})));
        }
    }

    public override void SetEnemyAttackStart() {
        seBombSet = false;
    }

    /// <summary>
    /// Reserves the first entry that is neither pending nor live for this block. If none is free,
    /// the spawn effect and event still happen and cbChangeBom matches nothing.
    /// </summary>
    public override void SetEnemyAttack(int x, int y, int enemy_guid) {
        BlockObject block = getBlock(x, y);
        if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK)) {
            return;
        }

        foreach (BombInfo bInfo in bombList) {
            if (bInfo.startBlockUid == -1 && bInfo.go == null) {
                bInfo.startBlockUid = block.uid;
                bInfo.enemyGuid     = enemy_guid;
                break;
            }
        }
        createEffect(block.GetX(), block.GetY(), (GameObject)pfSpawn);
        // cbChangeBom is deferred as a field event and receives the block uid, since the block may
        // have moved by the time it runs.
        GameSystem.Instance.field.SetEvent(cbChangeBom, block.uid, 15, true);
    }

    /// <summary>
    /// Looks up where the reserved block now is and turns the matching entry into a live bomb
    /// there, reading power and element from the enemy that placed it.
    /// </summary>
    void cbChangeBom(int param) {
        if (!GameSystem.Instance.field.GemManager.FindBlock(ref px, ref py, param)) {
            return;
        }

        BlockObject block = getBlock(px, py);

        foreach (BombInfo bInfo in bombList) {
            if (bInfo.startBlockUid == block.uid) {
                bInfo.x = block.GetX();
                bInfo.y = block.GetY();
                bInfo.go = createEffect(bInfo.x, bInfo.y, (GameObject)pfEffect);
                block.SetEffect(this, bInfo.go);
                bInfo.sprite = bInfo.go.transform.Find("Sprite").GetComponent<UISprite>();
                bInfo.spriteBack = bInfo.go.transform.Find("SpriteBack").GetComponent<UISprite>();
                bInfo.label  = bInfo.go.transform.Find("Label" ).GetComponent<UILabel>();
                bInfo.anim   = bInfo.go.GetComponent<Animator>();
                // A fresh bomb shows actions + 1, the number of countDown calls before it
                // explodes.
                bInfo.label.text = (bInfo.actions.Count + 1).ToString();
                bInfo.power = GameSystem.Instance.enemy_manager.GetEnemyPower(bInfo.enemyGuid);
                bInfo.element = GameSystem.Instance.enemy_manager.GetEnemyElement(bInfo.enemyGuid);
                if (!seBombSet) {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("duck_appear", true);
                    seBombSet = true;
                }
                // Clearing the reservation leaves go != null as the only mark of a live bomb.
                bInfo.startBlockUid = -1;
                break;
            }
        }
    }
    
    /// <summary>
    /// Re-attaches each live bomb object to the block at its stored cell; UnbindObject below
    /// detaches the same cells.
    /// </summary>
    public override void BindObject() {
        foreach (BombInfo bInfo in bombList) {
            if (bInfo.go != null) {
                BlockObject block = GameSystem.Instance.field.GemManager.fieldBlocks[bInfo.x, bInfo.y];
                block.SetEffect(this, bInfo.go);
            }
        }
    }

    public override void UnbindObject() {
        foreach (BombInfo bInfo in bombList) {
            if (bInfo.go != null) {
                BlockObject block = GameSystem.Instance.field.GemManager.fieldBlocks[bInfo.x, bInfo.y];
                block.RemoveEffect(this);
            }
        }
    }

    /// <summary>
    /// Returns true only when at least one bomb exploded this turn.
    /// </summary>
    public override bool UpdateField() {
        if (b_done) {
            return false;
        }

        explosionBombList.Clear();

        for (int i = bombList.Count - 1; i >= 0; i--) {
            if (bombList[i].go == null) {
                continue;
            }

            // True once currentTurn exceeds the action count. With 2 actions, countDown shows 3,
            // 2, then 1, and leaves currentTurn at 3, so the next call detonates.
            if (bombList[i].actions.Count - bombList[i].currentTurn < 0) {
                BlockObject block = getBlock(bombList[i].x, bombList[i].y);
                // The block gets a break callback and the bomb's power and element, then is queued
                // in enemyAttackBlockselList to be broken by the field.
                block.cbBreak = delegate(int x, int y) {
                    SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y);
                    createEffect(x, y, (GameObject)pfBreak);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("CmbSkillCross");
                };
                GameObject.Destroy(bombList[i].go);
                block.enemy_power = bombList[i].power;
                block.enemy_element = bombList[i].element;
                GameSystem.Instance.field.enemyAttackBlockselList.Add(block);
                explosionBombList.Add(BlockObject.PackedXY(bombList[i].x, bombList[i].y));
                bombList.Remove(bombList[i]);
            }
        }
        
        // Each exploded cell breaks its in-range up, down, left and right neighbours through
        // breakGem.
        if (explosionBombList.Count > 0) {
            foreach (int xy in explosionBombList) {
                int x = BlockObject.UnPackedX(xy);
                int y = BlockObject.UnPackedY(xy);
                if (isRange(x, y - 1)) {
                    breakGem(x, y - 1);
                }
                if (isRange(x, y + 1)) {
                    breakGem(x, y + 1);
                }
                if (isRange(x - 1, y)) {
                    breakGem(x - 1, y);
                }
                if (isRange(x + 1, y)) {
                    breakGem(x + 1, y);
                }
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// On the first call, starts a move for each bomb not yet at its current action's cell. Later
    /// calls return true until every coroutine has removed itself. Once none is moving, all live
    /// bombs count down and the method locks until EndField.
    /// </summary>
    public override bool UpdateFieldAfter() {
        if (b_done) {
            return false;
        }

        if (movingBombList.Count > 0) {
            return true;
        }

        foreach (BombInfo bInfo in bombList) {
            if (bInfo.go != null) {
                // currentTurn 0 means a bomb that has not counted down yet, so it has no action to
                // follow.
                if (bInfo.currentTurn < 1) {
                    continue;
                }
                BombInfo.Action action = bInfo.actions[bInfo.currentTurn - 1];
                // Comparing positions, not using a flag, keeps the next call from restarting a
                // move that has already arrived.
                if (bInfo.x != action.x || bInfo.y != action.y) {
                    movingBombList.Add(bInfo);
                    GameSystem.Instance.field.StartCoroutine(moveBomb(bInfo));
                }
            }
        }

        if (movingBombList.Count > 0) {
            return true;
        }

        foreach (BombInfo bInfo in bombList) {
            if (bInfo.go != null) {
                countDown(bInfo);
            }
        }

        b_done = true;

        return false;
    }

    /// <summary>
    /// Resets per-turn state so the next turn's UpdateField and UpdateFieldAfter run again.
    /// </summary>
    public override void EndField() {
        seBombMove  = false;
        seBombClear = false;
        b_done      = false;
    }

    /// <summary>
    /// Rebuilds bomb objects from stored cells and turns. It does not attach them to blocks;
    /// BindObject does that.
    /// </summary>
    public override void Restore() {
        foreach (BombInfo bInfo in bombList) {
            bInfo.go = createEffect(bInfo.x, bInfo.y, (GameObject)pfEffect);
            bInfo.sprite = bInfo.go.transform.Find("Sprite").GetComponent<UISprite>();
            bInfo.spriteBack = bInfo.go.transform.Find("SpriteBack").GetComponent<UISprite>();
            bInfo.label  = bInfo.go.transform.Find("Label" ).GetComponent<UILabel>();
            bInfo.anim   = bInfo.go.GetComponent<Animator>();
            // Redisplays the number last shown. After countDown showed 3 for 2 actions,
            // currentTurn is 1, and 2 + 2 - 1 = 3.
            bInfo.label.text = (bInfo.actions.Count + 2 - bInfo.currentTurn).ToString();
        }
    }

    /// <summary>
    /// Spawns the prefab under Panel_BottomLeft at the cell's local position, on the prefab's own
    /// layer.
    /// </summary>
    GameObject createEffect(int x, int y, GameObject resObj) {
        GameObject     go        = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, resObj);
        Vector2        mapPos    = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
        go.transform.localPosition  = mapPos;
        MenuUtil.SetLayer(go, resObj.layer);
        return go;
    }
    
    /// <summary>
    /// Uses the old object's current position so the effect appears where the bomb is, even
    /// mid-tween.
    /// </summary>
    void createEndEffect(int x, int y, GameObject resObj, GameObject beforeObj) {
        GameObject go = createEffect(x, y, resObj);
        if (beforeObj != null) {
            go.transform.localPosition = beforeObj.transform.localPosition;
        }
    }

    /// <summary>
    /// Accepts columns 0 to FIELD_W-1 and rows from the field's valid bottom index up to
    /// FIELD_H2-2.
    /// </summary>
    bool isRange(int x, int y) {
        int bottom = GameSystem.Instance.field.GetValidBottomIndex();

        if (x < 0 || x >= global.FIELD_W || y < bottom || y >= global.FIELD_H2 - 1) {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Skips empty or NOBLOCK cells and cells of bombs exploding this turn; those bomb cells are
    /// broken through the queued block instead.
    /// </summary>
    void breakGem(int x, int y) {
        GameFieldObject field = GameSystem.Instance.field;
        if (field.GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NONE)
            || field.GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK)) {
            return;
        }

        for (int i = 0; i < explosionBombList.Count; i++) {
            int _x = BlockObject.UnPackedX(explosionBombList[i]);
            int _y = BlockObject.UnPackedY(explosionBombList[i]);
            if (_x == x && _y == y) {
                return;
            }
        }

        GameSystem.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y);
        GameSystem.Instance.field.GemManager.BreakGem(x, y, true);
        GameSystem.Instance.field.GemManager.ReleaseBlockObject(x, y);
    }

    /// <summary>
    /// Waits one frame, then starts the manager's attack 10 for the action's count at the bomb's
    /// start cell, then animates the route.
    /// </summary>
    IEnumerator moveBomb(BombInfo bombInfo) {
        yield return null;

        if (!seBombMove) {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("duck_move", true);
            seBombMove = true;
        }
        
        BombInfo.Action action = bombInfo.actions[bombInfo.currentTurn - 1];
        GameSystem.Instance.enemy_atk_manager.SetEnemyAttackStart(10, action.count, null, ELEMENT.NONE, bombInfo.enemyGuid);
        GameSystem.Instance.enemy_atk_manager.SetEnemyAttack(bombInfo.x, bombInfo.y, 10, bombInfo.enemyGuid);
        
        // Vertical actions move along the current column first, then along the target row.
        // Horizontal actions move along the current row first, then along the target column.
        Route route = new Route();
        if (action.direction == BombInfo.Action.Direction.Vertical) {
            route.AddVerticalMove(bombInfo.x, bombInfo.y, action.y);
            route.AddHorizontalMove(action.y, bombInfo.x, action.x);
        }
        else {
            route.AddHorizontalMove(bombInfo.y, bombInfo.x, action.x);
            route.AddVerticalMove(action.x, bombInfo.y, action.y);
        }

        foreach (Route.Move move in route.List) {
            if (move.isAnimate) {
                // Sprites face right (turned 180 about Y) when moving right and reset when moving
                // left. Purely vertical moves keep the current facing.
                if (move.pos.x - bombInfo.go.transform.localPosition.x > 0) {
                    bombInfo.sprite.transform.localEulerAngles = new Vector3(0, 180, 0);
                    bombInfo.spriteBack.transform.localEulerAngles = new Vector3(0, 180, 0);
                }
                else if (move.pos.x - bombInfo.go.transform.localPosition.x < 0) {
                    bombInfo.sprite.transform.localEulerAngles = new Vector3(0, 0, 0);
                    bombInfo.spriteBack.transform.localEulerAngles = new Vector3(0, 0, 0);
                }

                // Waits for the tween's onFinished before the next move, so segments play in
                // sequence.
                bool finished = false;
                EventDelegate.Set(TweenPosition.Begin(bombInfo.go, move.duration, move.pos).onFinished, 
                                  delegate() { finished = true; });
                while (!finished) {
                    yield return null;
                }
            }
            else {
                bombInfo.go.transform.localPosition = move.pos;
            }
        }

        // Snaps to the exact cell and updates the logical position. Removing the bomb from
        // movingBombList releases UpdateFieldAfter.
        bombInfo.go.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(action.x, action.y);
        bombInfo.x = action.x;
        bombInfo.y = action.y;

        movingBombList.Remove(bombInfo);
        
        yield return null;
   }

    /// <summary>
    /// Builds a list of tweened or instant jumps between grid positions, each animated segment
    /// lasting a share of 1 second.
    /// </summary>
    public class Route {
        public class Move {
            public Vector2  pos;
            public float    duration = 1.0f;
            public bool     isAnimate = true;
        };

        public List<Move> List = new List<Move>();
       
        public void AddVerticalMove(int x, int cy, int ny) {
            if (cy == ny) {
                return;
            }

            // A gap of up to 4 rows is tweened directly. Longer trips leave through the near edge
            // (row 8 or -1), jump to the opposite edge, and continue to ny.
            if (Mathf.Abs(ny - cy) <= 4) {
                Move move = new Move();
                move.pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, ny);
                List.Add(move);
            }
            
            // 上に移動
            else if (ny - cy < 0) {
                // 上にアニメーション
                Move move0 = new Move();
                move0.pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, 8);
                // Durations split 1 s by rows covered, treating rows 8 and -1 as one spot. For
                // cy=7 and ny=1 the total is 3: 1/3 s to row 8, then 2/3 s from row -1 to ny.
                move0.duration = move0.duration / (9 - cy + ny) * (8 - cy);
                List.Add(move0);

                // 下に移動
                Move move1 = new Move();
                move1.pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, -1);
                move1.isAnimate = false;
                List.Add(move1);
                
                // 指定位置に移動
                Move move2 = new Move();
                move2.pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, ny);
                move2.duration = move2.duration / (9 - cy + ny) * (ny + 1);
                List.Add(move2);
            }
            
            // 下に移動
            else {
                // 下にアニメーション
                Move move0 = new Move();
                move0.pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, -1);
                // For cy=1 and ny=7 the total is 1 + 9 - 7 = 3: 2/3 s down to row -1, then 1/3 s
                // from row 8 to ny.
                move0.duration = move0.duration / (cy + 9 - ny) * (cy + 1);
                List.Add(move0);

                // 上に移動
                Move move1 = new Move();
                move1.pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, 8);
                move1.isAnimate = false;
                List.Add(move1);
                
                // 指定位置に移動
                Move move2 = new Move();
                move2.pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, ny);
                move2.duration = move2.duration / (cy + 9 - ny) * (8 - ny);
                List.Add(move2);
            }
        }
        
        public void AddHorizontalMove(int y, int cx, int nx) {
            if (cx == nx) {
                return;
            }

            // Columns use the same scheme with a direct limit of 3, and columns 7 and -1 are
            // treated as one spot.
            if (Mathf.Abs(nx - cx) <= 3) {
                Move move = new Move();
                move.pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(nx, y);
                List.Add(move);
            }
            
            // 左に移動
            else if (nx - cx < 0) {
                // 左にアニメーション
                Move move0 = new Move();
                move0.pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(7, y);
                // For cx=6 and nx=1 the total is 8 - 6 + 1 = 3: 1/3 s to column 7, then 2/3 s from
                // column -1 to nx.
                move0.duration = move0.duration / (8 - cx + nx) * (7 - cx);
                List.Add(move0);

                // 右に移動
                Move move1 = new Move();
                move1.pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(-1, y);
                move1.isAnimate = false;
                List.Add(move1);
                
                // 指定位置に移動
                Move move2 = new Move();
                move2.pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(nx, y);
                move2.duration = move2.duration / (8 - cx + nx) * (nx + 1);
                List.Add(move2);
            }
            
            // 右に移動
            else {
                // 右にアニメーション
                Move move0 = new Move();
                move0.pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(-1, y);
                // For cx=1 and nx=6 the total is 1 + 8 - 6 = 3: 2/3 s to column -1, then 1/3 s
                // from column 7 to nx.
                move0.duration = move0.duration / (cx + 8 - nx) * (cx + 1);
                List.Add(move0);

                // 左に移動
                Move move1 = new Move();
                move1.pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(7, y);
                move1.isAnimate = false;
                List.Add(move1);
                
                // 指定位置に移動
                Move move2 = new Move();
                move2.pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(nx, y);
                move2.duration = move2.duration / (cx + 8 - nx) * (7 - nx);
                List.Add(move2);
            }
        }
    }
     
    /// <summary>
    /// Shows the remaining count before incrementing the turn. The last two values switch the
    /// animator to its urgent idle states.
    /// </summary>
    void countDown(BombInfo bombInfo) {
        int num = (bombInfo.actions.Count + 1) - bombInfo.currentTurn;
        bombInfo.label.text = num.ToString();
        switch (num) {
            case 1:
                bombInfo.anim.SetTrigger("MovingBombIdle3");
                break;
            case 2:
                bombInfo.anim.SetTrigger("MovingBombIdle2");
                break;
        }

        bombInfo.currentTurn++;
    }
}
