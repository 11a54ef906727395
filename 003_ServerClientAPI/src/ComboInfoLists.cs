/*
 * Keeps one move's combo groups in order, along with per-element counts, an event counter and the
 * all-element flag. Readers take groups with Pop or PopDefault, while Get and ChargeEmpty look for
 * a group that still has a gem other than MULTI.
 */
using System.Collections.Generic;

/// <summary>
/// 一手で繋いだコンボの一覧。GameFieldObject.CalcBlockCombo が作り、消去(BLOCK_DELETING_DIVER)と
/// コンボ(BLOCK_COMBO)の状態で順に取り出す。
/// </summary>
[System.Serializable]
public class ComboInfoLists
{
	public int ComboDefaultPow = 0;		// 生成直後のマルチの倍率
	public int ComboAddPow = 1;			// マルチ同士を繋いだ時に加える倍率

	public List<ComboInfo> ComboInfoList = new List<ComboInfo>();
	/// <summary>
	/// Indexed by element value and sized to ELEMENT.NUM.
	/// </summary>
	public int[] ElementCount = new int[(int)ELEMENT.NUM];	// 属性別の消した数
	public int EventCount;		// 消去・コンボ音の番号
	public bool All;			// マルチで全属性攻撃

	public void Reset()
	{
		// EventCount and All are left unchanged.
		ComboInfoList.Clear();
		ResetElementCount();
	}

	public void ResetElementCount()
	{
		for (int i = 0; i < ElementCount.Length; i++) {
			ElementCount[i] = 0;
		}
	}

	public void ResetEvent()
	{
		EventCount = 0;
	}

	public bool Empty()
	{
		return ComboInfoList.Count <= 0;
	}

	// 消していない宝石(マルチ以外)が残っていない
	public bool ChargeEmpty()
	{
		return Get() == null;
	}

	// 消していない宝石が残る最初のかたまり
	public ComboInfo Get()
	{
		return ComboInfoList.Find(c => HasCharge(c));
	}

	// 同じ属性で、消していない宝石が残るかたまり
	public ComboInfo Get(ELEMENT element)
	{
		return ComboInfoList.Find(c => c.element == element && HasCharge(c));
	}

	static bool HasCharge(ComboInfo info)
	{
		// A group with no blocks, or with only MULTI blocks, counts as spent, so skill-only groups
		// are never returned here.
		return info.blocks.Exists(b => b.element != ELEMENT.MULTI);
	}

	// 宝石もスキル倍率もないかたまりを外す
	public void ClearNone()
	{
		// Groups that carry only a skillPow are kept.
		ComboInfoList.RemoveAll(c => c.blocks.Count <= 0 && c.skillPow <= 0.0f);
	}

	// 倍率の付かないマルチのかたまりを取り出す
	public ComboInfo PopDefault()
	{
		// Removes only the first match; with ComboDefaultPow 0, a group at multi_level 0 qualifies
		// and one at 1 does not.
		ComboInfo info = ComboInfoList.Find(c => c.blocks.Count > 0 && c.skillPow <= 0.0f && c.multi_level <= ComboDefaultPow);
		if (info != null) {
			ComboInfoList.Remove(info);
		}
		return info;
	}

	public ComboInfo Pop()
	{
		if (Empty()) {
			return null;
		}
		ComboInfo info = ComboInfoList[0];
		ComboInfoList.RemoveAt(0);
		return info;
	}

	// 倍率の付くマルチのかたまりの数
	public int TotalComboCount()
	{
		// Counts groups that have blocks and a level above ComboDefaultPow, for example levels 0,
		// 1 and 2 give 2.
		return ComboInfoList.FindAll(c => c.blocks.Count > 0 && c.multi_level > ComboDefaultPow).Count;
	}

	public float TotalComboSkillRate()
	{
		float rate = 0.0f;
		foreach (ComboInfo info in ComboInfoList) {
			// Sums every group, including block groups whose skillPow is 0.
			rate += info.skillPow;
		}
		return rate;
	}
}
