/*
 * Base for enemy attacks that put divers into a bad status: at attack start it picks targets by
 * diver type, then race, then element, then at random, locks each one and shows a countdown effect
 * on its face icon. Each affected diver is tracked as a BadStatusInfo in badStatusList;
 * UpdateField counts entries down once per call and clears them at zero unless ExpireType is
 * Etarnal, and Cancel clears them all. ClearBadStatus, CountdownStatus and setEffect are virtual
 * hooks, and Restore rebuilds the effects from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class EnemyAttackDiverStatusChange : EnemyAttack, IDiverBadStatus
{
	protected enum SEARCH
	{
		DIVER_TYPE,
		RACE_TYPE,
		ELEM,
		RANDOM
	}

	public enum StatusExpireType
	{
		Turn,
		Etarnal
	}

	protected LazyLoadedGameObject pfEffectGen;
	protected LazyLoadedGameObject pfEffect;

	private DiverObject.DIVER_TYPE targetDiverType = DiverObject.DIVER_TYPE.BALANCE;
	private int targetRaceType;
	private int count;
	private int attackParam = 2;
	private int targetCount = 1;
	private bool ignoreNotApplicableDiver;
	private ELEMENT attackParamElement = ELEMENT.NONE;
	/// <summary>
	/// Indices of divers not yet targeted in the current attack; rebuilt at every start and shrunk
	/// as divers are hit.
	/// </summary>
	private List<int> index;
	protected string applySEName = string.Empty;
	protected string clearSEName = "status_clear";

	public List<EnemyAttackDiverStatusChange.BadStatusInfo> badStatusList = new List<EnemyAttackDiverStatusChange.BadStatusInfo>();

	abstract public GameObject DescriptionObjectPrefab
	{
		get;
	}
	protected StatusExpireType ExpireType
	{
		get;
		set;
	}

	protected void Cancel()
	{
		Cancel(0);
	}

	public override void Cancel(int num)
	{
		bool sePlay = false;
		// Walks backwards because ClearBadStatus removes the entry from badStatusList; the clear
		// sound plays once, and only if there was an entry.
		for(int i=badStatusList.Count-1;0<=i;--i) {
			this.ClearBadStatus(badStatusList[i]);
			sePlay = true;
		}
		if (sePlay) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(this.clearSEName, true);
		}
	}

	virtual protected void ClearBadStatus(BadStatusInfo info) {
		DiverManager mgr = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		DiverObject  diver = mgr.Diver(info.diver_index);
		// Undoes setEffect: the diver goes from LOCK back to ACTIVE and its effect object is
		// destroyed.
		diver.Status = DiverObject.STATUS.ACTIVE;		
		if(diver.StatusEffect != null) {
			UnityEngine.Object.Destroy(diver.StatusEffect);
			diver.StatusEffect = null;
			diver.SetStatusClearEffect();
		}
		badStatusList.Remove(info);
	}

	public override bool UpdateField()
	{
		if(ExpireType == StatusExpireType.Etarnal) {
			return false;
		}
		for(int i = badStatusList.Count-1; 0 <= i; --i) {
			var info = badStatusList[i];
			// Decrements before testing: an entry with count 2 is left with 1 on the first call
			// and goes to CountdownStatus, and is cleared on the second.
			if(--info.count <= 0) {
				ClearBadStatus(badStatusList[i]);
			}
			else {
				CountdownStatus(badStatusList[i]);
			}
		}

		return false;
	}

	virtual protected void CountdownStatus(BadStatusInfo info) {
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// targetCount, targetDiverType and the ignore flag reset on every call, while attackParam
		// keeps its previous value (initially 2) when param is 0 or less, and targetRaceType keeps
		// its previous value when race_type is absent.
		targetCount = 1;
		targetDiverType  = DiverObject.DIVER_TYPE.NONE;
		ignoreNotApplicableDiver  = false;

		if (param > 0) {
			attackParam = param; // 効果値
		}
		if (param_str != null) {
			string param_diver_type = StringParser.Parse(param_str, "type");
			if (param_diver_type != null) {
				targetDiverType = StringParser.String2DiverType(param_diver_type, DiverObject.DIVER_TYPE.NONE);
			}
			string param_target_count = StringParser.Parse(param_str, "tgt_count");
			if (param_target_count != null) {
				int value;
				if(int.TryParse(param_target_count, out value)) {
					targetCount = value;
				}
			}
			string param_race_type = StringParser.Parse(param_str, "race_type");
			if (param_race_type != null) {
				targetRaceType = StringParser.String2Int(param_race_type);
			}
		}
		string temp = StringParser.Parse(param_str, "ignoreNotApplicableDiver");
		if(temp != null) {
			bool.TryParse(temp, out ignoreNotApplicableDiver);
		}
		attackParamElement = elem;
	}


	public override void SetEnemyAttackStart()
	{
		// 対象をしらべる
		count = 0;
		// count is reset only here, so it accumulates across the search passes below.
		index = new List<int>();
		for(int i=0; i<SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDiverNum(); ++i) {
			index.Add(i);
		}
		// Each later pass runs only while fewer than targetCount divers were counted; divers hit
		// earlier were removed from index. With targetCount 2 and one diver-type match, the race
		// pass looks for one more among the rest.
		bool ret = SetBadStatus(SEARCH.DIVER_TYPE);
		if(!ret) {
			ret |= SetBadStatus(SEARCH.RACE_TYPE);
		}
		if(!ret) {
			ret |= SetBadStatus(SEARCH.ELEM);
		}
		if(!ret) {
			ret = SetBadStatus(SEARCH.RANDOM);
		}

		if(0 < count) {
			PlayApplySE();
		}
	}

	private void PlayApplySE()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(this.applySEName, true);
	}


	// 条件にあうか調べる。
	private bool SetBadStatus(SEARCH search_type)
	{
		DiverManager diver_mgr = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
    
		// ダイバーのシャッフル
		for(int i=index.Count-1; 0<i; --i) {
			int j = UnityEngine.Random.Range(0, i);
			int tmp = index[i];
			index[i] = index[j];
			index[j] = tmp;
		}

		for(int i=index.Count-1; 0<=i; --i) {
			int idx = index[i];
			DiverObject diver = diver_mgr.Diver(idx);
			// Divers in any other status, such as the LOCK set by setEffect, are skipped.
			if(diver.Status == DiverObject.STATUS.ACTIVE) {
				bool check = false;
            
				switch(search_type) {
				case SEARCH.DIVER_TYPE:
					if(diver.DiverType == targetDiverType) {
						check = true;
					}
					break;
				case SEARCH.RACE_TYPE:
					if(diver.raceType == targetRaceType) {
						check = true;
					}
					break;
				case SEARCH.ELEM:
					if(diver.Element == attackParamElement || attackParamElement == ELEMENT.ANY) {
						check = true;
					}
					break;
				case SEARCH.RANDOM:
					check = true;
					break;
				}

				if(check) {
					// In the random pass with ignoreNotApplicableDiver set, the diver is counted
					// but gets no status and stays in index.
					if(ignoreNotApplicableDiver && search_type == SEARCH.RANDOM) {
						// ダイバー不成立の場合はスキップ
						++count;
					}
					else {
						// A matching guard skill blocks the status and shows a shield instead, but
						// the diver still counts toward targetCount and leaves index.
						var guard = SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.FirstOrDefaultWithProbability<GuardEnemyAttack_StatusBase>(x => x.targetDiverIndex == idx && x.Invoke((int)attackType) == 1);
						// ガードスキルで絶対防げるか判定
						if(guard != null) {
							var pos = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(idx).GetFacePosition();
							SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.ODSKILL_DIVER_SHIELD, pos, ELEMENT.WHITE);
						}
						else {
							BadStatusInfo info = new BadStatusInfo();
							info.diver_index = idx;
							info.count = attackParam;
							badStatusList.Add(info);
							setEffect(diver, info);
						}
						++count;    
						index.RemoveAt(i);
						if(targetCount <= count) {
							break;
						}
					}
				}
			}
		}

		return targetCount <= count;
	}

	override public void Restore()
	{
		DiverManager mgr = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		// Re-applies the effect and LOCK for every entry, labelled with its current count.
		foreach(var info in badStatusList) {
			DiverObject  diver = mgr.Diver(info.diver_index);

			setEffect(diver, info);
		}
	}

	virtual protected void setEffect(DiverObject diver, BadStatusInfo info)
	{
		GameObject diverFace = diver.GetFaceIconObject();

		GameObject effect = NGUITools.AddChild(diverFace, (GameObject)pfEffect);

		// The Smork and Hart children of the new instance take the layers of the same children in
		// the prefab.
		GameObject targetSmork = pfEffect.GameObject.transform.Find("01_Smork").gameObject;
		GameObject smork = effect.transform.Find("01_Smork").gameObject;
		if(smork) {
			MenuUtil.SetLayer(smork, targetSmork.layer);
		}

		GameObject targetHart = pfEffect.GameObject.transform.Find("02_Hart").gameObject;
		GameObject hart = effect.transform.Find("02_Hart").gameObject;
		if(hart) {
			MenuUtil.SetLayer(hart, targetHart.layer);
		}	

		MenuUtil.LabelText(effect, "03_chain/count_label", info.count.ToString(), false);

		// Kept on the diver so ClearBadStatus can destroy it.
		diver.StatusEffect = effect;

		diver.Status = DiverObject.STATUS.LOCK;

		//共通
		NGUITools.AddChild(diverFace,	(GameObject)this.pfEffectGen);
	}
	public bool IsActive(int diverIndex)
	{
		// An entry whose count has reached 0 or less is not active even while still listed.
		return badStatusList.Any((b) => b.diver_index == diverIndex && 0 < b.count);
	}

	public class BadStatusInfo
	{
		public BadStatusInfo()
		{
		}

		public BadStatusInfo(BadStatusInfo info)
		{
			this.diver_index = info.diver_index;
			this.count = info.count;
		}

		public int diver_index;
		public int count;
	}
}
