/*
 * The percentage counterpart of the fixed-value boost, aimed at the diver in targetDiverIndex.
 * Clone runs Load and sets that index. Invoke() rolls skill_rate once per instance, applies HEAL
 * at once and queues a game-start effect followed by a one-second wait. Invoke(int) then scales
 * positive values by skill_parameter percent, but only after a successful roll.
 */
using UnityEngine;
using System.Collections;

public class DiverStatusUp_PercentageValue_Base : OverDiveSkillData, IOverDiveSkillForDiver
{
	public virtual DiverObject.STATUS_TYPE type
	{
		get { return DiverObject.STATUS_TYPE.NONE; }
	}

	private bool isSkillActive = false;
	/// <summary>
	/// Latched by the first Invoke() whatever the roll gives, so each instance rolls at most once.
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
	
	public int targetDiverIndex
	{
		get;
		set;
	}

	public override int hashCode
	{
		get { return (prog_id.GetHashCode() + skill_rate.GetHashCode() + type.GetHashCode() + targetDiverIndex.GetHashCode()).GetHashCode(); }
	}

	protected virtual void Load()
	{
		this.effectPrefab = null;
		this.seName = string.Empty;
	}

	public override OverDiveSkillData Clone(int diverIndex)
	{
		// Fills effectPrefab and seName on this instance before base.Clone produces the copy.
		this.Load();
		DiverStatusUp_PercentageValue_Base obj = base.Clone(diverIndex) as DiverStatusUp_PercentageValue_Base;
		obj.targetDiverIndex = diverIndex;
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
		// Values 0..99 are drawn, so skill_rate 25 succeeds on a quarter of rolls and 100 always
		// succeeds.
		if (activeRate < skill_rate)
		{
			this.isSkillActive = true;

			DiverManager diverManager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
			DiverObject diver = diverManager.Diver(this.targetDiverIndex);
			
			OverDiveSkillEffectData skillEffect = new OverDiveSkillEffectData(OverDiveSkillTiming.GameStart, this.InvokeEffect(diver), -1);
	
			switch (type)
			{
				case DiverObject.STATUS_TYPE.ATTACK:
					skillEffect.sort = 10;
					break;
				case DiverObject.STATUS_TYPE.HEAL:
					// A percentage of the current value, e.g. 800 * (25 / 100) = 200, giving 1000.
					float extraPoint = diver.Healpoint * (skill_parameter / 100.0f);
					diver.Healpoint += extraPoint;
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
		DiverObject diver = diverManager.Diver(this.targetDiverIndex);
		if (diver.Status == DiverObject.STATUS.WEAK) return param;

		int cleanParam = param;

		if (0 < cleanParam && this.isSkillActive)
		{
			// Truncated toward zero: 1234 at 15% is 185.1, kept as 185, so 1419 is returned.
			int spValue = (int)(param * (skill_parameter / 100.0f));
			cleanParam = param + spValue;
		}

		return cleanParam;
	}

	private IEnumerator InvokeEffect(DiverObject diver)
	{
		// Stays null unless a subclass Load supplied a prefab, in which case no sound or effect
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
	
		// An unknown diverId falls back to the localized over_dive_skill_myself menu text.
		return base.ToString().Replace("[DIVERNAME]", (diverData != null) ? diverData.name : SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "over_dive_skill_myself"));
	}
}
