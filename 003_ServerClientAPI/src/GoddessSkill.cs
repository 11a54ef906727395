using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 女神スキルの基本
/// A goddess's skill on the field. Create makes the subclass the skill data names (prog_id) and
/// gives it its data; the field then activates it after the divers' or the enemies' turn, as
/// skillActivateOrder says.
/// </summary>
public class GoddessSkill
{
	public enum SKILL
	{
		NONE,
		ADD_ATK,
		ATK_ANY_BLOCK,
		ATK_RATE_UP,
		CHARGE_SKILL,
		CHARGE_SKILL_ALL,
		DAMAGE_CUT,
		DREAM_MASTERS_SCORE_UP,
		ENEMY_TURN_STOP,
		GENERATE_GEM,
		HEAL_HP,
		HEAL_HP_RANDOM,
	}

	public enum ACTIVATE_ORDER
	{
		DIVER_AFTER,
		ENEMY_AFTER,
	}

	/// <summary>
	/// The skills by their program name in the goddess skill data.
	/// </summary>
	private static readonly Dictionary<string, System.Func<GoddessSkill>> skillTable = new Dictionary<string, System.Func<GoddessSkill>>
	{
		{ "addAttack", () => new AddAttack() },
		{ "attackAnyBlock", () => new AttackAnyBlock() },
		{ "attackRateUp", () => new AttackRateUp() },
		{ "chargeSkill", () => new ChargeSkill() },
		{ "chargeSkillAll", () => new ChargeSkillAll() },
		{ "damageCut", () => new DamageCut() },
		{ "dreamMastersScoreUp", () => new DreamMastersScoreUp() },
		{ "enemyTurnStop", () => new EnemyTurnStop() },
		{ "generateGem", () => new GenerateGem() },
		{ "generatePowerGem", () => new GeneratePowerGem() },
		{ "healHP", () => new HealHP() },
		{ "healHPRandom", () => new HealHPRandom() },
		{ "randomSkill", () => new RandomSkill() },
	};

	protected SKILL type = SKILL.NONE;
	protected ACTIVATE_ORDER skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
	protected GoddessesData.GoddessSkillData skillData;
	protected string skillName;
	/// <summary>
	/// Set by a skill whose effect lasts once applied, until InActivate clears it.
	/// </summary>
	protected bool skillOneShot = false;
	/// <summary>
	/// The skill had its go this turn.
	/// </summary>
	public bool skillActivateOneTurn = false;

	private bool skillStarted = false;
	private GoddessesData.GoddessData goddessData;

	//---------------------
	// 生成
	//---------------------
	/// <summary>
	/// The skill of the goddess the player set (none set uses goddess 99).
	/// </summary>
	public static GoddessSkill Create()
	{
		return Create(currentGoddess().skill_id, true);
	}

	/// <summary>
	/// The skill with the id in the goddess skill data. bOwner marks the set goddess's own skill,
	/// which shows her cut-in and speaks with her voice, rather than one another skill holds. An
	/// unknown id or name gives a skill that does nothing.
	/// </summary>
	public static GoddessSkill Create(int skillId, bool bOwner)
	{
		GoddessesData.GoddessSkillData data = null;
		SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessSkillSets.TryGetValue(skillId, out data);
		System.Func<GoddessSkill> make = null;
		GoddessSkill skill = (data != null && data.prog_id != null && skillTable.TryGetValue(data.prog_id, out make)) ? make() : new GoddessSkill();
		skill.skillData = data;
		if(bOwner)
		{
			skill.goddessData = currentGoddess();
		}
		if(data != null)
		{
			skill.Start();
			skill.SetupData();
		}
		return skill;
	}

	private static GoddessesData.GoddessData currentGoddess()
	{
		Dictionary<int, GoddessesData.GoddessData> sets = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets;
		return sets[(SaveData.Data.setGoddess == 0) ? 99 : SaveData.Data.setGoddess];
	}

	//---------------------
	// スキルごと
	//---------------------
	/// <summary>
	/// Loads what the skill shows; once, when it is made.
	/// </summary>
	protected virtual void Start()
	{
	}

	protected virtual void SetupData()
	{
		skillName = skillData.skill_name;
	}

	protected virtual void Activate()
	{
	}

	/// <summary>
	/// Takes back what the skill did, when the goddess leaves.
	/// </summary>
	public virtual void InActivate()
	{
	}

	/// <summary>
	/// A goddess turn went by without the skill's cut-in.
	/// </summary>
	public virtual void NotCutinTurnActivate()
	{
	}

	/// <summary>
	/// True when the skill works on the divers' state, and so lasts while the goddess stays.
	/// </summary>
	public virtual bool IsSkillDiverStatus()
	{
		return false;
	}

	/// <summary>
	/// True when the skill still goes once every enemy is beaten.
	/// </summary>
	protected virtual bool InvokeWhenEnemyAnnihilate()
	{
		return true;
	}

	public virtual void Write(PlayData._GODDESS_INFO info)
	{
		info.skillStarted = skillStarted;
		info.skillOneShot = skillOneShot;
	}

	public virtual void Restore(PlayData._GODDESS_INFO info)
	{
		skillStarted = info.skillStarted;
		skillOneShot = info.skillOneShot;
	}

	//---------------------
	// 発動
	//---------------------
	public void ActivateDiverAfter()
	{
		Activate();
	}

	public void ActivateEnemyAfter()
	{
		Activate();
	}

	public bool IsSkillDiverAfter()
	{
		return skillActivateOrder == ACTIVATE_ORDER.DIVER_AFTER;
	}

	public bool IsSkillEnemyAfter()
	{
		return skillActivateOrder == ACTIVATE_ORDER.ENEMY_AFTER;
	}

	public bool IsCheckEnemyAlive()
	{
		return InvokeWhenEnemyAnnihilate() || SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.CheckEnemyAlive();
	}

	public void SetSkillStart(bool sw)
	{
		skillStarted = sw;
	}

	public bool IsSkillStarted()
	{
		return skillStarted;
	}

	public bool IsSkillOneShot()
	{
		return skillOneShot;
	}

	/// <summary>
	/// Notice that the enemy at target_index was beaten; no skill here keeps anything per enemy.
	/// </summary>
	public void EnemyDead(int target_index)
	{
	}

	/// <summary>
	/// This skill as T, or null when it is another.
	/// </summary>
	public T ToBehave<T>() where T : GoddessSkill
	{
		return this as T;
	}

	//---------------------
	// 参照
	//---------------------
	public SKILL Skill
	{
		get { return type; }
	}

	/// <summary>
	/// A skill is set, so the goddess can come.
	/// </summary>
	public bool SkillActive
	{
		get { return skillData != null; }
	}

	public float GetRate()
	{
		return (skillData != null) ? skillData.rate : 1.0f;
	}

	public ELEMENT GetAttackElement()
	{
		return GameFieldDamageManager.GetCurrentGoddessElement();
	}

	/// <summary>
	/// The goddess's own attack: the party's attack times the skill rate.
	/// </summary>
	public int GetAttackPoint()
	{
		float attack = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers().Sum(d => d.AttackPower);
		return (int)(attack * GetRate());
	}

	//---------------------
	// 演出
	//---------------------
	public void CutIn_Attack()
	{
		Texture face = (goddessData != null) ? Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture("god_" + goddessData.image_id) : null;
		SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartGoddessSkillCutIn(face, skillName);
	}

	/// <summary>
	/// Loads the goddess's voices for the field.
	/// </summary>
	public void SetupVoice()
	{
		if(goddessData == null)
		{
			return;
		}
		SoundManager sound = SingletonMonoBehaviour<SoundManager>.Instance;
		foreach(string tag in new string[] { "start", "extend", "battle", "bye" })
		{
			sound.LoadVoice(goddessData.id, "goddess_" + tag, string.Format("vo_god_{0}_{1}", goddessData.image_id, tag));
		}
	}

	public void PlayVoiceStart()
	{
		playVoice("start");
	}

	public void PlayVoiceExtend()
	{
		playVoice("extend");
	}

	public void PlayVoiceBattle()
	{
		playVoice("battle");
	}

	public void PlayVoiceBye()
	{
		playVoice("bye");
	}

	private void playVoice(string tag)
	{
		if(goddessData != null)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(goddessData.id, "goddess_" + tag);
		}
	}
}
