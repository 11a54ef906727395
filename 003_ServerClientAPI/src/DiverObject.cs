/*
 * Represents one party member on the battle screen as a Unity component. It holds the member's
 * attack, heal, element and charge values, builds its Skill object from the skill table, and runs
 * the skill from the first tap to its finish. CreateDiverIcon must run after Awake and before the
 * first Update, because it creates the face icon, the charge-number objects and the skill. Each
 * Update repaints the gauge and handles taps: a tap opens a confirmation panel and moves skillSeq
 * to WINDOW, and repeated calls to UpdateSkill then advance through selection, charging or forced
 * start. Status is shared with the AttackPower and Healpoint getters, which read zero while the
 * member is EXCLUDE.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class DiverObject : MonoBehaviour
{
    /// <summary>
    /// States of the skill flow that UpdateSkill steps through. IDLE is the first member, so a
    /// freshly created component starts idle without any explicit assignment.
    /// </summary>
    enum SKILL_SEQ
    {
        IDLE,
        WINDOW,
        SELECT,
        CHARGE,
        CHARGE_ALL,
        FORCE_START,
    }
    /// <summary>
    /// Only the tap handler, UpdateSkill and SkillForceStart write this. isSkillSeqIdle reads it.
    /// </summary>
    SKILL_SEQ skillSeq;
    float attackPower;
    float healPoint;
    GameObject faceObject;
    BuffPane skillBuffPane;
    /// <summary>
    /// Cached world position of the face icon. Update refreshes it every frame and GetFacePosition
    /// returns it.
    /// </summary>
    Vector3 FacePosition;

    public float AttackPower
    {
        // The getter reports 0 while Status is EXCLUDE, whatever the stored field holds, so any
        // damage computed through it drops out for an excluded member.
        get { return Status == STATUS.EXCLUDE ? 0 : attackPower; }
        set { attackPower = value; }
    }
    public float AttackPowerBase { get; set; }
    public float AttackPowerStart { get; set; }
    /// <summary>
    /// Awake sets this to 1, and getSkill overwrites it for rectBreak, crossBreak and rmN with
    /// dmg_rate/100. For example, dmg_rate 150 gives 1.5, while dmg_rate 50 is clamped up to 1 for
    /// the break skills but stays 0.5 for rmN.
    /// </summary>
    public float AttackPowerSkillRate { get; set; }
    public ELEMENT Element { get; set; }
    public ELEMENT ElementSub { get; set; }
    /// <summary>
    /// Any value other than MAIN, including MAX, selects the sub element. The other MAIN/SUB
    /// accessor pairs below follow the same rule.
    /// </summary>
    public ELEMENT GetElement(ELEMENT_TYPE Type)
    {
        if (Type == ELEMENT_TYPE.MAIN) return Element;
        return ElementSub;
    }
    public int DiverID { get; set; }
    public int ImageID { get; set; }
    public int SkillID;
    public int LeaderSkillID;
    public int Level = 1;
    public int SkillLevel = 1;
    public float Hitpoint { get; set; }
    public float Healpoint
    {
        // Like AttackPower, this reads 0 while the member is excluded, so heal skills built from
        // it during exclusion get no heal amount.
        get { return Status == STATUS.EXCLUDE ? 0 : healPoint; }
        set { healPoint = value; }
    }
    public float HealpointBase { get; set; }
    /// <summary>
    /// CreateDiverIcon starts this equal to the base heal value. SetStatusDefault restores
    /// Healpoint from it whenever it is zero or more.
    /// </summary>
    public float HealpointTemp { get; set; }
    public int Rarity;
    public int Index { get; set; }
    public TYPE Type { get; set; }
    public int raceType;
    public FaceIconObject FaceIcon;
    Tooltip tooltip;
    public Skill skill;
    /// <summary>
    /// Set by the tap that opens the skill panel and cleared when the flow closes, finishes or
    /// charges. While it is true, Update ignores further taps. SkillStarted exposes it.
    /// </summary>
    bool b_Skill;
    GameObject pfData;
    SkillPanelObject panelObj;
    /// <summary>
    /// Set from outside through SetLock. While it is true, Update ignores taps on the icon.
    /// </summary>
    bool b_Lock;
    public GameObject ChargeNumber;
    public GameObject ChargeNumberSub;
    public GameObject GetChargeNumber(ELEMENT_TYPE Type)
    {
        if (Type == ELEMENT_TYPE.MAIN) return ChargeNumber;
        return ChargeNumberSub;
    }
    public CheckedLong ChargePoint { get; set; }
    public CheckedLong ChargePointSub { get; set; }
    public CheckedLong GetChargePoint(ELEMENT_TYPE Type)
    {
        if (Type == ELEMENT_TYPE.MAIN) return ChargePoint;
        return ChargePointSub;
    }
    public void SetChargePoint(ELEMENT_TYPE Type, CheckedLong Value)
    {
        // SUB and MAX both write the sub field, because only MAIN is tested.
        if (Type == ELEMENT_TYPE.MAIN) ChargePoint = Value;
        else ChargePointSub = Value;
    }
    public CheckedLong ChargePointCombo { get; set; }
    public CheckedLong ChargePointComboSub { get; set; }
    public CheckedLong GetChargePointCombo(ELEMENT_TYPE Type)
    {
        if (Type == ELEMENT_TYPE.MAIN) return ChargePointCombo;
        return ChargePointComboSub;
    }
    public void SetChargePointCombo(ELEMENT_TYPE Type, CheckedLong Value)
    {
        if (Type == ELEMENT_TYPE.MAIN) ChargePointCombo = Value;
        else ChargePointComboSub = Value;
    }
    public CheckedLong ChargePointEstimate { get; set; }
    /// <summary>
    /// Added to the real gauge only for display in Update and UpdateGauge, capped at the maximum.
    /// It never changes the skill's own gauge.
    /// </summary>
    public int ChargeGemEstimate { get; set; }
    public CheckedLong ChargePointTotalElement { get; set; }
    public CheckedLong ChargePointTotalElementSub { get; set; }
    public CheckedLong GetChargePointTotalElement(ELEMENT_TYPE Type)
    {
        if (Type == ELEMENT_TYPE.MAIN) return ChargePointTotalElement;
        return ChargePointTotalElementSub;
    }
    public void SetChargePointTotalElement(ELEMENT_TYPE Type, CheckedLong Value)
    {
        if (Type == ELEMENT_TYPE.MAIN) ChargePointTotalElement = Value;
        else ChargePointTotalElementSub = Value;
    }
    public enum STATUS
    {
        ACTIVE,
        LOCK,
        WEAK,
        EXCLUDE,
    }
    /// <summary>
    /// IsStatusActive treats ACTIVE and WEAK as usable. EXCLUDE zeroes the attack and heal getters.
    /// LOCK makes a tap play the NG sound instead of opening the panel.
    /// </summary>
    public STATUS Status;
    public enum STATUS_TYPE
    {
        NONE,
        ATTACK,
        HEAL,
        LIFE,
    }
    public enum DIVER_TYPE
    {
        NONE,
        BALANCE,
        ATTACK,
        HEAL,
        GUARD,
        GROW_EXP,
        GROW_SKILL,
        GROW_EVOLVE,
        DREAM,
        BERSERKER,
        GUARDIAN,
        PRIEST,
    }
    public enum ELEMENT_TYPE
    {
        MAIN,
        SUB,
        MAX,
    }
    public enum TYPE
    {
        MEMBER,
        LEADER,
        FRIEND,
        GUEST,
    }
    public Texture2D TextureChL;
    [HideInInspector]
    public GameObject StatusEffect;
    public DIVER_TYPE DiverType;
    public int OverlapCount { get; set; }

    public int poisonTurnLeft;
    public int poisonDmg;
    public int poisonRate;
    public string poisonTarget = "single";
    public int buffAtkDmg;
    public int buffAtkRate = 100;
    public int buffAtkTurnLeft;
    public GameObject buffAtkObj;
    public int buffAtkAllTurnLeft;
    public GameObject buffAtkAllObj;
    public int buffHealRate = 100;
    public int buffHealTurnLeft;
    public GameObject buffHealObj;
    /// <summary>
    /// Set when a used skill finishes in SELECT and cleared only by ResetCurrentTurnInSkillUsed.
    /// While it is true, the panel opens in OnceLock and its OK no longer starts the skill.
    /// </summary>
    public bool currentTurnInSkillUsed;
    public bool autoExecGameStartSkillUsed;
    /// <summary>
    /// Written only by the randomSkill case of getSkill. When it is above zero, a finished skill is
    /// rebuilt from this ID in UpdateSkill.
    /// </summary>
    int nextSkillID;

    /// <summary>
    /// The tap handler reads both lists together to send released skill IDs to the panel, and only
    /// OverdiveSkill is checked for null first.
    /// </summary>
    public List<DiversData.JSON_OverDiveSkill> OverdiveSkill { get; set; }
    public List<DiversData.JSON_CustomOverDiveSkill> CustomOverdiveSkill { get; set; }

    /// <summary>
    /// Resets all values before CreateDiverIcon fills them. The confirmation-panel prefab is loaded
    /// here once per instance and reused for every tap.
    /// </summary>
    protected void Awake()
    {
        Element = ELEMENT.WHITE;
        DiverID = 0;
        ImageID = 0;
        AttackPower = 0f;
        AttackPowerStart = 0f;
        AttackPowerBase = 0f;
        AttackPowerSkillRate = 1f;
        Healpoint = 0f;
        HealpointBase = 0f;
        HealpointTemp = 0f;
        FaceIcon = null;
        skill = null;
        pfData = Resources.Load("ds_confimation_panel_3") as GameObject;
        b_Lock = false;
        b_Skill = false;
        // A zero estimate means the icon gauge shows the real gauge until something else sets
        // this.
        ChargePointEstimate = (CheckedLong)0L;
        ChargeGemEstimate = 0;
        Status = STATUS.ACTIVE;
        DiverType = DIVER_TYPE.NONE;
        ElementSub = ELEMENT.NONE;
        OverlapCount = 0;
    }

    // Use this for initialization
    protected void Start()
    {
    }

    /// <summary>
    /// Builds the visible icon and copies the member's data. position is zero-based: the anchor
    /// searched is "faceicon_connect_" plus position+1, so position 0 uses faceicon_connect_1. The
    /// face icon, the main charge number and the sub charge number all become children of that same
    /// anchor. The attack value seeds AttackPower, Base and Start, and the heal value seeds
    /// Healpoint, Base and Temp, so SetStatusDefault later restores exactly these.
    /// </summary>
    public void CreateDiverIcon(int index, int position, TYPE type, int raceType, ELEMENT element, ELEMENT element_sub, int rarity, int id, int imageID, int level, int skill_level, int skillID, int leaderSkillID, float atk_point, float heal_point, int overlap_count, int master_count)
    {
        faceObject = NGUITools.AddChild(GameObject.Find("faceicon_connect_" + (position + 1).ToString()), Resources.Load("diver/FaceIcon_full") as GameObject);
        FaceIcon = faceObject.GetComponent<FaceIconObject>();
        FaceIcon.SetFaceIcon(imageID, id);

        FaceIcon.Rarity(rarity);

        FaceIcon.Index = index;

        FaceIcon.SetElements(element, element_sub);

        // Master marks are shown only for a positive count. Zero or negative counts leave the icon
        // unchanged.
        if (0 < master_count)
        {
            FaceIcon.setMaster(master_count);
        }

        FacePosition = faceObject.transform.position;

        // The face icon prefab must have a child named SkillBuff carrying BuffPane. All the buff
        // effect methods below go through this pane.
        skillBuffPane = faceObject.transform.Find("SkillBuff").GetComponent<BuffPane>();

        ChargeNumber = NGUITools.AddChild(GameObject.Find("faceicon_connect_" + (position + 1).ToString()), Resources.Load("charge") as GameObject);
        ChargeNumberSub = NGUITools.AddChild(GameObject.Find("faceicon_connect_" + (position + 1).ToString()), Resources.Load("chargeSub") as GameObject);

        Index = index;
        Type = type;
        Element = element;
        DiverID = id;
        ImageID = imageID;
        AttackPower = atk_point;
        AttackPowerBase = atk_point;
        AttackPowerStart = atk_point;

        // Reparents this component's object under the game system's root object, separate from the
        // icon hierarchy.
        transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
        Level = level;
        SkillID = skillID;
        SkillLevel = skill_level;
        LeaderSkillID = leaderSkillID;
        Rarity = rarity;
        this.raceType = raceType;
        Healpoint = heal_point;
        HealpointBase = heal_point;
        HealpointTemp = heal_point;
        // This has to come after Index, DiverID, AttackPower and Healpoint are set, because
        // getSkill copies Index and DiverID into the skill and some skill types compute their
        // amount from AttackPower or Healpoint at build time.
        skill = getSkill(skill_level, skillID, imageID, (int)element);
        // getSkill returns null when the ID is absent from the table or its prog_id matches no
        // case. The icon then shows an empty 0 of 0 gauge.
        if (null != skill)
        {
            FaceIcon.SetSkillChargeCount(skill.SkillGauge, skill.SkillGaugeMax, skill.autoExec_GameStart);
        }
        else
        {
            FaceIcon.SetSkillChargeCount(0, 0, false);
        }

        ElementSub = element_sub;
        OverlapCount = overlap_count;
    }

    /// <summary>
    /// Replaces the skill using the current SkillLevel and ImageID. The SkillID field is left as it
    /// was, and the new skill's gauge starts from whatever getSkill assigns.
    /// </summary>
    public void SetSkillBySkillID(int skillID, int element)
    {
        skill = this.getSkill(this.SkillLevel, skillID, ImageID, element);
    }

    /// <summary>
    /// Looks skillID up in the shared skill table, and the record's prog_id string picks which
    /// Skill subclass to build from that same record. Common fields such as gauge maximum, guide
    /// text and auto-start are then stamped on. Some cases also change this member's
    /// AttackPowerSkillRate or nextSkillID as a side effect.
    /// </summary>
    private Skill getSkill(int skill_level, int skillID, int imageID, int elementID)
    {
        Skill returnSkill = null;

        if (SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets.ContainsKey(skillID))
        {
            string progID = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].prog_id;
            switch (progID)
            {
                case "convColor":
                    // Same class as changeN, but passes a count of 0 and an empty parameter list
                    // instead of the record's values.
                    returnSkill = new SkillColorChange(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].src_color, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color, 0, new List<Dictionary<string, string>>());
                    break;

                case "rectBreak":
                    {
                        // The heal percentage becomes a fraction, so p_heal 50 is passed as 0.5.
                        returnSkill = new SkillRectBreak(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_left, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_top, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_right, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_bottom, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].p_heal / 100f);
                        float f = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f;
                        // The lower bound of 1 means a rate below 100 never weakens this member's
                        // attack, unlike rmN below.
                        this.AttackPowerSkillRate = Mathf.Clamp(f, 1f, 1000f);
                        break;
                    }

                case "crossBreak":
                    {
                        returnSkill = new SkillCrossBreak(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_left, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_top, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_right, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_bottom, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].p_heal / 100f);
                        float f = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f;
                        this.AttackPowerSkillRate = Mathf.Clamp(f, 1f, 1000f);
                        break;
                    }

                case "changeN":
                    returnSkill = new SkillColorChange(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].src_color, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].genericParamDic);
                    break;

                case "rmN":
                    {
                        returnSkill = new SkillColorBreak(skillID, imageID, elementID, ElementUtil.element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rm_color), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num);
                        float f = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f;
                        // The lower bound here is 0, so dmg_rate 40 gives a rate of 0.4.
                        this.AttackPowerSkillRate = Mathf.Clamp(f, 0f, 1000f);
                        break;
                    }

                case "healColor":
                    returnSkill = new SkillHeal(skillID, imageID, elementID, this, ElementUtil.element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].src_color), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].p_heal);
                    break;

                case "healDiver":
                    // The heal amount is fixed at build time as Healpoint times p_heal percent.
                    // For example, Healpoint 800 and p_heal 25 give 200. Later heal changes take
                    // effect only when the skill is rebuilt.
                    returnSkill = new SkillHeal(skillID, imageID, elementID, this, ELEMENT.NONE, Healpoint / 100f * SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].p_heal, true);
                    break;

                case "healHPPercent":
                    // Passes p_heal unscaled, with the two extra flags set the other way round
                    // from healDiver.
                    returnSkill = new SkillHeal(skillID, imageID, elementID, this, ELEMENT.NONE, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].p_heal, false, true);
                    break;

                case "heal":
                    returnSkill = new SkillHeal(skillID, imageID, elementID, this, ELEMENT.NONE, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].p_heal);
                    break;

                case "directAtk":
                    {
                        // Targets all enemies only when the record's type is exactly "all". Any
                        // other value keeps a single target.
                        bool targetAll = false;
                        switch (SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type)
                        {
                            case "all":
                                targetAll = true;
                                break;
                        }
                        // The damage is AttackPower times dmg_rate percent, truncated by the int
                        // cast and fixed at build time. For example, 1200 attack at dmg_rate 150
                        // gives 1800, and 1001 at 150 gives 1501.
                        returnSkill = new SkillDirectAtk(skillID, imageID, elementID, (int)(AttackPower * SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f), targetAll);
                        break;
                    }

                case "directAtkFixed":
                    {
                        bool targetAll = false;
                        switch (SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type)
                        {
                            case "all":
                                targetAll = true;
                                break;
                        }

                        // The fixed variant passes dmg_rate as is, so it does not scale with this
                        // member's attack.
                        returnSkill = new SkillDirectAtkFixed(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate, targetAll);
                        break;
                    }

                case "directAtkEx":
                    {
                        bool targetAll = false;
                        switch (SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type)
                        {
                            case "all":
                                targetAll = true;
                                break;
                        }

                        // Damage is scaled by AttackPower in the same way as directAtk, and num
                        // and rc_left are passed through unchanged.
                        returnSkill = new SkillDirectAtkEx(skillID, imageID, elementID, (int)(AttackPower * SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_left, targetAll);
                        break;
                    }

                case "directAtkHp":
                    {
                        bool targetAll = false;
                        switch (SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type)
                        {
                            case "all":
                                targetAll = true;
                                break;
                        }

                        // Damage is scaled by AttackPower in the same way as directAtk, with
                        // p_heal passed unscaled.
                        returnSkill = new SkillDirectAtkHp(skillID, imageID, elementID, (int)(AttackPower * SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].p_heal, targetAll);
                        break;
                    }

                case "statusChange":
                    returnSkill = new SkillStatusChange(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num);
                    break;

                case "unlock":
                    returnSkill = new SkillUnlock(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num);
                    break;

                case "addTurn":
                    returnSkill = new SkillAddTurn(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num);
                    break;

                case "rectColorChange":
                    returnSkill = new SkillRectColorChange(skillID, imageID, elementID,
                        SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_left,
                        SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_top,
                        SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_right,
                        SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_bottom,
                        ElementUtil.element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color),
                        SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate);
                    break;

                case "crossColorChange":
                    returnSkill = new SkillCrossColorChange(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_left, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_top, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_right, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_bottom, ElementUtil.element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color));
                    break;

                case "linkColorChange":
                    returnSkill = new SkillLinkColorChange(skillID, imageID, elementID, ElementUtil.element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color));
                    break;

                case "colorChangeEx":
                    returnSkill = new SkillColorChangeEx(skillID, imageID, elementID, ElementUtil.element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate);
                    break;

                case "colorChangeLessNum":
                    returnSkill = new SkillColorChangeLessNumber(skillID, imageID, elementID, ElementUtil.element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num);
                    break;

                case "gemStatusChange":
                    returnSkill = new SkillGemStatusChange(skillID, imageID, elementID, ElementUtil.element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].src_color), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type);
                    break;

                case "guardNR":
                    // The guard rate is dmg_rate as a fraction, so 30 becomes 0.3. src_color goes
                    // through the plural elements parser.
                    returnSkill = new SkillGuard(skillID, imageID, elementID, ElementUtil.elements(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].src_color), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f);
                    break;

                case "field":
                    returnSkill = new SkillField(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type);
                    break;

                case "counter":
                    {
                        // The flag is set only when the record's type is the exact string
                        // "counter".
                        bool countFlg = false;
                        switch (SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type)
                        {
                            case "counter":
                                countFlg = true;
                                break;
                        }

                        // Both the source and destination colours are parsed, and dmg_rate is
                        // turned into a fraction in the same way as guardNR.
                        returnSkill = new SkillCounter(skillID, imageID, elementID, ElementUtil.elements(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].src_color), ElementUtil.element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f, countFlg);
                    }
                    break;

                case "allBreak":
                    returnSkill = new SkillAllBreak(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rm_color, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num);
                    break;

                case "shuffle":
                    {
                        // These later cases read the record once into a local instead of repeating
                        // the table lookup for every argument.
                        SkillsData.SkillData data = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID];
                        returnSkill = new SkillShuffle(skillID, imageID, elementID, data.type, data.dst_color);
                        break;
                    }

                case "drain":
                    {
                        SkillsData.SkillData data = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID];
                        returnSkill = new SkillDrainHp(skillID, imageID, elementID, data.dmg_rate, data.dst_color, data.p_heal, data.type, data.src_color);
                        break;
                    }

                case "poison":
                    {
                        SkillsData.SkillData data = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID];
                        returnSkill = new SkillPoison(skillID, imageID, elementID, data.dmg_rate, data.type, data.src_color, data.num);
                        break;
                    }

                case "explosivepower":
                    {
                        SkillsData.SkillData data = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID];
                        returnSkill = new SkillExplosivePower(skillID, imageID, elementID, data.dmg_rate, data.dst_color, data.p_heal, data.type, data.src_color, data.num);
                        break;
                    }

                case "explosivePowerAll":
                    {
                        SkillsData.SkillData data = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID];
                        returnSkill = new SkillExplosivePowerAll(skillID, imageID, elementID, data.dmg_rate, data.num);
                        break;
                    }
                case "dropUpColor":
                    returnSkill = new SkillColorDropChange(skillID, imageID, elementID, true, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].genericParamDic);
                    break;

                case "dropDownColor":
                    returnSkill = new SkillColorDropChange(skillID, imageID, elementID, false, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].genericParamDic);
                    break;

                case "invShield":
                    returnSkill = new Skill_InvalidShield(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].genericParamDic);
                    break;

                case "cancelEnemyAttack":
                    returnSkill = new Skill_CancelEnemyAttack(this.SkillID, this.ImageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type);
                    break;

                case "meteoControl":
                    returnSkill = new Skill_MeteoControl(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].genericParamDic);
                    break;

                case "drainBarrier":
                    returnSkill = new Skill_DrainBarrier(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate);
                    break;

                case "breakAround":
                    returnSkill = new Skill_BreakAround(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_left, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_right, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_top, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_bottom);
                    break;

                case "explosiveHeal":
                    returnSkill = new Skill_ExplosiveHeal(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].p_heal, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].src_color, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type);
                    break;

                case "gemPowerUp":
                    returnSkill = new Skill_GemPowerUp(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID]);
                    break;

                case "skillCancelCounter":
                    returnSkill = new SkillCancelCounter(skillID, imageID, elementID);
                    break;

                case "dmgUpAll":
                    {
                        SkillsData.SkillData data = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID];
                        returnSkill = new SkillDmgUpAll(skillID, imageID, elementID, data.dmg_rate, data.num);
                        break;
                    }

                case "genPgem":
                    {
                        SkillsData.SkillData data = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID];
                        returnSkill = new SkillGeneratePowerGem(skillID, imageID, elementID, data.num, data.genericParamDic);
                        break;
                    }

                case "randomSkill":
                    // nextSkillID is set to this record's ID so that, each time the skill
                    // finishes, UpdateSkill rebuilds a fresh random skill from the same record.
                    returnSkill = new SkillRandomSkill(skillID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].genericParamDic);
                    this.nextSkillID = skillID;
                    break;

                case "multiSkill":
                    // Each entry of the parameter list must supply skill_id, image_id, element_id
                    // and cutin. Int32.Parse and Boolean.Parse throw on a missing or malformed
                    // value. Sub-skills are built recursively at skill level 1, so their gauge
                    // maximum equals their cost, and a cutin of true gives skipCutin false.
                    var dictList = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].genericParamDic;
                    var skillList = dictList.Select(x => 
                    {
                        // A sub-skill ID absent from the table makes getSkill return null, and the
                        // skipCutin assignment then throws. Sub-skill cases can also overwrite
                        // this member's AttackPowerSkillRate or nextSkillID.
                        var skill = this.getSkill(1, Int32.Parse(x["skill_id"]), Int32.Parse(x["image_id"]), Int32.Parse(x["element_id"]));
                        skill.skipCutin = !Boolean.Parse(x["cutin"]);
                        return skill;
                    }).ToList();
                    returnSkill = new SkillMultiSkill(skillID, imageID, elementID, skillList);
                    break;

            }

            if (null != returnSkill)
            {
                // Tags the skill with its prog_id and with this member's slot and ID, which
                // SetDiversHealPoint and the skill itself can read later.
                returnSkill.ProgID = progID;
                returnSkill.Index = Index;
                returnSkill.DiverID = DiverID;

                // Every parameter entry that has the autoExec_GameStart key is checked, and a
                // value containing "true" anywhere sets the flag. When several entries carry the
                // key, the last one wins.
                foreach (var genD in SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].genericParamDic)
                {
                    if (genD.ContainsKey("autoExec_GameStart"))
                    {
                        returnSkill.autoExec_GameStart = genD["autoExec_GameStart"].Contains("true") ? true : false;
                    }
                }
            }
        }

        if (returnSkill != null)
        {
            returnSkill.GuideText = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].info_guide_text;
            // The gauge maximum drops by one for each skill level above 1. For example, cost 10 at
            // level 3 gives 8, and level 1 gives 10.
            returnSkill.SkillGaugeMax = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].cost + 1 - skill_level;
            // Stored unclamped, unlike AttackPowerSkillRate. dmg_rate 150 becomes 1.5.
            returnSkill.SkillAttackPower = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f;
            returnSkill.SkillGauge = 0;
            // Skills that start automatically at game start begin with a full gauge, and every
            // other skill begins at 0.
            if (returnSkill.autoExec_GameStart)
            {
                returnSkill.SkillGauge = returnSkill.SkillGaugeMax;
            }
        }

        return returnSkill;
    }

    /// <summary>
    /// Repaints the icon gauge on demand, using the same rule as Update. For example, gauge 5 with
    /// an estimate of 4 and a maximum of 8 shows 8. It does nothing until both the icon and the
    /// skill exist.
    /// </summary>
    public void UpdateGauge()
    {
        if(null == FaceIcon)
        {
            return;
        }

        if (null == skill)
        {
            return;
        }

        int checkGauge = Mathf.Min(skill.SkillGauge + ChargeGemEstimate, skill.SkillGaugeMax);
        FaceIcon.SetSkillChargeCount(checkGauge, skill.SkillGaugeMax, skill.autoExec_GameStart);
    }

    void Update()
    {
        // This reads faceObject before any null check, so Update relies on CreateDiverIcon having
        // run.
        FacePosition = faceObject.transform.position;

        if (null == FaceIcon) return;

        //  とりあえず常時描画
        if (skill != null)
        {
            // The displayed value includes the pending gem estimate. The panel opened below is
            // given the real gauge instead.
            int checkGauge = Mathf.Min(skill.SkillGauge + ChargeGemEstimate, skill.SkillGaugeMax);
            FaceIcon.SetSkillChargeCount(checkGauge, skill.SkillGaugeMax, skill.autoExec_GameStart);
        }
        //  移動中とか、ロック中とかにタップ判定すると面倒なので、判定の制限つけます。
        if (b_Skill || b_Lock || null == skill) return;


        // Handles three cases in turn: a tap while no tooltip is open opens the skill panel, a
        // long tap shows bad statuses, and releasing the long tap closes the tooltip.
        if (FaceIcon.TouchTest() && null == tooltip)
        {
            EventManager e = SingletonMonoBehaviour<EventManager>.Instance;
            // Until the tutorial flag is set, taps during an active event are allowed only when
            // the event marks tutorial buttons tappable. After that, any active event blocks taps.
            if (!SaveData.Data.bTutorialGacha)
            {
                if (e.IsActive() && !e.canTapTutorialButtons) return;
            }
            else
            {
                if (e.IsActive()) return;
            }

            //  状態チェック
            if (Status == STATUS.LOCK || !SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.CheckDiversAlive())
            {
                if (FaceIcon.TouchTest())
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                }
            }
            else
            {
                // Locks every member and sets b_Skill before the panel exists, so no other icon,
                // and not this one, can start a second flow while the panel is open.
                SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetDiversLockAll(true);
                b_Skill = true;
                FaceIcon.TouchIcon(1);

                // A panel is created only if none is open.
                if (null == panelObj)
                {
                    var x = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Anchor_Center, pfData);
                    MenuUtil.SetLayer(x, pfData.layer);
                    panelObj = x.GetComponent<SkillPanelObject>();
                    panelObj.SetDiverInfo(DiverID);

                    if (null != skill)
                    {
                        // The panel is passed the real gauge without ChargeGemEstimate, so it can
                        // show less than the icon does.
                        panelObj.SetSkillGaugeEx(0, skill.SkillGauge, skill.SkillGaugeMax, skill.autoExec_GameStart);
                    }
                    else
                    {
                        panelObj.SetSkillGaugeEx(0, 0, 0, false);
                    }

                    panelObj.SetSkillID(SkillID, LeaderSkillID, SkillLevel);
                    panelObj.SetLeaderSkillID(LeaderSkillID, Type);
                    if (null != this.OverdiveSkill)
                    {
                        var jsonReleased = this.OverdiveSkill.Where(o => o.skill_released).Select(o => o.skill_id).ToList();
                        var jsonCustomReleased = this.CustomOverdiveSkill.Where(o => o.skill_released).Select(o => o.skill_id).ToList();
                        panelObj.SetOverDiveSkill(this.Index, this.DiverID, jsonReleased, jsonCustomReleased);
                    }
                    panelObj.SetElementInfo(this.Element);
                    // From here, UpdateSkill watches the panel on each call.
                    skillSeq = SKILL_SEQ.WINDOW;

                    //	使われていたら色ロック
                    if (skill.autoExec_GameStart) panelObj.AutoExecLock();
                    else if (currentTurnInSkillUsed) panelObj.OnceLock();
                    else panelObj.UnLock();
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
            }
        }
        else if (FaceIcon.LongTap() && null == tooltip && GetActiveBadStatusList().Count > 0)
        {
            // A long tap opens a tooltip only when no tooltip is open and at least one bad status
            // is active. The tooltip gets one entry per status, in list order.
            tooltip = Tooltip.Open(FaceIcon.gameObject);

            foreach (var b in GetActiveBadStatusList())
            {
                var obj = tooltip.AddItem(b.DescriptionObjectPrefab);
            }

            tooltip.Reposition();
            // The tooltip is lifted by half its background height plus 80, and its x is half the
            // negated parent x. For example, a parent at x 200 gives -100.
            float tooltip_Pos_y = tooltip.transform.localPosition.y + tooltip.BGHeight / 2 + 80;
            float icon_Pos_x = -FaceIcon.transform.parent.localPosition.x * 0.5f;

            tooltip.transform.localPosition = new Vector3(icon_Pos_x, tooltip_Pos_y);
        }
        else if (!FaceIcon.LongTap() && null != tooltip)
        {
            // The tooltip closes on the first frame where the long tap is no longer held.
            Tooltip.Close(tooltip);
        }
    }

    /// <summary>
    /// ゲームフィールドをスキル用に変更
    /// </summary>
    public void UpdateSkillField()
    {
        // The field is scanned as a fixed 7 by 9 grid. fieldBlocks must be at least that size or
        // the indexer throws.
        int maxFieldX = 7;
        int maxFieldY = 9;

        BlockObject[,] fb = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks;
        for (int x = 0; x < maxFieldX; x++)
        {
            for (int y = 0; y < maxFieldY; y++)
            {
                // GemManagerでResetSkillReserveされないのでここで予約されているブロックを追加(一ターン過ぎるとブロックが消されてしまうので)
                if (fb[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE))
                    SingletonMonoBehaviour<GameSystem>.Instance.field.selList.Add(fb[x,y]);
            }
        }
    }

    /// <summary>
    /// Advances the skill flow by one step per call. It returns IDLE while waiting, END when the
    /// flow is idle, closed or charged, and the skill's own result while in SELECT.
    /// </summary>
    public Skill.RESULT UpdateSkill()
    {
        switch (skillSeq)
        {
            case SKILL_SEQ.IDLE: return Skill.RESULT.END;

            case SKILL_SEQ.WINDOW:

                // While the panel is still open, only the skill is updated. All decisions wait
                // until the panel reports that it has ended.
                if (panelObj.IsEnd())
                {
                    if (null == skill)
                    {
                        UnityEngine.Object.Destroy(panelObj.gameObject);
                        panelObj = null;
                        FaceIcon.TouchIcon(0);
                        b_Skill = false;
                        skillSeq = SKILL_SEQ.IDLE;
                        return Skill.RESULT.END;
                    }
                    skill.Update();

                    // A charge index of 0 means a single charge and any other index means charge
                    // all. The panel is closed here, but the ticket is spent on a later call.
                    if (panelObj.IsCharge())
                    {
                        if (0 == panelObj.GetChargeIdx())
                        {
                            skillSeq = SKILL_SEQ.CHARGE;
                        }
                        else
                        {
                            skillSeq = SKILL_SEQ.CHARGE_ALL;
                        }
                        UnityEngine.Object.Destroy(panelObj.gameObject);
                        panelObj = null;
                    }
                    else if (panelObj.IsOk() && this.currentTurnInSkillUsed != true)
                    {
                        skill.StartSkill();
                        skillSeq = SKILL_SEQ.SELECT;
                        UnityEngine.Object.Destroy(panelObj.gameObject);
                        panelObj = null;
                    }
                    else
                    {
                        FaceIcon.TouchIcon(0);
                        UnityEngine.Object.Destroy(panelObj.gameObject);
                        panelObj = null;
                        b_Skill = false;
                        skillSeq = SKILL_SEQ.IDLE;
                        return Skill.RESULT.END;
                    }
                }
                else
                {
                    if (null != skill)
                        skill.Update();
                }

                return Skill.RESULT.IDLE;

            // Entered through SkillForceStart. It skips the panel entirely and requires a non-null
            // skill.
            case SKILL_SEQ.FORCE_START:
                skill.StartSkill();
                skillSeq = SKILL_SEQ.SELECT;
                panelObj = null;
                return Skill.RESULT.IDLE;

            case SKILL_SEQ.SELECT:
                {
                    // Every result in the first group counts as a completed use. END only releases
                    // the icon and b_Skill, leaving the gauge and the used flags as they were.
                    var result = skill.Update();
                    switch (result)
                    {
                        case Skill.RESULT.FIELD:
                        case Skill.RESULT.MOVE_BLOCK:
                        case Skill.RESULT.DIVER_ATK_ALL:
                        case Skill.RESULT.DIVER_ATK:
                        case Skill.RESULT.DIVER_ATK_POISON:
                        case Skill.RESULT.DIVER_ATK_RANDOM:
                        case Skill.RESULT.DIVER_ATK_RANDOM_ALL:
                        case Skill.RESULT.DIRECT:
                        case Skill.RESULT.END_DO_NOTHING:
                            // The random skill is rebuilt before the reset, so the gauge,
                            // PlayCount and auto-start check that follow apply to the new skill
                            // object.
                            if (this.nextSkillID > 0)
                            {
                                this.SetSkillBySkillID(this.nextSkillID, (int)this.Element);
                            }
                            skill.SkillGauge = 0;
                            FaceIcon.TouchIcon(0);
                            b_Skill = false;
                            skill.PlayCount++;
                            this.currentTurnInSkillUsed = true; //  一ターンに一度のスキルを使ったかどうか。
                            if (skill.autoExec_GameStart) this.autoExecGameStartSkillUsed = true;   //	ゲーム開始時自動発動使ったかどうか
                            break;

                        case Skill.RESULT.END:
                            FaceIcon.TouchIcon(0);
                            b_Skill = false;
                            Debug.LogError("FINISH SKILL");
                            break;
                    }

                    return result;
                }

            case SKILL_SEQ.CHARGE:
            case SKILL_SEQ.CHARGE_ALL:

                // charge check
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                {
                    if (skillSeq == SKILL_SEQ.CHARGE)
                    {
                        // single charge
                        SingletonMonoBehaviour<GameSystem>.Instance.skill_charge_ticket_limit_count--;
                        // Removes one unit of item 1006 and saves immediately, after lowering the
                        // game system's per-battle single-charge counter.
                        SaveData.SubItem(1006, 1);
                        SaveData.Save();
                        skill.MaxSkillGauge();
                    }
                    else
                    {
                        // all charge
                        SingletonMonoBehaviour<GameSystem>.Instance.skill_all_charge_ticket_limit_count--;
                        // Removes one unit of item 1007 and saves. The loop then fills the gauge
                        // of every member from the diver manager, this one included.
                        SaveData.SubItem(1007, 1);
                        SaveData.Save();

                        DiverManager manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
                        int diver_max = manager.GetDiverNum();
                        for (int i = 0; i < diver_max; i++)
                        {
                            DiverObject diver = manager.Diver(i);
                            diver.skill.MaxSkillGauge();
                        }
                    }

                    FaceIcon.TouchIcon(0);
                    b_Skill = false;
                    skillSeq = SKILL_SEQ.IDLE;
                    return Skill.RESULT.END;
                }
                break;
        }
        return Skill.RESULT.END;
    }

    /// <summary>
    /// Returns true only for ACTIVE and WEAK, so LOCK and EXCLUDE both count as inactive.
    /// </summary>
    public bool IsStatusActive()
    {
        switch (Status)
        {
            case STATUS.ACTIVE:
            case STATUS.WEAK:
                return true;

            default:
                break;
        }
        return false;
    }

    public bool SkillStarted()
    {
        return b_Skill;
    }

    public void SetLock(bool sw)
    {
        b_Lock = sw;
    }

    /// <summary>
    /// Adds gauge only while the skill is not yet fully charged. The Charge sound plays once, on
    /// the call that completes the charge.
    /// </summary>
    public void AddSkillGauge(int gauge)
    {
        if (null != skill)
        {
            if (!skill.IsSkillCharged())
            {
                skill.AddSkillGauge(gauge);
                if (skill.IsSkillCharged())
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Charge", 0);
            }
        }
    }

    /// <summary>
    /// Passes the decrease straight to the skill. Without a skill the call does nothing.
    /// </summary>
    public void DecSkillGauge(int gauge)
    {
        if (null != skill)
        {
            skill.DecSkillGauge(gauge);
        }
    }

    /// <summary>
    /// Only the heal and healColor types with a positive heal amount push that amount to the diver
    /// manager. The amount is truncated by the int cast, so 12.7 becomes 12.
    /// </summary>
    private void SetDiversHealPoint()
    {
        if (SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager != null && skill != null)
        {
            switch (skill.ProgID)
            {
                case "healColor":
                case "heal":
                    if (skill.HealPoint > 0)
                    {
                        SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint((CheckedLong)(int)skill.HealPoint, false);
                    }
                    break;
            }
        }
    }

    public Vector3 GetFacePosition()
    {
        return FacePosition;
    }

    public GameObject GetFaceIconObject()
    {
        return faceObject;
    }

    public void SetStatusClearEffect()
    {
        GameObject eff = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetEffect(DiverManager.EFFECT.STATUS_CLEAR);
        // The clear effect is attached as a child of the face icon, and only when both the effect
        // prefab and the icon exist.
        GameObject icon = GetFaceIconObject();
        if (eff != null && icon != null)
        {
            NGUITools.AddChild(icon, eff);
        }
    }

    /// <summary>
    /// Forces attack and heal to 1 and redraws the icon with the given images. SetStatusDefault
    /// restores the saved start values afterwards.
    /// </summary>
    public void SetStatusWeak(int imageID, int diverID)
    {
        Status = DiverObject.STATUS.WEAK;
        AttackPower = 1;
        Healpoint = 1;
        FaceIcon.SetFaceIcon(imageID, diverID);
    }

    public void SetStatusExclude(bool playAnimation = true)
    {
        // Stores zeros as well as relying on the getters. Because of that, leaving exclusion must
        // go through SetStatusDefault to restore the values.
        Status = DiverObject.STATUS.EXCLUDE;
        AttackPower = 0;
        Healpoint = 0;

        if (playAnimation)
        {
            this.ExcludeAnimation();
        }
    }

    /// <summary>
    /// Undoes the movement and spin applied by the exclude animation by resetting the icon's local
    /// pose, then restores the default status.
    /// </summary>
    public void CancelStatusExclude()
    {
        GameObject faceIconObj = this.GetFaceIconObject();

        faceIconObj.transform.localPosition = UnityEngine.Vector3.zero;
        faceIconObj.transform.localRotation = UnityEngine.Quaternion.identity;

        this.SetStatusDefault();
    }

    public void SetStatusDefault()
    {
        // Each value is restored from its start copy when that copy is zero or more, and from the
        // base value otherwise. For example, AttackPowerStart -1 with AttackPowerBase 900 restores
        // 900.
        Status = DiverObject.STATUS.ACTIVE;
        if (0f <= AttackPowerStart)
        {
            AttackPower = AttackPowerStart;
        }
        else
        {
            AttackPower = AttackPowerBase;
        }
        if (0f <= HealpointTemp)
        {
            Healpoint = HealpointTemp;
        }
        else
        {
            Healpoint = HealpointBase;
        }
        FaceIcon.SetFaceIcon(ImageID, DiverID);
    }

    public bool IsWeak()
    {
        return DiverObject.STATUS.WEAK == Status;
    }

    /// <summary>
    /// Creates the attack buff effect through BuffPane on the first call. Later calls set the
    /// animator's on flag to first. Either way the buffCnt label shows num and the count flag is
    /// raised.
    /// </summary>
    public void SetAtkBuffEffect(int num, bool first = false)
    {
        if (null == buffAtkObj)
        {
            buffAtkObj = skillBuffPane.SetBuffEffect(Resources.Load("diver/BuffAtk") as GameObject);
            buffAtkObj.transform.localPosition = new Vector3(0, 0, 0);
        }
        else
        {
            buffAtkObj.GetComponent<Animator>().SetBool("on", first);
        }

        if (!buffAtkObj.activeSelf)
        {
            buffAtkObj.SetActive(true);
        }

        UILabel uilabel;
        uilabel = buffAtkObj.transform.Find("buffCnt").GetComponent<UILabel>();
        uilabel.text = num.ToString();
        buffAtkObj.GetComponent<Animator>().SetBool("count", true);
    }

    /// <summary>
    /// Uses the same create-or-reuse pattern as SetAtkBuffEffect, with the attack-all prefab and
    /// its own field.
    /// </summary>
    public void SetAtkAllBuffEffect(int num, bool first = false)
    {
        if (null == buffAtkAllObj)
        {
            buffAtkAllObj = skillBuffPane.SetBuffEffect(Resources.Load("diver/BuffAtkAll") as GameObject);
            buffAtkAllObj.transform.localPosition = new Vector3(0, 0, 0);
        }
        else
        {
            buffAtkAllObj.GetComponent<Animator>().SetBool("on", first);
        }

        if (!buffAtkAllObj.activeSelf)
        {
            buffAtkAllObj.SetActive(true);
        }

        UILabel uilabel;
        uilabel = buffAtkAllObj.transform.Find("buffCnt").GetComponent<UILabel>();
        uilabel.text = num.ToString();
        buffAtkAllObj.GetComponent<Animator>().SetBool("count", true);
    }

    /// <summary>
    /// Uses the same create-or-reuse pattern as SetAtkBuffEffect, with the heal prefab and its own
    /// field.
    /// </summary>
    public void SetHealBuffEffect(int num, bool first = false)
    {
        if (null == buffHealObj)
        {
            buffHealObj = skillBuffPane.SetBuffEffect(Resources.Load("diver/BuffHeal") as GameObject);
            buffHealObj.transform.localPosition = new Vector3(0, 0, 0);
        }
        else
        {
            buffHealObj.GetComponent<Animator>().SetBool("on", first);
        }

        if (!buffHealObj.activeSelf)
        {
            buffHealObj.SetActive(true);
        }

        UILabel uilabel;
        uilabel = buffHealObj.transform.Find("buffCnt").GetComponent<UILabel>();
        uilabel.text = num.ToString();
        buffHealObj.GetComponent<Animator>().SetBool("count", true);
    }

    public void DestroyAtkBuffEffect()
    {
        // Removal is handed to BuffPane, and the reference field is left as it is.
        skillBuffPane.RemoveBuffEffect(buffAtkObj);
    }

    public void DestroyAtkAllBuffEffect()
    {
        skillBuffPane.RemoveBuffEffect(buffAtkAllObj);
    }

    public void DestroyHealBuffEffect()
    {
        skillBuffPane.RemoveBuffEffect(buffHealObj);
    }

    /// <summary>
    /// 一ターンに一度発動するスキルを使ったかどうか。
    /// </summary>
    public void ResetCurrentTurnInSkillUsed(){
        // Clearing this lets the next panel open unlocked and lets OK start the skill again.
        this.currentTurnInSkillUsed = false;
    }

	public List<IDiverBadStatus> GetActiveBadStatusList()
	{
		// Returns null when no enemy attack manager exists. Otherwise it returns the enemy attacks
		// that implement IDiverBadStatus and report active for this member's Index.
		EnemyAttackManager eatkManager = SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_atk_manager;

        if(eatkManager == null)
        {
            return null;
        }

		List<IDiverBadStatus> BadStatuses = eatkManager.eatkLists
            .Select(kvp => kvp.Value as IDiverBadStatus)
            .Where(s => s != null && s.IsActive(this.Index))
            .ToList();
		return BadStatuses;
	}

    /// <summary>
    /// The next UpdateSkill call starts the skill without a panel. b_Skill is not set here.
    /// </summary>
    public void SkillForceStart()
    {
        skillSeq = SKILL_SEQ.FORCE_START;
    }

    public bool isSkillSeqIdle()
    {
        return skillSeq == SKILL_SEQ.IDLE;
    }

    public void ExcludeAnimation()
    {
        // Runs the flight as a coroutine on this component, so stopping or disabling the component
        // also ends it.
        this.StartCoroutine(this.ExcludeAnimationCoroutine());
    }

    private System.Collections.IEnumerator ExcludeAnimationCoroutine()
    {
        Vector3 left = GameObject.Find("01_Flame_left").transform.position;
        Vector3 right = GameObject.Find("01_Flame_right").transform.position;
        GameObject disp = this.GetFaceIconObject();
        // The two possible directions point from the icon toward the left and right frame objects,
        // raised by half a unit. Converting to Vector2 drops the z component.
        Vector2[] dirs = new Vector2[] { left - disp.transform.position + Vector3.up * 0.5f, right - disp.transform.position + Vector3.up * 0.5f };
        // Random.Range with integer bounds returns 0 or 1, so each side is picked with equal
        // chance.
        Vector2 dir = dirs[UnityEngine.Random.Range(0, 2)];
        float moveSpeed = 8f;
        float rotateSpeed = 2f;

        yield return new WaitWhile(() => {
            // The distance moved per frame scales with the length of dir, because dir is not
            // normalised. The icon spins at 720 degrees per second.
            disp.transform.Translate(dir * Time.deltaTime * moveSpeed);
            disp.transform.Rotate(Vector3.forward, Time.deltaTime * 360f * rotateSpeed);
            // The x direction is flipped whenever the icon passes either frame edge, which keeps
            // it bouncing between them.
            dir.x = disp.transform.position.x < left.x ? -dir.x : dir.x;
            dir.x = disp.transform.position.x > right.x ? -dir.x : dir.x;
            // The flight ends on the first frame the icon's world y reaches 3 or more.
            return disp.transform.position.y < 3f;
        });
    }
}
