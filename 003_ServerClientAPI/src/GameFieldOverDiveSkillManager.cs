/*
 * Builds a per-battle list of released overdive skills from every diver and merges entries that
 * share a hash code. It runs the skills matching a type and filter, summing their bonuses. A
 * separate list of effect entries is kept ordered by sort number; a timing's entries are started
 * as coroutines, waiting only on Wait-type ones, and are then removed. Initialize fills the skill
 * list only and does not touch the effect list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// OverDiveSkillの管理.
/// </summary>
public class GameFieldOverDiveSkillManager : GameFieldManager<GameFieldOverDiveSkillManager>
{
	#region members
	/// <summary>
	/// OverDiveSkillDataのリスト.
	/// </summary>
	public List<OverDiveSkillData> overDiveSkillList = new List<OverDiveSkillData>();

	/// <summary>
	/// Kept ordered by sort; entries leave only when their timing is played.
	/// </summary>
	public List<OverDiveSkillEffectData> overDiveSkillEffectList = new List<OverDiveSkillEffectData>();
	#endregion

	#region interface
	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="diverList">ダイバーのリスト.</param>
	public void Initialize(List<DiverObject> diverList)
	{
		// Clears the skill list so re-initializing does not stack skills from an earlier battle.
		overDiveSkillList.Clear();

		foreach (DiverObject diver in diverList)
		{
			if (!diver.OverdiveSkill.IsNullOrEmpty())
			{
				// Only entries marked skill_released are registered, for both normal and custom
				// skills.
				foreach (DiversData.JSON_OverDiveSkill skill in diver.OverdiveSkill.Where(x => x.skill_released))
				{
					RegisterOverDiveSkill(skill.skill_id, diver.Index, diver.DiverID);
				}
			}

			if (!diver.CustomOverdiveSkill.IsNullOrEmpty())
			{
				foreach (DiversData.JSON_CustomOverDiveSkill skill in diver.CustomOverdiveSkill.Where(x => x.skill_released))
				{
					RegisterOverDiveSkill(skill.skill_id, diver.Index, diver.DiverID, skill.custom_skill_inventory_id);
				}
			}
		}
	}

	/// <summary>
	/// 才能スキルを登録する.
	/// </summary>
	/// <param name="skillId">才能スキルのID.</param>
	/// <param name="diverIndex">ダイバーのインデックス.</param>
	/// <param name="diverId">ダイバーID.</param>
	/// <param name="skillInventoryID">才能スキルのインベントリーID.</param>
	private void RegisterOverDiveSkill(int skillId, int diverIndex, int diverId, int skillInventoryID = 0)
	{
		// This local is the master dictionary on RootController; the manager's own list is reached
		// through this.
		var overDiveSkillList = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		if (!overDiveSkillList.ContainsKey(skillId))
		{
			// An unknown id is logged and skipped, leaving the list unchanged.
			Debug.LogErrorFormat(this, "GameFieldOverDiveSkillManager: no diver skill found. id = {0}", skillId);
			return;
		}

		//	才能スキルを生成.
		//	本来不要なclone処理を追加しないと、同じダイバー同士で差分パラメータを共有してしまう.
		var odSkillForReg = overDiveSkillList[skillId].Clone(diverIndex);
		odSkillForReg.diverId = diverId; // ダイバーIDを設定

		//	カスタム才能の場合はidを上書きする.
		if (0 < skillInventoryID)
		{
			// Only a positive inventory id overrides; the default 0 keeps the cloned value.
			odSkillForReg.inventory_id = skillInventoryID;
		}

		// An entry with an equal hashCode absorbs the new copy through Overlap instead of being
		// added a second time.
		var savedOdSkill = this.overDiveSkillList.Find(x => x.hashCode == odSkillForReg.hashCode);

		if (savedOdSkill != null)
		{
			savedOdSkill.Overlap(odSkillForReg);
		} else
		{
			this.overDiveSkillList.Add(odSkillForReg);
		}
	}

	/// <summary>
	/// OverDiveSkillを実行する.
	/// </summary>
	/// <param name="param">効果を発揮するパラメータ. 例: 何コンボ以上なら効果を発揮する場合、param=コンボ数.</param>
	public int Invoke<T>(int param = 0) where T : OverDiveSkillData
	{
		// Runs every skill of type T.
		return Invoke<T>(_ => true, param);
	}

	/// <summary>
	/// OverDiveSkillを実行する.
	/// </summary>
	/// <param name="timing">オーバーダイブスキルのタイミング.</param>
	/// <param name="param">効果を発揮するパラメータ. 例: 何コンボ以上なら効果を発揮する場合、param=コンボ数.</param>
	public int Invoke<T>(OverDiveSkillTiming timing, int param = 0) where T : OverDiveSkillData
	{
		// Runs skills of type T whose skill_action equals the given timing.
		return Invoke<T>(x => x.skill_action == timing, param);
	}

	/// <summary>
	/// OverDiveSkillを実行する.
	/// </summary>
	/// <param name="predicate">Skillの条件.</param>
	/// <param name="param">効果を発揮するパラメータ. 例: 何コンボ以上なら効果を発揮する場合、param=コンボ数.</param>
	public int Invoke<T>(Func<T, bool> predicate, int param = 0) where T : OverDiveSkillData
	{
		// OfType<T> picks the entries assignable to T before the predicate is applied.
		return Invoke<T>(overDiveSkillList.OfType<T>().Where(predicate), param);
	}

	/// <summary>
	/// OverDiveSkillを実行する.
	/// </summary>
	/// <param name="skills">OverDiveSkillのリスト.</param>
	/// <param name="param">効果を発揮するパラメータ. 例: 何コンボ以上なら効果を発揮する場合、param=コンボ数.</param>
	private int Invoke<T>(IEnumerable<T> skills, int param = 0) where T : OverDiveSkillData
	{
		// Calls each skill's shared Invoke(), then its own Invoke(param), and sums the results; no
		// matches gives 0.
		int bounus = 0;
		foreach (T skill in skills)
		{
			//共通のInvoke処理. 
			skill.Invoke();
			//スキル自体が持っているInvoke処理.
			bounus += skill.Invoke(param);
		}
		return bounus;
	}
	#endregion

	/// <summary>
	/// 指定条件で確率付きOverDiveSkillを取得する.
	/// </summary>
	/// <param name="predicate">Skillの条件.</param>
	public T FirstOrDefaultWithProbability<T>(Func<T, bool> predicate) where T : OverDiveSkillData
	{
		// randomValue draws again for every candidate, so a skill with skill_rate 30 passes on
		// draws 0–29 (30%). A rate of 100 or more always passes and 0 never does.
		return SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.overDiveSkillList.OfType<T>().Where(predicate).FirstOrDefault(x => randomValue < x.skill_rate);
	}

	/// <summary>
	/// 指定条件で確率なしOverDiveSkillを取得する.
	/// </summary>
	/// <param name="predicate">Skillの条件.</param>
	public T FirstOrDefaultWithNoProbability<T>(Func<T, bool> predicate) where T : OverDiveSkillData
	{
		return SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.overDiveSkillList.OfType<T>().Where(predicate).FirstOrDefault();
	}


	/// <summary>
	/// 現在の抽選値(パーセント).
	/// </summary>
	public int randomValue
	{
		// The integer overload of Random.Range excludes the maximum, giving 0 to 99.
		get
		{
			//0〜99までの乱数
			return UnityEngine.Random.Range(0, 100);
		}
	}

	public void RegisterOverDiveSkillEffect(OverDiveSkillEffectData data)
	{
		
		// The query is deferred and is counted before the Add runs.
		var effect = overDiveSkillEffectList
				.Where(d => d.sort == data.sort);
		//同じソートナンバーは登録を拒否
		if (data.sameSortNumberUnregister)
		{
			// With sameSortNumberUnregister set, the entry is added only if no existing entry has
			// its sort number; otherwise duplicates are allowed.
			if (effect.Count() == 0)
			{
				overDiveSkillEffectList.Add(data);
			}
		}
		else
		{
			overDiveSkillEffectList.Add(data);
		}
		
		
		//ソートして並び変えておく
		overDiveSkillEffectList = overDiveSkillEffectList.OrderBy(d => d.sort).ToList();
	}


	public void InvokeEffect(OverDiveSkillTiming timing)
	{
		// Started by name, so StopCoroutine with the same string can halt it.
		StartCoroutine("StartInvokeEffect", timing);
	}

	private IEnumerator StartInvokeEffect(OverDiveSkillTiming timing)
	{
		// A snapshot lets the effect list change while effects play without breaking the loop.
		var filterList = overDiveSkillEffectList.Where(x => x.timing == timing).ToList();
		
		foreach (var list  in filterList)
		{
			var coroutine = StartCoroutine(list.action);
			if (list.type == OverDiveSkillEffectType.Wait)
			{
				// Wait-type entries block the next entry; all other entries run alongside it.
				yield return coroutine;
			}
		}
		
		// Removes every entry with this timing, including any added with the same timing during
		// playback.
		overDiveSkillEffectList.RemoveAll(x => x.timing == timing);
	}
	#region GameFieldParam virtual functions.
	/// <summary>
	///	データの復元.
	/// </summary>
	/// <param name="data">プレイデータ.</param>
	public override void OnRestoreData(PlayData data)
	{
	}

	/// <summary>
	/// データの保存.
	/// </summary>
	/// <param name="data">プレイデータ.</param>
	public override void OnWriteData(PlayData data)
	{
	}
	#endregion

	/// <summary>
	/// ポップアップし表示するテキスト(ダイバースキル名の羅列)を取得する.
	/// </summary>
	public string GetPopupText()
	{
		// Lists skills by id, each line being "・" + ToString(0) + a newline. Aggregate has no
		// seed, so an empty list throws InvalidOperationException.
		return overDiveSkillList.OrderBy(s => s.id).Select(s => "・" + s.ToString(0) + "\n").Aggregate((s1, s2) => s1 + s2);
	}
}
