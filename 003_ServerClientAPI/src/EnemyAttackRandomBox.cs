/*
 * Turns blocks targeted by an enemy into countdown boxes. When a box's count runs out, it performs
 * one action picked at random from the list in param_str. SetEnemyAttackParam must run first to
 * store param, param_str and elem. SetEnemyAttack then converts each target block and records it
 * in randomBoxList as a RandomBoxInfo keyed by the block uid. CheckBlockDelete passes the erased
 * cell and its neighbours to ReleaseAttackBlock, and processedRandomBoxID limits each box to one
 * decrement until EndField clears it. Restore recreates the display objects for listed boxes,
 * finding their cells again by uid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyAttackRandomBox : EnemyAttack {

	/// <summary>
	/// ランダムボックス情報
	/// </summary>
	public class RandomBoxInfo {
		public int uid = -1;
		public int enemy_guid = -1;
		public int count = 1;
		public GameObject effect;
		public int param;
		public string param_str;
		public ELEMENT elem;
		public ELEMENT preChangedElem;

		public RandomBoxInfo() { }

		/// <summary>
		/// Copies every field except effect, so the copy has no display object until one is
		/// assigned.
		/// </summary>
		public RandomBoxInfo(RandomBoxInfo info) {
			uid = info.uid;
			enemy_guid = info.enemy_guid;
			count = info.count;
			param = info.param;
			param_str = info.param_str;
			elem = info.elem;
			preChangedElem = info.preChangedElem;
		}

		/// <summary>
		/// ランダムボックス情報を作成
		/// </summary>
		public static RandomBoxInfo Create(int uid, int enemy_guid, int x, int y, int count, GameObject effect, int param, string param_str, ELEMENT elem, ELEMENT preChangedElem) {
			var info = new RandomBoxInfo();
			info.uid = uid;
			info.enemy_guid = enemy_guid;
			info.count = count;
			info.effect = effect;
			info.param = param;
			info.param_str = param_str;
			info.elem = elem;
			info.preChangedElem = preChangedElem;
			// The label is set at creation, so a new box with count 1 shows no Lv label. x and y
			// are not stored, because boxes are found later by uid.
			info.SetCountDisplay();
			return info;
		}

		/// <summary>
		/// カウントを表示に反映
		/// </summary>
		public void SetCountDisplay() {
			if (effect != null) {
				// テキストが設定されているか
				var label = effect.GetComponentInChildren<UILabel>(true);
				label.text = string.Format("Lv{0}", count.ToString());
				// A count of 1 or less hides the label. For example, count 3 shows "Lv3".
				if (count <= 1) {
					label.gameObject.SetActive(false);
				} else {
					label.gameObject.SetActive(true);
				}

				// 残りターンを示すLvの色を状態に合わせて変更
				// （緑色のデフォルトはInspecter上で設定している）
				if (count == 1) {
					label.color = Color.white;
				} else if (count == 2) {
					label.color = new Color(0, 223 / 255f, 1);
				} else if (3 <= count) {
					label.color = new Color(1, 0, 165 / 255f);
				}
			}
		}
	}

	// パラメータ
	private int param;
	// パラメータ文字列
	private string param_str;
	// 変化させる属性
	private ELEMENT elem;

	/// <summary>
	/// Live boxes. An entry leaves when its count drops below 1, when it is forcibly removed at
	/// goddess start, or when it is found at the field bottom.
	/// </summary>
	public List<RandomBoxInfo> randomBoxList = new List<RandomBoxInfo>();
	/// <summary>
	/// Uids already decremented since the last EndField. A box next to several erased cells in one
	/// pass loses only one count.
	/// </summary>
	public List<int> processedRandomBoxID = new List<int>();
	/// <summary>
	/// Prefab template that CreateEffect clones for each box.
	/// </summary>
	private LazyLoadedGameObject effect = new LazyLoadedGameObject("RandomBox");

	// 出現するときの効果音を鳴らしたか？
	private bool playAppearSE;

	// set attack random box
	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid) {
		base.SetEnemyAttackParam(param, param_str, elem, enmy_guid);

		this.param = param;
		this.param_str = param_str;
		this.elem = elem;
	}

	/// <summary>
	/// エネミースキルのブロック生成開始
	/// </summary>
	public override void SetEnemyAttack(int x, int y, int enemy_guid) {
		BlockObject bl = getBlock(x, y);
		EnemyObject ene = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemy(enemy_guid);
		// Gives up if either the block or the enemy cannot be found.
		if (bl == null || ene == null) {
			Debug.LogError("Enemy attack faild.");
			return;
		}

		// ひるまずジェムのときは変えないで下さい。
		if (bl.Test(BlockObject.BLOCK_STATUS.BLOCK_NONE |
					BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK |
					BlockObject.BLOCK_STATUS.BLOCK_ITEM) ||
			bl.IsEnemySp()) {
			// Blocks with these statuses, and enemy-special blocks, are left untouched.
			return;
		}

		// Clears any other enemy attack on the cell and detaches this attack's old effect before
		// the new one is attached.
		GameSystem.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y);
		bl.ReleaseBindObject();
		bl.RemoveEffect(this);

		// 出現エフェクトを生成
		var go = CreateEffect(x, y);
		if (go == null) {
			Debug.LogError("effect creation error.");
			return;
		}
		bl.SetEffect(this, go);

		Particle(x, y);
		// The appear sound plays once per batch of calls, until SetEnemyAttackEnd resets the flag.
		if (playAppearSE == false) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("paint_gem");
			playAppearSE = true;
		}

		// 持続ターン
		int count = GetTurnWithStrParam(param_str);

		// 登録
		var info = RandomBoxInfo.Create(bl.uid, enemy_guid, x, y, count, go, param, param_str, elem, bl.element);
		randomBoxList.Add(info);
		bl.setElement(ELEMENT.RANDOM_BOX);
		bl.setStatus(BlockObject.BLOCK_STATUS.BLOCK_IDLE | BlockObject.BLOCK_STATUS.BLOCK_ITEM);
	}

	/// <summary>
	/// エネミースキルのブロック生成終了。
	/// </summary>
	public override void SetEnemyAttackEnd() {
		base.SetEnemyAttackEnd();

		// 出現効果音フラグリセット
		playAppearSE = false;
	}

	/// <summary>
	/// アタックブロックを消したチェック
	/// </summary>
	public override void CheckBlockDelete(int x, int y) {
		// 女神ゴッデスターン開始時は強制的に除去する
		if (GameFieldGoddessManager.Instance.goddessStart && y == 0) {
			// During goddess start, boxes in row 0 are removed without their count or action
			// running.
			GemBreakFource(x, y);
		}

		// カーソルブロックとひるまずブロックが同じでない時は処理を行わない
		// 出現直後の攻撃防止
		if (!(SingletonMonoBehaviour<GameFieldObject>.Instance.selectedBlocks
			.Any(b => b.uid == getBlock(x, y).uid))) {
			// Boxes count down only when the erased cell's block is one of the selected blocks.
			return;
		}

		// The cell itself and its four orthogonal neighbours each lose one count. IsRandomBox
		// range-checks, so cells past the edge are skipped.
		if (IsRandomBox(x, y)) {
			ReleaseAttackBlock(x, y);
		}

		if (IsRandomBox(x - 1, y)) {
			ReleaseAttackBlock(x - 1, y);
		}

		if (IsRandomBox(x + 1, y)) {
			ReleaseAttackBlock(x + 1, y);
		}

		if (IsRandomBox(x, y - 1)) {
			ReleaseAttackBlock(x, y - 1);
		}

		if (IsRandomBox(x, y + 1)) {
			ReleaseAttackBlock(x, y + 1);
		}
	}


	public override void ReleaseAttackBlock(int x, int y) {
		BlockObject block = getBlock(x, y);
		// A box already hit since the last EndField is ignored.
		if (processedRandomBoxID.Contains(block.uid)) {
			return;
		}

		var info = randomBoxList.FirstOrDefault(i => i.uid == block.uid);
		if (info == null) {
			return;
		}

		// For example, count 3 becomes 2, shows Lv2 and plays HATENA_BOX. Count 1 becomes 0, so
		// the entry is dropped, BlockChange runs the action and the effect is removed.
		info.count--;
		info.SetCountDisplay();

		processedRandomBoxID.Add(info.uid);
		if (info.count < 1) {
			randomBoxList.Remove(info);
			BlockChange(info);
			block.RemoveEffect(this);

			Particle(x, y);
		} else {
			Particle(x, y, GameFieldEffectManager.EFFECT_ID.HATENA_BOX);
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneLockBreak", 0);
	}

	/// <summary>
	/// フィールド終了時に処理済みIDをクリア
	/// </summary>
	public override void EndField() {
		// Lets every box be decremented again in the next field pass.
		processedRandomBoxID.Clear();
	}

	/// <summary>
	/// フィールド終端によりパーティクル除去
	/// </summary>
	public override void CheckFieldBottom(int x, int y) {
		int fx = 0;
		int fy = 0;
		if (IsRandomBox(x, y)) {
			// Loops backwards so that removing an entry does not skip the next one. An entry is
			// dropped only if its uid is found at exactly (x, y).
			for (int i = randomBoxList.Count - 1; i >= 0; i--) {
				if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref fx, ref fy, randomBoxList[i].uid)) {
					if (x == fx && y == fy) {
						Particle(x, y);
						randomBoxList.Remove(randomBoxList[i]);
					}
				}
			}
		}
	}

	/// <summary>
	/// ブロック破壊
	/// </summary>
	private void GemBreak(BlockObject block) {
		// ブロックを消した時と同じように破壊する
		SingletonMonoBehaviour<GameFieldGemManager>.Instance.BreakGem(block.GetX(), block.GetY(), true);
		// The gem is broken the same way as a normal erase, then its block object is released.
		SingletonMonoBehaviour<GameFieldGemManager>.Instance.ReleaseBlockObject(block.GetX(), block.GetY());
	}

    /// <summary>
    /// 女神ゴッデスターン開始時はランダムボックスを強制的に除去する
    /// </summary>
    private void GemBreakFource(int x,int y){
    	BlockObject block = getBlock(x, y);
            // Removes the box with no count change and no action.
            var info = randomBoxList.FirstOrDefault(i => i.uid == block.uid);
            if (info == null) {
                return;
            }
            randomBoxList.Remove(info);
            block.RemoveEffect(this);
			Particle(x, y);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneLockBreak", 0);
    }

	/// <summary>
	/// パーティクルを出す
	/// </summary>
	private void Particle(int x, int y, GameFieldEffectManager.EFFECT_ID effectID = GameFieldEffectManager.EFFECT_ID.CHANGE) {
		// ブロックが割れるエフェクトを生成
		SingletonMonoBehaviour<GameFieldEffectManager>.Instance.BlockParticle(x, y, effectID);
	}

	/// <summary>
	/// 残りターン数取得
	/// </summary>
	private int GetTurnWithStrParam(string str_param) {
		// 指定無し
		var match = StringParser.Parse(str_param, "rbox_turn");

		// 1回未満は 1 になる仕様を設けている
		if (match == null) {
			// If rbox_turn is missing, the box lasts 3 turns. Parsed values below 1 become 1, so 0
			// gives 1.
			return 3;
		}
		return Mathf.Max(1, StringParser.String2Int(match));
	}

	/// <summary>
	/// ブロック変更
	/// </summary>
	private void BlockChange(RandomBoxInfo info) {
		var match = StringParser.Parse(info.param_str, "rbox_target");
		// Picks one comma-separated rbox_target at random by sorting on new Guids. A missing key
		// yields an empty string, which, like any unknown name, falls to GemBreak.
		var target = (match ?? string.Empty).Trim()
				.Split(',')
				.OrderBy(i => Guid.NewGuid())
				.FirstOrDefault();
		var em = SingletonMonoBehaviour<EnemyManager>.Instance;
		var atk_man = SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_atk_manager;
		BlockObject block = getBlock(info.uid);

		match = StringParser.Parse(info.param_str, "rbox_actionParam");
		if (string.IsNullOrEmpty(match) == false) {
			var range = match.Trim()
				.Split(',')
				.Select(int.Parse);
			// Replaces param with Unity's integer Random.Range between the first and last values,
			// upper bound excluded. For example, "10,20" gives 10 to 19, and "5" alone gives 5.
			info.param = UnityEngine.Random.Range(range.FirstOrDefault(), range.LastOrDefault());
		}

		match = StringParser.Parse(info.param_str, "rbox_actionColorParam");
		if (string.IsNullOrEmpty(match) == false) {
			var range = match.Trim()
				.Split(',')
				.Select(ElementUtil.SuffixToElement)
				.ToList();
			// Replaces elem with a random element from the listed suffixes.
			info.elem = ElementUtil.GetRandomRange(range);
		}
		

		switch (target) {
		case "bomb":
			// The block's original element is restored before the bomb goes off.
			block.setElement(info.preChangedElem);
			FieldAction.Bomb(info.param, info.enemy_guid, block);
			break;
		case "ch_color":
			FieldAction.ConvertToColorGem(info.elem, block, info.param);
			break;
		case "attackToDiver":
			FieldAction.GemAttackToDiver(info.param, info.enemy_guid, block);
			break;
		case "attackToEnemy":
			// The target is a random living enemy, chosen from the EnemyManager list.
			FieldAction.GemAttackToEnemy(em.GetAlivedEnemys().TakeRandom().GUID, info.elem, info.param, block);
			break;
		case "healToDiver":
			FieldAction.GemHealToDiver(info.param, block);
			break;
		case "healToEnemy":
			FieldAction.GemHealToEnemy(em.GetAlivedEnemys().TakeRandom().GUID, info.param, block);
			break;
		default:
			this.GemBreak(block);
			break;
		}
	}

	private bool IsRandomBox(int x, int y) {
		// The range check comes first, so getBlock is only called for cells inside the field.
		return SingletonMonoBehaviour<GameFieldObject>.Instance.IsRange(x, y) &&
			randomBoxList.Exists(i => i.uid == getBlock(x, y).uid);
	}

	/// <summary>
	/// 生きているエネミーを取得する
	/// </summary>
	private List<EnemyObject> GetAlivedEnemys() {
		return SingletonMonoBehaviour<EnemyManager>.Instance.enemy_list.Where(i => i.isDeath() == false).ToList();
	}

	private T TakeRandom<T>(IEnumerable<T> list) {
		// Shuffles by Guid key and takes the first item. An empty sequence gives default(T).
		return list.OrderBy(i => Guid.NewGuid()).FirstOrDefault();
	}

	/// <summary>
	/// エフェクトを生成
	/// </summary>
	private GameObject CreateEffect(int x, int y) {
		// 位置調整
		Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);

		// effect作成
		GameObject go = NGUITools.AddChild(GameSystem.Instance.Panel_BottomLeft, effect);
		// Places the clone under Panel_BottomLeft at the cell's local position, on the prefab's
		// layer.
		go.transform.localPosition = pos;
		MenuUtil.SetLayer(go, effect.GameObject.layer);

		return go;
	}

	/// <summary>
	/// リストアシステム呼び出し関数
	/// </summary>
	public override void Restore() {
		int x = 0;
		int y = 0;

		foreach (var i in randomBoxList) {
			// Only boxes whose uid is still on the field get a new effect, with the count label
			// reapplied.
			if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref x, ref y, i.uid)) {
				var go = CreateEffect(x, y);
				if (go != null) {
					BlockObject block = getBlock(x, y);
					block.SetEffect(this, go, false);
					i.effect = go;
					i.SetCountDisplay();
				}
			}
		}
	}
}
