/*
 * Builds the leader-skill objects for a battle party and applies their start-of-battle hitpoint
 * effects. Create clears the static lists and makes a root instance, and Load walks the diver
 * manager. Each leader or friend diver's skill set is turned into one subclass instance per
 * recognised prog_id, and per progID group when generic parameters are present. Each created skill
 * puts its LeaderSkillData in the shared skillDataList and itself in Skills. Load then recomputes
 * each diver's hitpoint and the party maximum. Later queries through ToBehave, Invoke,
 * InvokeGetRate, IsType and CutIn read those static lists, so a new Create discards the previous
 * party's skills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LeaderSkill
{
	/// <summary>
	/// The type is set for each created skill in CreateWithSkillData, and several prog_id values
	/// share one subclass and differ only in this value; for example, FieldChange backs CH_N, RM_N,
	/// ST_CH, UNLOCK and CLEAR_LOCK.
	/// </summary>
	public enum LeaderSkillType
	{
		DMG_E,
		DMG_EX,
		DMG_N,
		HEAL_N,
		DEF_N,
		DEF_NR,
		CH_N,
		RM_N,
		ST_CH,
		UNLOCK,
		ELEMENT_N,
		LIFE_N,
		BOOST_N,
		BEAST_N,
		GUARD_N,
		GEM2,
		DMG_RW,
		DMG_RR,
		CLEAR_LOCK,
		DMG_R_SP,
		SCORE_R,
		TYPE_ATK_N,
		TYPE_LIFE_N,
		TYPE_HEAL_N,
		ELEMENT_ATK_HEAL,
		ELEMENT_LIFE_HEAL,
		CHAIN_COUNT_ATK,
		SACRIFICE,
		BERSERK_TYPE,
		WEAK_CRITICAL,
		GAMBLE_CRITICAL,
		OFFENSIVE_N,
		ELEMENT2_ATK_N,
		ELEMENT_ALL,
		VERTICAL_CHAIN,
		HORIZONTAL_CHAIN,
		ELEMENT2_LIFE_N,
		ELEMENT2_HEAL_N,
		ELEMENT2_DMG_N,
		ELEMENT2_ATK_LIFE_N,
		ELEMENT2_ATK_HEAL_N,
		ELEMENT2_HEAL_LIFE_N,
		GODDESS_PRESENT,
		MULTI_STATUS_UP,
		EIGHTEEN_MULTI_STATUS_UP,
		GODDESS_TURN_PLUS,
		ELEMENT_CHAIN,
		ENHANCE_WITH_OTHER_DIVER,
		EAVEN_OR_ODD,
		RARITY_STATUS_UP,
		FIELD_STATE,
		HEAL_TURN,
		MULTI_ELEMENT_COMBO,
		ELEMENT_SUB_RATE,
		RACE_TYPE_STATUS_UP,
		CHANGE_CHAIN_GEM_CREATE_NUM,
		DMG_SKILL_N,
		ELEMENT_CHAIN_MULTI,
		PARTY_ELEMENT,
		ATK_UP_SKILL_USED,
		ATK_UP_TURN_BASE,
		NONE
	}

	/// <summary>
	/// Runtime record built by SetSkillData from server skill data plus the owning diver,
	/// referenced both by the instance's skillData field and by the static skillDataList.
	/// </summary>
	public class LeaderSkillData
	{
		public int index;

		public int did;

		public ELEMENT element;

		public LeaderSkillType type;

		public int count;

		/// <summary>
		/// Holds those colors strings that parse to an element other than NONE.
		/// </summary>
		public List<ELEMENT> elems = new List<ELEMENT>();

		/// <summary>
		/// Parsed from the same colors strings as elems; a string that is neither an element nor a
		/// diver type lands in neither list.
		/// </summary>
		public List<DiverObject.DIVER_TYPE> types = new List<DiverObject.DIVER_TYPE>();

		public List<ChargePoint> cp = new List<ChargePoint>();

		/// <summary>
		/// Truncated copy of rate, e.g. 2.7 becomes 2.
		/// </summary>
		public int i_rate;

		public float greater_rate;

		public float less_rate;

		public float rate;

		public int num;

		public int ch_num;

		public string name;

		/// <summary>
		/// Set to 0 for the LEADER diver and 1 for any other diver, which CutIn maps to the leader
		/// and friend cut-ins.
		/// </summary>
		public int slotID;

		/// <summary>
		/// Filled from a texture-load callback, so it stays unset until that load completes.
		/// </summary>
		public Texture chF;

		public string name_cutin;

		public string info_cutin;

		public int diverID;

		public List<Dictionary<string, string>> genericParamDic = new List<Dictionary<string, string>>();

		/// <summary>
		/// One GenericParam wrapper per entry of genericParamDic, in the same order.
		/// </summary>
		public List<GenericParam> genericParam = new List<GenericParam>();
	}

	public class ChargePoint
	{
		public bool ready;

		public int index;

		public ELEMENT element;

		public string trigger;

		public int num;
	}

	/// <summary>
	/// These three statics are shared by every instance and are replaced wholesale by Create.
	/// </summary>
	protected static GameObject l_skill_root = null;

	protected static List<LeaderSkillData> skillDataList = new List<LeaderSkillData>();

	protected static List<LeaderSkill> Skills = new List<LeaderSkill>();

	/// <summary>
	/// This instance's record, assigned in SetSkillData; the root instance returned by Create never
	/// goes through SetSkillData.
	/// </summary>
	protected LeaderSkillData skillData;

	/// <summary>
	/// The trigger fields are copied from the owning diver in InitLeaderSkill, after CallOnLoad has
	/// already run.
	/// </summary>
	protected ELEMENT triggerElement = ELEMENT.NONE;

	protected ELEMENT triggerElementSub = ELEMENT.NONE;

	protected DiverObject.DIVER_TYPE triggerDiverType;

	protected LeaderSkill()
	{
	}

	protected LeaderSkill(GameObject obj)
	{
		l_skill_root = obj;
	}

	/// <summary>
	/// A slotID of 0 plays the leader cut-in; any other value plays the friend cut-in.
	/// </summary>
	public void CutIn(int slotID, ELEMENT elem, Texture texture, string name, string info, int diverID)
	{
		if (slotID == 0)
		{
			SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartLeaderSkillCutIn(leader: true, elem, texture, name, info, diverID);
		}
		else
		{
			SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartLeaderSkillCutIn(leader: false, elem, texture, name, info, diverID);
		}
	}

	/// <summary>
	/// Uses the first record whose slot matches, so when one diver produced several skills only the
	/// first one's cut-in text and image are shown; with no match nothing plays.
	/// </summary>
	public void CutIn(int slotID)
	{
		foreach (LeaderSkillData skillData in skillDataList)
		{
			if (skillData.slotID == slotID)
			{
				CutIn(skillData.slotID, skillData.element, skillData.chF, skillData.name_cutin, skillData.info_cutin, skillData.diverID);
				break;
			}
		}
	}

	/// <summary>
	/// Lists are reset before Load so skills from an earlier call do not accumulate; the returned
	/// instance itself is not added to Skills.
	/// </summary>
	public static LeaderSkill Create(GameObject l_skill_root)
	{
		skillDataList = new List<LeaderSkillData>();
		Skills = new List<LeaderSkill>();
		LeaderSkill.l_skill_root = l_skill_root;
		LeaderSkill leaderSkill = new LeaderSkill(l_skill_root);
		leaderSkill.Load();
		return leaderSkill;
	}

	protected bool ExistGenericParam => skillData.genericParam.Count > 0;

	/// <summary>
	/// Maps the prog_id string to a subclass and enum value; an unrecognised prog_id creates
	/// nothing, so no record or skill is added for it.
	/// </summary>
	private void CreateWithSkillData(DiverObject diver, int index, SkillsData.LeaderSkillData data)
	{
		switch (data.prog_id)
		{
		case "dmgN":
			InitLeaderSkill(diver, index, data, new ChainGemAtkUp(), LeaderSkillType.DMG_N);
			break;
		case "dmgE":
			InitLeaderSkill(diver, index, data, new DmgUpMultiElement(), LeaderSkillType.DMG_E);
			break;
		case "dmgEX":
			InitLeaderSkill(diver, index, data, new DmgUpMultiElementEx(), LeaderSkillType.DMG_EX);
			break;
		case "healN":
			InitLeaderSkill(diver, index, data, new ElementRate(), LeaderSkillType.HEAL_N);
			break;
		case "defN":
			InitLeaderSkill(diver, index, data, new Remains(), LeaderSkillType.DEF_N);
			break;
		case "defNR":
			InitLeaderSkill(diver, index, data, new Remains(), LeaderSkillType.DEF_NR);
			break;
		case "changeN":
			InitLeaderSkill(diver, index, data, new FieldChange(), LeaderSkillType.CH_N);
			break;
		case "rmN":
			InitLeaderSkill(diver, index, data, new FieldChange(), LeaderSkillType.RM_N);
			break;
		case "chStatus":
			InitLeaderSkill(diver, index, data, new FieldChange(), LeaderSkillType.ST_CH);
			break;
		case "unlock":
			InitLeaderSkill(diver, index, data, new FieldChange(), LeaderSkillType.UNLOCK);
			break;
		case "clearLock":
			InitLeaderSkill(diver, index, data, new FieldChange(), LeaderSkillType.CLEAR_LOCK);
			break;
		case "elementN":
			InitLeaderSkill(diver, index, data, new ElementRate(), LeaderSkillType.ELEMENT_N);
			break;
		case "lifeN":
			InitLeaderSkill(diver, index, data, new ElementRate(), LeaderSkillType.LIFE_N);
			break;
		case "boostN":
			InitLeaderSkill(diver, index, data, new ElementRate(), LeaderSkillType.BOOST_N);
			break;
		case "beastN":
			InitLeaderSkill(diver, index, data, new Beast(), LeaderSkillType.BEAST_N);
			break;
		case "guardN":
			InitLeaderSkill(diver, index, data, new DamageGuard(), LeaderSkillType.GUARD_N);
			break;
		case "guardE":
			InitLeaderSkill(diver, index, data, new DamageGuard(), LeaderSkillType.ELEMENT2_DMG_N);
			break;
		case "gem2":
			InitLeaderSkill(diver, index, data, new ReduceGemLinkageCount(), LeaderSkillType.GEM2);
			break;
		case "dmgRW":
			InitLeaderSkill(diver, index, data, new DamageRateWeek(), LeaderSkillType.DMG_RW);
			break;
		case "dmgRR":
			InitLeaderSkill(diver, index, data, new DamageRateResist(), LeaderSkillType.DMG_RR);
			break;
		case "dmgRSP":
			InitLeaderSkill(diver, index, data, new AtkSpRate(), LeaderSkillType.DMG_R_SP);
			break;
		case "scoreR":
			InitLeaderSkill(diver, index, data, new ScoreSpRate(), LeaderSkillType.SCORE_R);
			break;
		case "typeAtkN":
			InitLeaderSkill(diver, index, data, new TypeRate(), LeaderSkillType.TYPE_ATK_N);
			break;
		case "typeLifeN":
			InitLeaderSkill(diver, index, data, new TypeRate(), LeaderSkillType.TYPE_LIFE_N);
			break;
		case "typeHealN":
			InitLeaderSkill(diver, index, data, new TypeRate(), LeaderSkillType.TYPE_HEAL_N);
			break;
		case "elemLH":
			InitLeaderSkill(diver, index, data, new ElementRate(), LeaderSkillType.ELEMENT_LIFE_HEAL);
			break;
		case "elemAH":
			InitLeaderSkill(diver, index, data, new ElementRate(), LeaderSkillType.ELEMENT_ATK_HEAL);
			break;
		case "chainAtk":
			InitLeaderSkill(diver, index, data, new ChainCountAtk(), LeaderSkillType.CHAIN_COUNT_ATK);
			break;
		case "sacrifice":
			InitLeaderSkill(diver, index, data, new Sacrifice(), LeaderSkillType.SACRIFICE);
			break;
		case "berserkT":
			InitLeaderSkill(diver, index, data, new TypeRate(), LeaderSkillType.BERSERK_TYPE);
			break;
		case "weakCri":
			InitLeaderSkill(diver, index, data, new CriticalAtk(), LeaderSkillType.WEAK_CRITICAL);
			break;
		case "gambleCri":
			InitLeaderSkill(diver, index, data, new CriticalAtk(), LeaderSkillType.GAMBLE_CRITICAL);
			break;
		case "offensiveN":
			InitLeaderSkill(diver, index, data, new Offensive(), LeaderSkillType.OFFENSIVE_N);
			break;
		case "vChain":
			InitLeaderSkill(diver, index, data, new VerticalChain(), LeaderSkillType.VERTICAL_CHAIN);
			break;
		case "hChain":
			InitLeaderSkill(diver, index, data, new HorizontalChain(), LeaderSkillType.HORIZONTAL_CHAIN);
			break;
		case "elementE":
			InitLeaderSkill(diver, index, data, new ElementRate(), LeaderSkillType.ELEMENT2_ATK_N);
			break;
		case "elemAll":
			InitLeaderSkill(diver, index, data, new ElementRate(), LeaderSkillType.ELEMENT_ALL);
			break;
		case "lifeE":
			InitLeaderSkill(diver, index, data, new ElementRate(), LeaderSkillType.ELEMENT2_LIFE_N);
			break;
		case "healE":
			InitLeaderSkill(diver, index, data, new ElementRate(), LeaderSkillType.ELEMENT2_HEAL_N);
			break;
		case "elemAHE":
			InitLeaderSkill(diver, index, data, new ElementRate(), LeaderSkillType.ELEMENT2_ATK_HEAL_N);
			break;
		case "elemLHE":
			InitLeaderSkill(diver, index, data, new ElementRate(), LeaderSkillType.ELEMENT2_HEAL_LIFE_N);
			break;
		case "boostE":
			InitLeaderSkill(diver, index, data, new ElementRate(), LeaderSkillType.ELEMENT2_ATK_LIFE_N);
			break;
		case "goddessC":
			InitLeaderSkill(diver, index, data, new GoddessPresent(), LeaderSkillType.GODDESS_PRESENT);
			break;
		case "multiUp":
			InitLeaderSkill(diver, index, data, new MultiUpSkill(), LeaderSkillType.MULTI_STATUS_UP);
			break;
		case "eMultiUp":
			InitLeaderSkill(diver, index, data, new EighteenMultiStatusUp(), LeaderSkillType.EIGHTEEN_MULTI_STATUS_UP);
			break;
		case "gTurnPlus":
			InitLeaderSkill(diver, index, data, new GoddessTurnPlus(), LeaderSkillType.GODDESS_TURN_PLUS);
			break;
		case "elmCombo":
			InitLeaderSkill(diver, index, data, new ElementChain(), LeaderSkillType.ELEMENT_CHAIN);
			break;
		case "enhDiver":
			InitLeaderSkill(diver, index, data, new EnhanceWithOtherDiver(), LeaderSkillType.ENHANCE_WITH_OTHER_DIVER);
			break;
		case "evenOrOdd":
			InitLeaderSkill(diver, index, data, new AtkUpEvenOrOdd(), LeaderSkillType.EAVEN_OR_ODD);
			break;
		case "rarityE":
			InitLeaderSkill(diver, index, data, new RarityRate(), LeaderSkillType.RARITY_STATUS_UP);
			break;
		case "fieldState":
			InitLeaderSkill(diver, index, data, new AtkUpFieldState(), LeaderSkillType.FIELD_STATE);
			break;
		case "healTurn":
			InitLeaderSkill(diver, index, data, new HealTurn(), LeaderSkillType.HEAL_TURN);
			break;
		case "multiCombo":
			InitLeaderSkill(diver, index, data, new AtkUpMultiElementCombo(), LeaderSkillType.MULTI_ELEMENT_COMBO);
			break;
		case "eSubRate":
			InitLeaderSkill(diver, index, data, new ElementSubRate(), LeaderSkillType.ELEMENT_SUB_RATE);
			break;
		case "raceRate":
			InitLeaderSkill(diver, index, data, new RaceTypeRate(), LeaderSkillType.RACE_TYPE_STATUS_UP);
			break;
		case "chainNum":
			InitLeaderSkill(diver, index, data, new ChangeChainGemCreateNum(), LeaderSkillType.CHANGE_CHAIN_GEM_CREATE_NUM);
			break;
		case "dmgSkillN":
			InitLeaderSkill(diver, index, data, new AtkUpCanUseSkill(), LeaderSkillType.DMG_SKILL_N);
			break;
		case "elmChainM":
			InitLeaderSkill(diver, index, data, new ElementChainMulti(), LeaderSkillType.ELEMENT_CHAIN_MULTI);
			break;
		case "partyElem":
			InitLeaderSkill(diver, index, data, new PartyElement(), LeaderSkillType.PARTY_ELEMENT);
			break;
		case "usedSkill":
			InitLeaderSkill(diver, index, data, new AtkUpSkillUsed(), LeaderSkillType.ATK_UP_SKILL_USED);
			break;
		case "turnAtkE":
			InitLeaderSkill(diver, index, data, new TurnRate(), LeaderSkillType.ATK_UP_TURN_BASE);
			break;
		}
	}

	/// <summary>
	/// SetSkillData runs first so a CallOnLoad override can read skillData; the trigger fields are
	/// assigned only afterwards, so CallOnLoad still sees their initial values.
	/// </summary>
	private static void InitLeaderSkill(DiverObject diver, int index, SkillsData.LeaderSkillData data, LeaderSkill skill, LeaderSkillType type)
	{
		skill.SetSkillData(diver, index, data, type);
		skill.CallOnLoad(index);
		skill.triggerElement = diver.Element;
		skill.triggerElementSub = diver.ElementSub;
		skill.triggerDiverType = diver.DiverType;
		Skills.Add(skill);
	}

	/// <summary>
	/// Hook for one-time setup when a skill is created; the base does nothing.
	/// </summary>
	protected virtual void CallOnLoad(int index)
	{
	}

	/// <summary>
	/// Shallow copy of the listed fields only; colors and genericParamDic still point at the source
	/// lists until SetGenericParamDataToSkillData assigns new ones, so the source lists are not
	/// modified.
	/// </summary>
	private SkillsData.LeaderSkillData CopySkillData(SkillsData.LeaderSkillData data)
	{
		return new SkillsData.LeaderSkillData
		{
			ch_num = data.ch_num,
			colors = data.colors,
			genericParamDic = data.genericParamDic,
			greater_rate = data.greater_rate,
			id = data.id,
			less_rate = data.less_rate,
			num = data.num,
			prog_id = data.prog_id,
			rate = data.rate
		};
	}

	private void SetSkillData(DiverObject diver, int index, SkillsData.LeaderSkillData data, LeaderSkillType type)
	{
		LeaderSkillData leaderSkillData = new LeaderSkillData();
		leaderSkillData.index = index;
		leaderSkillData.did = diver.DiverID;
		leaderSkillData.element = diver.Element;
		leaderSkillData.type = type;
		// Keeps the color strings that name an element, dropping those that parse to NONE.
		foreach (string color in data.colors)
		{
			ELEMENT element = ElementUtil.Element(color);
			if (element != ELEMENT.NONE)
			{
				leaderSkillData.elems.Add(element);
			}
		}
		leaderSkillData.types = (from a in data.colors
			select StringParser.String2DiverType(a, DiverObject.DIVER_TYPE.NONE) into a
			where a != DiverObject.DIVER_TYPE.NONE
			select a).ToList();
		// Only the leader diver gets slot 0.
		leaderSkillData.slotID = ((diver.Type != DiverObject.TYPE.LEADER) ? 1 : 0);
		int imageID = diver.ImageID;
		GameResourceManager instance = GameResourceManager.Instance;
		// Texture names zero-pad the image ID to four digits, e.g. ImageID 12 gives "chL_0012".
		instance.LoadTexture(string.Format("chL_{0:D4}", imageID), delegate
		{
			leaderSkillData.chF = GameResourceManager.Instance.Texture(string.Format("chL_{0:D4}", imageID));
		});
		leaderSkillData.diverID = diver.DiverID;
		leaderSkillData.name = data.name;
		leaderSkillData.greater_rate = data.greater_rate;
		leaderSkillData.less_rate = data.less_rate;
		leaderSkillData.rate = data.rate;
		leaderSkillData.i_rate = (int)leaderSkillData.rate;
		leaderSkillData.num = data.num;
		leaderSkillData.ch_num = data.ch_num;
		leaderSkillData.count = 0;
		leaderSkillData.name_cutin = data.name_cutin;
		leaderSkillData.info_cutin = data.info_cutin;
		// The raw dictionaries are shared by reference, while genericParam below gets its own
		// wrapped entries.
		leaderSkillData.genericParamDic = data.genericParamDic;
		foreach (Dictionary<string, string> item in data.genericParamDic)
		{
			leaderSkillData.genericParam.Add(new GenericParam(item));
		}
		// The same record object is stored on the instance and in the shared list.
		skillData = leaderSkillData;
		skillDataList.Add(leaderSkillData);
	}

	/// <summary>
	/// All skills are created in the first pass before any hitpoint is recalculated in the second.
	/// </summary>
	private void Load()
	{
		DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		for (int i = 0; i < diver_manager.GetDiverNum(); i++)
		{
			// Only LEADER and FRIEND divers contribute leader skills; other types are skipped.
			switch (diver_manager.Diver(i).Type)
			{
			case DiverObject.TYPE.LEADER:
			case DiverObject.TYPE.FRIEND:
				LoadDiverSkill(i);
				break;
			}
		}
		// The maximum is reset here and rebuilt from every diver, not only from skill owners.
		diver_manager.MaxHitpoint = 0;
		for (int j = 0; j < diver_manager.GetDiverNum(); j++)
		{
			DiverObject diverObject = diver_manager.Diver(j);
			float lifeRate = RateUpSkill.LifeRate(diverObject.Element, diverObject.ElementSub, diverObject.DiverType, diverObject);
			float life = diverObject.Hitpoint;
			// A positive fixed-value result replaces the base life, and the percentage bonus is
			// then applied to that value; if fixed gives 1200 and percent gives 1320 from it, a
			// lifeRate of 1.5 yields 1980.
			int fixedLife = SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.Invoke((DiverStatusUp_FixedValue_Life s) => s.targetDiverIndex == diverObject.Index, (int)life);
			if (fixedLife > 0)
			{
				life = fixedLife;
			}
			int percentLife = SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.Invoke((DiverStatusUp_PercentageValue_Life s) => s.targetDiverIndex == diverObject.Index, (int)life);
			if (percentLife > 0)
			{
				life = percentLife;
			}
			diverObject.Hitpoint = life * lifeRate;
			// Each diver's hitpoint keeps its fraction, but the party sum adds truncated values,
			// e.g. 1980.6 adds 1980.
			diver_manager.MaxHitpoint += (int)diverObject.Hitpoint;
		}
		// The party starts at full health, and the heal point is computed from the updated diver
		// values.
		diver_manager.Hitpoint = diver_manager.MaxHitpoint;
		diver_manager.CalcPartyHealPoint();
	}

	/// <summary>
	/// Creates skills for one diver; a LeaderSkillID of 0 or one missing from LeaderSkillSets
	/// creates nothing.
	/// </summary>
	private void LoadDiverSkill(int index)
	{
		DiverObject diverObject = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(index);
		int leaderSkillID = diverObject.LeaderSkillID;
		if (leaderSkillID == 0)
		{
			return;
		}
		Dictionary<int, SkillsData.LeaderSkillData> leaderSkillSets = SingletonMonoBehaviour<GameSystem>.Instance.skillData.LeaderSkillSets;
		SkillsData.LeaderSkillData leaderSkillData = null;
		if (!leaderSkillSets.ContainsKey(leaderSkillID))
		{
			return;
		}
		leaderSkillData = leaderSkillSets[leaderSkillID];
		// Without generic parameters, the record's own prog_id decides the single skill.
		if (leaderSkillData.genericParamDic.Count == 0)
		{
			CreateWithSkillData(diverObject, index, leaderSkillData);
			return;
		}
		// Entries lacking "progID" are grouped under the empty key. For example, two entries with
		// progID "dmgN" plus one without give a ChainGemAtkUp built from a copy and one skill of
		// the record's own prog_id.
		IEnumerable<IGrouping<string, Dictionary<string, string>>> enumerable = from i in leaderSkillData.genericParamDic
			group i by (!i.ContainsKey("progID")) ? string.Empty : i["progID"];
		foreach (IGrouping<string, Dictionary<string, string>> item in enumerable)
		{
			List<Dictionary<string, string>> genericParam = item.ToList();
			if (item.Key == string.Empty)
			{
				// The empty-key group uses the unmodified record, including its full
				// genericParamDic.
				CreateWithSkillData(diverObject, index, leaderSkillData);
				continue;
			}
			SkillsData.LeaderSkillData leaderSkillData2 = CopySkillData(leaderSkillData);
			SetGenericParamDataToSkillData(leaderSkillData2, item, genericParam);
			CreateWithSkillData(diverObject, index, leaderSkillData2);
		}
	}

	/// <summary>
	/// Overrides fields of the copied record from one progID group. Each scalar is overwritten only
	/// if some entry in the group has its key, and the first such entry wins. prog_id and
	/// genericParamDic are always replaced.
	/// </summary>
	private void SetGenericParamDataToSkillData(SkillsData.LeaderSkillData data, IGrouping<string, Dictionary<string, string>> skillUnit, List<Dictionary<string, string>> genericParam)
	{
		data.prog_id = skillUnit.Key;
		data.genericParamDic = genericParam;
		FirstGenericParamData("chNum", genericParam, StringParser.String2Int, ref data.ch_num);
		List<string> list = new List<string>();
		// Colors come only from the group's first entry, read in key order color0 to color6;
		// missing keys are skipped, so colors can end up empty and still replace the copied list.
		Dictionary<string, string> dictionary = genericParam.FirstOrDefault();
		if (dictionary != null)
		{
			if (dictionary.Keys.Contains("color0"))
			{
				list.Add(dictionary["color0"]);
			}
			if (dictionary.Keys.Contains("color1"))
			{
				list.Add(dictionary["color1"]);
			}
			if (dictionary.Keys.Contains("color2"))
			{
				list.Add(dictionary["color2"]);
			}
			if (dictionary.Keys.Contains("color3"))
			{
				list.Add(dictionary["color3"]);
			}
			if (dictionary.Keys.Contains("color4"))
			{
				list.Add(dictionary["color4"]);
			}
			if (dictionary.Keys.Contains("color5"))
			{
				list.Add(dictionary["color5"]);
			}
			if (dictionary.Keys.Contains("color6"))
			{
				list.Add(dictionary["color6"]);
			}
		}
		data.colors = list;
		FirstGenericParamData("greaterRate", genericParam, StringParser.String2Float, ref data.greater_rate);
		FirstGenericParamData("id", genericParam, StringParser.String2Int, ref data.id);
		FirstGenericParamData("lessRate", genericParam, StringParser.String2Float, ref data.less_rate);
		FirstGenericParamData("num", genericParam, StringParser.String2Int, ref data.num);
		FirstGenericParamData("rate", genericParam, StringParser.String2Float, ref data.rate);
	}

	/// <summary>
	/// Leaves the ref value unchanged when no entry has the key; otherwise converts the value from
	/// the first entry that has it.
	/// </summary>
	private void FirstGenericParamData<T>(string key, List<Dictionary<string, string>> genericParam, Func<string, T> converter, ref T defaultValue)
	{
		Dictionary<string, string> dictionary = genericParam.FirstOrDefault((Dictionary<string, string> i) => i.ContainsKey(key));
		if (dictionary != null)
		{
			defaultValue = converter(dictionary[key]);
		}
	}

	/// <summary>
	/// Filters the shared Skills list by runtime type, keeping creation order, so it gives the same
	/// result whichever instance it is called on.
	/// </summary>
	public List<T> ToBehave<T>() where T : LeaderSkill
	{
		List<T> list = new List<T>();
		foreach (LeaderSkill skill in Skills)
		{
			T val = skill as T;
			if (val != null)
			{
				list.Add(val);
			}
		}
		return list;
	}

	public void Invoke<T>(Action<T> act) where T : LeaderSkill
	{
		List<T> list = ToBehave<T>();
		foreach (T item in list)
		{
			act(item);
		}
	}

	/// <summary>
	/// Multiplies the rates of all matching skills starting from 1; with no matching skill the
	/// result is 1, and rates 1.5 and 2 give 3.
	/// </summary>
	public float InvokeGetRate<T>(Func<T, float> func) where T : LeaderSkill
	{
		float ret = 1f;
		Invoke(delegate(T s)
		{
			ret *= func(s);
		});
		return ret;
	}

	/// <summary>
	/// Linear scan of the shared list; true as soon as any created skill has the requested type.
	/// </summary>
	public bool IsType(LeaderSkillType type)
	{
		if (0 < Skills.Count)
		{
			for (int i = 0; i < Skills.Count; i++)
			{
				LeaderSkill leaderSkill = Skills[i];
				if (type == leaderSkill.skillData.type)
				{
					return true;
				}
			}
		}
		return false;
	}
}
