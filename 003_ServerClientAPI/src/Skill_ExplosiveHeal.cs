/// <summary>
/// Gives divers a heal buff. After StartSkill, the first ready Update starts the cut-in. The next
/// sets healRate and a countAdd-turn counter, then returns DIRECT. The buff goes to the caster
/// alone, or to every diver that matches by ANY element, by the same element or by diver type.
/// IsBuffSkillActivate reports only the caster's counter, and Cancel clears the counter and effect
/// on all divers.
/// </summary>
public class Skill_ExplosiveHeal : Skill, ISkillCancel
{
    ELEMENT element = ELEMENT.NONE;            //対象の属性
    DiverObject.DIVER_TYPE type = DiverObject.DIVER_TYPE.NONE;
    readonly int healRate = 0;                  //回復量
    readonly int countAdd = 0;                  //継続ターン
    readonly bool self = false;

    public Skill_ExplosiveHeal(int skillID, int imageID, int elementID, int num, int heal, string elem, string type)
    {
        this.Id = skillID;
        this.ElementID = elementID;
        countAdd = num;
        this.element = ElementUtil.element(elem);
        // Exact comparison, so only the full string "self" selects the caster-only path.
        if (type == "self") {
            self = true;
        }
        // The same string is also parsed as a diver type, with NONE passed as the fallback.
        this.type = StringParser.String2DiverType(type, DiverObject.DIVER_TYPE.NONE);
        this.healRate = heal;
        this.createCutin(skillID, imageID, elementID);
    }

    public override void StartSkill()
    {
        b_Active = true;
        b_Ready = false;
    }

    public override RESULT Update()
    {
        if (b_Active == false) return RESULT.IDLE;
        if (IsLoadTexture == false) return RESULT.IDLE;

        if (b_Ready == false)
        {
            b_Ready = true;
            this.startCutin();
        }
        else
        {
            b_Active = false;
            DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
            if (self) {
                //発動者のみ
                var d = diver_manager.Diver(this.Index);
                this.SetBuffToDiver(d);
            }
            else {
                //属性が一致するダイバー全員
                foreach (var diver in diver_manager.GetDivers()) {
                    // A diver needs to pass only one of the three tests. When type is NONE, any
                    // diver whose DiverType is NONE also matches.
                    if (element == ELEMENT.ANY || element == diver.Element || type == diver.DiverType) {
                        this.SetBuffToDiver(diver);
                    }
                }
            }

            return RESULT.DIRECT;
        }
        return RESULT.IDLE;
    }

    /// <summary>
    /// バフ設定
    /// </summary>
    /// <param name="diver"></param>
    private void SetBuffToDiver(DiverObject diver)
    {
        // Overwrites any earlier heal buff's turns and rate rather than stacking them.
        diver.buffHealTurnLeft = countAdd;
        diver.SetHealBuffEffect(countAdd);
        diver.buffHealRate = healRate;
    }

    /// <summary>
    /// バフ・デバフ中かどうか
    /// </summary>
    /// <returns><c>true</c>, if buff skill activate was ised, <c>false</c> otherwise.</returns>
    public	override bool IsBuffSkillActivate()
    {
        var diver = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(Index);
        if (diver.buffHealTurnLeft > 0)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Cancel the buff on all divers.
    /// </summary>
    public void Cancel()
    {
        foreach (var diver in SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers())
        {
            diver.buffHealTurnLeft = 0;
            diver.DestroyHealBuffEffect();
        }
    }
}
