using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 探求者(パーティ)の管理
/// Holds the party's divers, built from the chosen party and the friend, and the party's shared
/// life, heal and charge totals.
/// </summary>
public class DiverManager
{
	/// <summary>
	/// States laid on the whole party.
	/// </summary>
	public enum PlayerCondition
	{
		SealGoddess,
	}

	public enum EFFECT
	{
		STATUS_CLEAR,
	}

	public enum eDiverPosition
	{
		LEADER = 0,
	}

	private List<DiverObject> divers = new List<DiverObject>();
	private List<PlayerCondition> conditions = new List<PlayerCondition>();
	private Dictionary<EFFECT, GameObject> effects = new Dictionary<EFFECT, GameObject>();
	private float attackRate = 1.0f;

	public int Hitpoint;
	public int MaxHitpoint;
	/// <summary>
	/// The life the gauge shows; update moves it toward Hitpoint.
	/// </summary>
	public int DispHitpoint;
	/// <summary>
	/// The party's heal power, the sum of its divers'.
	/// </summary>
	public int Healpoint;
	public CheckedLong HealPointEstimate;

	public CheckedLong ChargePoint;
	public CheckedLong ChargePointSub;
	public CheckedLong ChargePointCombo;
	public CheckedLong ChargePointComboSub;

	//---------------------
	// パーティ
	//---------------------
	/// <summary>
	/// Makes the party: the chosen divers, leader first, then the helper's diver (the briefing's
	/// choice among the cooperators).
	/// </summary>
	public void CreateDiversList()
	{
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		List<SaveData.DiverInfo> infos = new List<SaveData.DiverInfo>();
		List<DiverObject.TYPE> types = new List<DiverObject.TYPE>();
		foreach(int index in (gp.divers ?? new List<int>()))
		{
			SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(index);
			if(info != null)
			{
				types.Add(infos.Count == 0 ? DiverObject.TYPE.LEADER : DiverObject.TYPE.MEMBER);
				infos.Add(info);
			}
		}
		if(0 <= gp.friendIndex && gp.friendIndex < SaveData.Data.cooperatorList.Count)
		{
			infos.Add(SaveData.GetFriendInfoToDiverInfo(SaveData.GetCooperatorIndex(gp.friendIndex)));
			types.Add(DiverObject.TYPE.FRIEND);
		}

		divers.Clear();
		MaxHitpoint = 0;
		for(int i = 0; i < infos.Count; i++)
		{
			SaveData.DiverInfo info = infos[i];
			DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];
			DiverObject diver = new GameObject("diver_" + i).AddComponent<DiverObject>();
			ELEMENT sub = (0 <= data.attribution_sub) ? (ELEMENT)data.attribution_sub : ELEMENT.NONE;
			diver.CreateDiverIcon(i, i, types[i], data.race_id, (ELEMENT)data.attribution, sub, data.rarity, info.DiverID, data.image_id,
				info.Level, info.SkillLevel, data.skill_id, data.skill_id_auto, info.atk, info.heal, info.overlap_count, 0);
			diver.DiverType = (DiverObject.DIVER_TYPE)data.type;
			diver.Hitpoint = info.hp;
			diver.OverdiveSkill = info.overDiveSkill;
			diver.CustomOverdiveSkill = info.customOverDiveSkill;
			divers.Add(diver);
			MaxHitpoint += info.hp;
		}
		Hitpoint = DispHitpoint = MaxHitpoint;
		CalcPartyHealPoint();
	}

	public List<DiverObject> GetDivers()
	{
		return divers;
	}

	public int GetDiverNum()
	{
		return divers.Count;
	}

	public DiverObject Diver(int index)
	{
		return divers[index];
	}

	public DiverObject DiverLeader()
	{
		return divers[(int)eDiverPosition.LEADER];
	}

	public int DiverIndex(DiverObject diver)
	{
		return divers.IndexOf(diver);
	}

	/// <summary>
	/// Indexes of the divers whose main (main) or sub (sub) element is elem.
	/// </summary>
	public void GetDiversIndex(ELEMENT elem, ref List<int> main, ref List<int> sub)
	{
		for(int i = 0; i < divers.Count; i++)
		{
			if(divers[i].Element == elem)
			{
				main.Add(i);
			}
			if(divers[i].ElementSub == elem)
			{
				sub.Add(i);
			}
		}
	}

	public void GetDiversIndexAll(ref List<int> main)
	{
		for(int i = 0; i < divers.Count; i++)
		{
			main.Add(i);
		}
	}

	/// <summary>
	/// Up to count divers that match the type, race and element asked for (NONE, 0 and NONE
	/// match any), picked at random. Unless ignoreNotApplicable, any diver fills the count.
	/// </summary>
	public List<DiverObject> GetDiverListConditional(int count, DiverObject.DIVER_TYPE type, int raceType, ELEMENT elem, bool ignoreNotApplicable)
	{
		List<DiverObject> active = divers.Where(d => d.Status != DiverObject.STATUS.EXCLUDE).OrderBy(d => Random.value).ToList();
		List<DiverObject> match = active.Where(d =>
			(type == DiverObject.DIVER_TYPE.NONE || d.DiverType == type) &&
			(raceType == 0 || d.raceType == raceType) &&
			(elem == ELEMENT.NONE || d.Element == elem)).ToList();
		if(!ignoreNotApplicable)
		{
			match.AddRange(active.Except(match));
		}
		return match.Take(count).ToList();
	}

	public List<DiverObject> GetDiverObjectListHasAutoExecSkill()
	{
		return divers.Where(d => d.skill != null && d.skill.autoExec_GameStart && !d.autoExecGameStartSkillUsed && d.IsStatusActive()).ToList();
	}

	/// <summary>
	/// The diver whose skill the player started, if any.
	/// </summary>
	public DiverObject CheckDiversSkillStarted()
	{
		return divers.FirstOrDefault(d => d.SkillStarted());
	}

	public bool CheckDiversAlive()
	{
		return 0 < Hitpoint;
	}

	//---------------------
	// 状態
	//---------------------
	public void SetSkillAtk(bool sw)
	{
		SetDiversLockAll(sw);
	}

	public void SetDiversLockAll(bool sw)
	{
		foreach(DiverObject d in divers)
		{
			d.SetLock(sw);
		}
	}

	public void SetDiversDisableAll()
	{
		SetDiversLockAll(true);
		ClearDiversActiveElement();
	}

	public void AddPlayerCondition(PlayerCondition condition)
	{
		if(!conditions.Contains(condition))
		{
			conditions.Add(condition);
		}
	}

	public void RemovePlayerCondition(PlayerCondition condition)
	{
		conditions.Remove(condition);
	}

	public bool IsCondition(PlayerCondition condition)
	{
		return conditions.Contains(condition);
	}

	public GameObject GetEffect(EFFECT effect)
	{
		GameObject obj;
		if(!effects.TryGetValue(effect, out obj) || obj == null)
		{
			obj = Resources.Load("chara/st_clear") as GameObject;
			effects[effect] = obj;
		}
		return obj;
	}

	public void ResetCurrentTurnInSkillUsed()
	{
		foreach(DiverObject d in divers)
		{
			d.ResetCurrentTurnInSkillUsed();
		}
	}

	public void ClearPoison()
	{
		foreach(DiverObject d in divers)
		{
			d.poisonTurnLeft = 0;
			d.poisonDmg = 0;
			d.poisonRate = 0;
		}
	}

	public void AddDiverSkillGauge(int gauge)
	{
		foreach(DiverObject d in divers)
		{
			if(d.IsStatusActive())
			{
				d.AddSkillGauge(gauge);
			}
		}
	}

	//---------------------
	// ライフ
	//---------------------
	/// <summary>
	/// Heals the party by point, up to its full life. bEffect plays the heal sound.
	/// </summary>
	public void SetHealPoint(CheckedLong point, bool bEffect = true)
	{
		if(point <= 0L)
		{
			return;
		}
		Hitpoint = (int)System.Math.Min((long)MaxHitpoint, Hitpoint + (long)point);
		if(bEffect)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Heal", true);
		}
	}

	/// <summary>
	/// The party takes point damage of elem, and the life gauge shakes.
	/// </summary>
	public void SetDamagePoint(int point, ELEMENT elem)
	{
		SetDamageWithoutEffect(point, elem);
		GameObject gauge = lifeGauge();
		if(gauge != null && gauge.GetComponent<Animator>() != null)
		{
			MenuUtil.SetTrigger(gauge, null, "damage");
		}
	}

	public void SetDamageWithoutEffect(int point, ELEMENT elem)
	{
		Hitpoint = Mathf.Clamp(Hitpoint - point, 0, MaxHitpoint);
	}

	/// <summary>
	/// The divers' guard skills cut the hit in turn.
	/// </summary>
	public int Guard(int point, ELEMENT elem)
	{
		foreach(DiverObject d in divers)
		{
			if(d.skill != null)
			{
				point = d.skill.Guard(elem, point);
			}
		}
		return point;
	}

	/// <summary>
	/// The divers' counter skills strike back with what they took.
	/// </summary>
	public void Counter()
	{
		foreach(DiverObject d in divers)
		{
			if(d.skill == null)
			{
				continue;
			}
			ELEMENT elem = ELEMENT.NONE;
			int dmg = 0;
			if(d.skill.Counter(ref elem, ref dmg))
			{
				SingletonMonoBehaviour<GameSystem>.Instance.field.CounterAttack(elem, dmg);
			}
		}
	}

	public void CalcPartyHealPoint()
	{
		Healpoint = (int)divers.Sum(d => d.Healpoint);
	}

	//---------------------
	// 攻撃力
	//---------------------
	public void CalcPartyAttackPower()
	{
		foreach(DiverObject d in divers)
		{
			d.AttackPower = d.AttackPowerBase * attackRate;
		}
	}

	/// <summary>
	/// Raises every diver's attack by rate.
	/// </summary>
	public void SetAttackPower(float rate)
	{
		attackRate = rate;
		CalcPartyAttackPower();
	}

	public void ResetAttackPower()
	{
		attackRate = 1.0f;
		CalcPartyAttackPower();
	}

	//---------------------
	// チャージ
	//---------------------
	public void ClearChargePoint()
	{
		ChargePoint = 0;
		ChargePointSub = 0;
		ChargePointCombo = 0;
		ChargePointComboSub = 0;
		foreach(DiverObject d in divers)
		{
			d.ChargePoint = 0;
			d.ChargePointSub = 0;
			d.ChargePointCombo = 0;
			d.ChargePointComboSub = 0;
			d.ChargePointTotalElement = 0;
			d.ChargePointTotalElementSub = 0;
		}
	}

	/// <summary>
	/// Clears the previews of the pending chain; bUpdate redraws the skill gauges.
	/// </summary>
	public void ClearChargePointEstimate(bool bUpdate)
	{
		foreach(DiverObject d in divers)
		{
			d.ChargePointEstimate = 0;
			d.ChargeGemEstimate = 0;
			if(bUpdate)
			{
				d.UpdateGauge();
			}
		}
	}

	//---------------------
	// 属性の強調
	//---------------------
	/// <summary>
	/// Lights the divers whose main or sub element is elem; NONE lights none.
	/// </summary>
	public void SetDiversActiveElement(ELEMENT elem)
	{
		foreach(DiverObject d in divers)
		{
			if(d.FaceIcon == null)
			{
				continue;
			}
			d.FaceIcon.GemCharge(elem != ELEMENT.NONE && d.Element == elem);
			d.FaceIcon.GemChargeSub(elem != ELEMENT.NONE && d.ElementSub == elem);
		}
	}

	public void BeginDiversActiveElement()
	{
		SetDiversActiveElement(ELEMENT.NONE);
	}

	public void EndDiversActiveElement()
	{
		foreach(DiverObject d in divers)
		{
			if(d.FaceIcon != null)
			{
				d.FaceIcon.Attack(false);
			}
		}
	}

	/// <summary>
	/// Lights the diver whose skill is running.
	/// </summary>
	public void SetDiverSkillActiveElement(int index)
	{
		if(0 <= index && index < divers.Count && divers[index].FaceIcon != null)
		{
			divers[index].FaceIcon.Attack(true);
		}
	}

	public void ClearDiversActiveElement()
	{
		SetDiversActiveElement(ELEMENT.NONE);
	}

	/// <summary>
	/// Lights the divers of the chain being drawn.
	/// </summary>
	public void UpdateDiversActiveElement()
	{
		List<BlockObject> selList = SingletonMonoBehaviour<GameSystem>.Instance.field.selList;
		BlockObject first = selList.FirstOrDefault(b => b.getElement() != ELEMENT.MULTI);
		SetDiversActiveElement(first != null ? first.getElement() : ELEMENT.NONE);
	}

	//---------------------
	// 更新
	//---------------------
	/// <summary>
	/// Moves the shown life a step toward the real one, on the life gauge.
	/// </summary>
	public void update()
	{
		if(DispHitpoint == Hitpoint)
		{
			return;
		}
		int diff = Hitpoint - DispHitpoint;
		int step = diff / 8;
		if(step == 0)
		{
			step = (diff > 0) ? 1 : -1;
		}
		DispHitpoint += step;
		MenuUtil.LabelText(lifeGauge(), "hp_value", string.Format("{0}/{1}", DispHitpoint, MaxHitpoint));
	}

	private GameObject lifeGauge()
	{
		GameObject panel = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom;
		Transform gauge = (panel != null) ? panel.transform.Find("life_guage") : null;
		return (gauge != null) ? gauge.gameObject : null;
	}
}
