/*
 * A chance-based flat boost tied to one diver, built on OverDiveSkillData. Clone runs Load and
 * stamps the diver index. Invoke() rolls skill_rate once per instance; on success it applies HEAL
 * at once and queues a game-start effect plus a one-second wait. Invoke(int) adds skill_parameter
 * only after that roll succeeded, so Invoke() must run first.
 */
using UnityEngine;
using System.Collections;

public class DiverStatusUp_FixedValue_Base : OverDiveSkillData
{
	public virtual DiverObject.STATUS_TYPE type
	{
		get { return DiverObject.STATUS_TYPE.NONE; }
	}
	
	private bool isSkillActive = false;
	/// <summary>
	/// Set by the first Invoke() whatever the roll gives, so a failed roll is never retried on this
	/// instance.
	/// </summary>
	private bool once = false;

	public virtual GameObject effectPrefab
	{
		get;
		set;
	}
	
	public virtual string seName
	{
		get;
		set;
	}
	
	public int diverIndex;
	

	public override int hashCode
	{
		get { return (prog_id.GetHashCode() + skill_rate.GetHashCode() + type.GetHashCode()).GetHashCode(); }
	}

	protected virtual void Load()
	{
		this.effectPrefab = null;
		this.seName = string.Empty;
	}

	public override OverDiveSkillData Clone(int diverIndex)
	{
		// Runs on this instance before base.Clone, so effectPrefab and seName are already filled
		// when the clone is made.
		this.Load();
		DiverStatusUp_FixedValue_Base obj = base.Clone(diverIndex) as DiverStatusUp_FixedValue_Base;
		DiverStatusUp_FixedValue_Base_ForDiver objFD = obj as DiverStatusUp_FixedValue_Base_ForDiver;

		obj.diverIndex = diverIndex;
		// Only ForDiver subclasses carry targetDiverIndex, and both indices get the same value.
		if (objFD != null)
		{
			objFD.targetDiverIndex = diverIndex;
		}
		return obj;
	}
	
	public override void Overlap(OverDiveSkillData overlap)
	{
		this.skill_parameter += overlap.skill_parameter;
	}

	public override void Invoke()
	{
		if (this.once) return;
		this.once = true;

		int activeRate = UnityEngine.Random.Range(0,100);
		// Range(0,100) yields 0..99, so skill_rate 30 passes on 30 of 100 values and 100 or more
		// always passes.
		if (activeRate < skill_rate)
		{
			this.isSkillActive = true;

			DiverManager diverManager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
			DiverObject diver = diverManager.Diver(this.diverIndex);

			OverDiveSkillEffectData skillEffect = new OverDiveSkillEffectData(OverDiveSkillTiming.GameStart, this.InvokeEffect(diver), -1);

			switch (type)
			{
				case DiverObject.STATUS_TYPE.ATTACK:
					skillEffect.sort = 10;
					break;
				case DiverObject.STATUS_TYPE.HEAL:
					// Flat raise, e.g. 500 + 50 = 550. HealpointTemp is synced and the party total
					// is recomputed.
					diver.Healpoint += skill_parameter;
					diver.HealpointTemp = diver.Healpoint;
					diverManager.CalcPartyHealPoint();
					skillEffect.sort = 20;
					break;
				case DiverObject.STATUS_TYPE.LIFE:
					skillEffect.sort = 30;
					break;
			}
			
			SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(skillEffect);
			
			OverDiveSkillEffectData skillEffectWait = OverDiveSkillEffectData.Wait(OverDiveSkillTiming.GameStart, 1.0f, skillEffect.sort + 1);
			SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(skillEffectWait);
		}
	}

	public override int Invoke(int param)

	{
		DiverManager diverManager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		DiverObject diver = diverManager.Diver(this.diverIndex);
		if (diver.Status == DiverObject.STATUS.WEAK) return param;
		
		int cleanParam = param;

		// Zero or negative input, or a failed roll, passes through unchanged; e.g. 1000 with
		// skill_parameter 200 gives 1200.
		if (0 < cleanParam && this.isSkillActive)
		{
			cleanParam = param + this.skill_parameter;
		}

		return cleanParam;
	}

	private IEnumerator InvokeEffect(DiverObject diver)
	{
		// The base Load leaves effectPrefab null, so without a subclass Load no sound or effect
		// plays.
		if (this.effectPrefab != null)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(this.seName, true);
			NGUITools.AddChild(diver.GetFaceIconObject(), effectPrefab);
		}
		
		yield return null;
	}
	
	public override string ToString()
	{
		DiversData.DiverData diverData = null;
	
		if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(this.diverId))
		{
			diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[this.diverId];
		}
	
		// Falls back to the localized menu message when diverId is not in DiverSets.
		return base.ToString().Replace("[DIVERNAME]", (diverData != null) ? diverData.name : SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "over_dive_skill_myself"));
	}
}
