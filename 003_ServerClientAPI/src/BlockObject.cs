/*
 * One cell of the board grid, holding its element, status bits, display bits, fall motion, enemy
 * attack data and the display objects bound to it. Test checks whether any of the given bits are
 * set; Equal requires the whole set to match. InitParam turns the cell back into an empty one, and
 * Release also destroys its display objects. When a gem moves, ShallowCopy carries its data and
 * MoveBindObject hands over its objects, clearing the source so that each object has a single
 * holder.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 盤面の1マス(宝石)。GameFieldGemManager.fieldBlocks[x,y] に 7x9 個並び、y=0 が最下段、y=8 が出現用の隠れ段。
/// </summary>
public class BlockObject
{
	// ブロック状態(ビットフラグ)
	[Flags]
	public enum BLOCK_STATUS
	{
		ZERO							= 0,
		BLOCK_NONE						= 1 << 0,	// 空き
		BLOCK_IDLE						= 1 << 1,	// 停止中
		BLOCK_MOVE						= 1 << 2,	// 落下中
		BLOCK_SELECTED					= 1 << 3,	// 選択中
		BLOCK_CONNECT					= 1 << 4,	// 連結中
		BLOCK_SKILL_RESERVE				= 1 << 5,	// スキル対象予約
		BLOCK_NOBLOCK					= 1 << 6,	// 穴(ブロックが入らない)
		BLOCK_ITEM						= 1 << 7,	// アイテム
		BLOCK_LOCK						= 1 << 8,	// ロック
		BLOCK_GUARD						= 1 << 9,	// ガード
		BLOCK_POWER_UP					= 1 << 10,	// パワーアップ
		BLOCK_BOMB						= 1 << 11,	// 爆弾
		BLOCK_POISON					= 1 << 12,	// 毒
		BLOCK_ENEMY_ATTACK				= 1 << 13,	// 敵攻撃ブロック
		BLOCK_ENEMY_HEAL				= 1 << 14,	// 敵回復ブロック
		BLOCK_CANT_BREAK				= 1 << 15,	// 攻撃後も壊れない
		BLOCK_CANNON					= 1 << 16,	// 砲台
		BLOCK_MULTI2					= 1 << 17,	// マルチ2
		BLOCK_RATIO_ATTACK_CURRENT_HP	= 1 << 18,	// 現在HP割合攻撃
		BLOCK_RATIO_ATTACK_MAXHP		= 1 << 19,	// 最大HP割合攻撃
		SANDGLASS						= 1 << 20,	// 砂時計
	}

	// 盤面表示状態(ビットフラグ)
	[Flags]
	public enum FIELD_STATUS
	{
		MARKED	= 1 << 0,	// 暗く表示
		RANGE	= 1 << 1,	// 範囲表示
	}

	// ブロックに紐付けたエフェクト
	class BindEffect
	{
		public object owner;
		public GameObject effect;
		public bool release;	// ブロック解放時に破棄する
	}

	public ELEMENT element = ELEMENT.NONE;
	/// <summary>
	/// A new cell starts empty, so IsBlock is false until an element and a status are set.
	/// </summary>
	public BLOCK_STATUS stat = BLOCK_STATUS.BLOCK_NONE;
	public FIELD_STATUS fieldStat;
	public int dir;
	public int dirSwitch;
	public int uid;
	public int findFlag = -1;
	public int specialPow;
	public int powerGem;

	// 位置
	public Vector2 position;		// 盤面座標
	public Vector2 offset;			// 描画のずれ
	public Vector2 position2D;		// 画面内位置
	public Vector3 position3D;		// ワールド位置
	public float vel;
	public float mov;
	public float bound_l;
	public float bound_v;
	public int bound_se;
	public int fixed_count;

	// 選択表示
	public int select_count;
	public int select_dx;
	public int select_dy;

	// 敵攻撃
	public int hit_count;
	public int hit_turn;
	public int enemy_guid;
	public int enemy_power;
	public ELEMENT enemy_element = ELEMENT.NONE;
	public Action<int, int> cbBreak;
	public GameFieldEffectManager.EFFECT_ID attackEffect = GameFieldEffectManager.EFFECT_ID.PTCL_A;
	public Action playDamageSE;

	// 表示物
	public GameObject gem_effect;
	public GameObject combo_number;
	public GameObject connect_number;
	public GameObject item;

	BlockObject reserved;	// ここへ移動してくるブロック
	BlockObject moveTo;		// 移動先のブロック
	/// <summary>
	/// Keyed by owner reference; SetEffect keeps at most one entry per owner.
	/// </summary>
	List<BindEffect> effects = new List<BindEffect>();

	public void Init(Vector2 pos)
	{
		position = pos;
		InitParam();
	}

	// 空きマスに戻す(位置と紐付け物はそのまま)
	public void InitParam()
	{
		// Leaves uid, dirSwitch, position, position2D, position3D and every bound display object
		// as they are.
		element = ELEMENT.NONE;
		stat = BLOCK_STATUS.BLOCK_NONE;
		fieldStat = 0;
		dir = 0;
		findFlag = -1;
		specialPow = 0;
		powerGem = 0;
		offset = Vector2.zero;
		vel = 0.0f;
		mov = 0.0f;
		bound_l = 0.0f;
		bound_v = 0.0f;
		bound_se = 0;
		fixed_count = 0;
		select_count = 0;
		select_dx = 0;
		select_dy = 0;
		hit_count = 0;
		hit_turn = 0;
		enemy_guid = 0;
		enemy_power = 0;
		enemy_element = ELEMENT.NONE;
		reserved = null;
		moveTo = null;
		ResetBreakBlock();
	}

	// 生成直後の宝石を停止状態にする
	public void InitStat()
	{
		stat = BLOCK_STATUS.BLOCK_IDLE;
		fieldStat = 0;
	}

	public void Release()
	{
		// Display objects are destroyed here, because InitParam does not touch them.
		ReleaseBindObject();
		InitParam();
	}

	public void ShallowCopy(BlockObject src)
	{
		// Does not copy motion (vel, mov, bound_*), fixed_count, selection fields, reserved,
		// moveTo, break callbacks or display objects; MoveBindObject handles the display objects.
		element = src.element;
		stat = src.stat;
		fieldStat = src.fieldStat;
		dir = src.dir;
		dirSwitch = src.dirSwitch;
		uid = src.uid;
		findFlag = src.findFlag;
		specialPow = src.specialPow;
		powerGem = src.powerGem;
		position = src.position;
		offset = src.offset;
		position2D = src.position2D;
		position3D = src.position3D;
		hit_count = src.hit_count;
		hit_turn = src.hit_turn;
		enemy_guid = src.enemy_guid;
		enemy_power = src.enemy_power;
		enemy_element = src.enemy_element;
	}

	// ---- 状態 ----
	public bool Test(BLOCK_STATUS status)
	{
		// True if any bit in the mask is set, so Test(BLOCK_NONE | BLOCK_NOBLOCK) matches both an
		// empty cell and a hole.
		return (stat & status) != 0;
	}

	public bool Test(FIELD_STATUS status)
	{
		return (fieldStat & status) != 0;
	}

	public bool Equal(BLOCK_STATUS status)
	{
		// Requires an exact match: a cell with BLOCK_IDLE | BLOCK_SELECTED is not
		// Equal(BLOCK_IDLE).
		return stat == status;
	}

	public bool Equal(ELEMENT elem)
	{
		return element == elem;
	}

	public void Set(BLOCK_STATUS status)
	{
		// Adds bits without changing the others, while setStatus replaces the whole set.
		stat |= status;
	}

	public void Set(FIELD_STATUS status)
	{
		fieldStat |= status;
	}

	public void Clear(BLOCK_STATUS status)
	{
		stat &= ~status;
	}

	public void Clear(FIELD_STATUS status)
	{
		fieldStat &= ~status;
	}

	public void setStatus(BLOCK_STATUS status)
	{
		stat = status;
	}

	public BLOCK_STATUS getStatus()
	{
		return stat;
	}

	public void setElement(ELEMENT elem)
	{
		element = elem;
	}

	public ELEMENT getElement()
	{
		return element;
	}

	// 宝石がある
	public bool IsBlock()
	{
		// Requires neither an empty cell nor a hole, and also an element other than NONE.
		return !Test(BLOCK_STATUS.BLOCK_NONE | BLOCK_STATUS.BLOCK_NOBLOCK) && element != ELEMENT.NONE;
	}

	public bool IsNormal()
	{
		return ElementUtil.IsNormal(element);
	}

	public bool IsEnemySp()
	{
		return ElementUtil.IsEnemySp(element);
	}

	// ---- 移動 ----
	public void setDir(int d)
	{
		dir = d;
	}

	public void SetOffset(Vector2 ofs)
	{
		offset = ofs;
	}

	public Vector2 GetOffset()
	{
		return offset;
	}

	public void setReserved(BlockObject block)
	{
		reserved = block;
	}

	public BlockObject getReserved()
	{
		return reserved;
	}

	public void setMoveTo(BlockObject block)
	{
		moveTo = block;
	}

	public BlockObject getMoveTo()
	{
		return moveTo;
	}

	// ---- 座標 ----
	public int GetX()
	{
		// The float coordinate is truncated to an int.
		return (int)position.x;
	}

	public int GetY()
	{
		return (int)position.y;
	}

	public Vector2 GetPosition()
	{
		return position;
	}

	public int PackedXY()
	{
		return PackedXY(GetX(), GetY());
	}

	public static int PackedXY(int x, int y)
	{
		// x goes in the low 8 bits and y in the next 8, so each must be 0 to 255. For example,
		// x=3, y=5 gives 3 | 1280 = 1283, which unpacks to 1283 & 0xFF = 3 and (1283 >> 8) & 0xFF
		// = 5.
		return x | (y << 8);
	}

	public static int UnPackedX(int packed)
	{
		return packed & 0xFF;
	}

	public static int UnPackedY(int packed)
	{
		return (packed >> 8) & 0xFF;
	}

	public static void UnPackedXY(int packed, out int x, out int y)
	{
		x = UnPackedX(packed);
		y = UnPackedY(packed);
	}

	// ---- 敵攻撃ブロック ----
	public void ResetBreakBlock()
	{
		cbBreak = null;
		attackEffect = GameFieldEffectManager.EFFECT_ID.PTCL_A;
		playDamageSE = null;
	}

	// 攻撃の後でブロックが残っていれば壊す
	public bool IsBreakAttackAfterBlock()
	{
		// Ignores the element and is true for any cell that is neither empty nor a hole.
		return !Test(BLOCK_STATUS.BLOCK_NONE | BLOCK_STATUS.BLOCK_NOBLOCK);
	}

	// ---- 紐付け物 ----
	public void SetEffect(object owner, GameObject effect, bool release = true)
	{
		// Any existing effect from the same owner is destroyed first.
		RemoveEffect(owner, true);
		BindEffect bind = new BindEffect();
		bind.owner = owner;
		bind.effect = effect;
		bind.release = release;
		effects.Add(bind);
	}

	public GameObject GetEffect(object owner)
	{
		// Owners are compared by reference; returns null when the owner has nothing bound.
		BindEffect bind = effects.Find(b => b.owner == owner);
		return bind != null ? bind.effect : null;
	}

	public void RemoveEffect(object owner, bool destroy = true)
	{
		RemoveEffect(b => b.owner == owner, destroy);
	}

	// 指定の種類の攻撃が付けたエフェクトを外す
	public void RemoveEffect(Type ownerType, bool destroy)
	{
		// Also matches subclasses of ownerType; entries with a null owner are skipped.
		RemoveEffect(b => b.owner != null && ownerType.IsInstanceOfType(b.owner), destroy);
	}

	void RemoveEffect(Predicate<BindEffect> match, bool destroy)
	{
		// FindAll returns a separate list, so entries can be removed from effects inside the loop.
		foreach (BindEffect bind in effects.FindAll(match)) {
			if (destroy && bind.effect != null) {
				UnityEngine.Object.Destroy(bind.effect);
			}
			effects.Remove(bind);
		}
	}

	public void ClearEffect()
	{
		foreach (BindEffect bind in effects) {
			// Only entries marked release are destroyed, yet every entry is dropped from the list.
			if (bind.release && bind.effect != null) {
				UnityEngine.Object.Destroy(bind.effect);
			}
		}
		effects.Clear();
	}

	// 宝石の表示物とエフェクトを破棄する
	public void ReleaseBindObject()
	{
		if (gem_effect != null) {
			UnityEngine.Object.Destroy(gem_effect);
			// Set to null so a later call skips an object that has already been destroyed.
			gem_effect = null;
		}
		if (combo_number != null) {
			UnityEngine.Object.Destroy(combo_number);
			combo_number = null;
		}
		if (item != null) {
			UnityEngine.Object.Destroy(item);
			item = null;
		}
		ClearEffect();
	}

	// 落ちてきたブロックの表示物を引き継ぐ
	public void MoveBindObject(BlockObject src)
	{
		// Clears this cell's own objects first, so afterwards it holds exactly src's objects, and
		// src's later Release will not destroy them.
		ReleaseBindObject();
		gem_effect = src.gem_effect;
		combo_number = src.combo_number;
		item = src.item;
		effects.AddRange(src.effects);
		src.gem_effect = null;
		src.combo_number = null;
		src.item = null;
		src.effects.Clear();
	}

	public void MoveEffect(Vector2 localPosition)
	{
		if (gem_effect != null) {
			gem_effect.transform.localPosition = localPosition;
		}
	}

	// 上にアイテムが載る間は宝石を隠す
	public void Show(bool show)
	{
		if (gem_effect != null) {
			// Does nothing when no gem object is bound.
			gem_effect.SetActive(show);
		}
	}

	// 隠れ段(y=8)にある間は表示しない
	public void ActiveEffect(bool active)
	{
		if (gem_effect != null) {
			gem_effect.SetActive(active);
		}
	}
}
