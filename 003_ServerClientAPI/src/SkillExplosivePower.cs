/// <summary>
/// ダイバースキル：攻撃力アップ
/// </summary>
public class SkillExplosivePower : Skill, ISkillCancel
{
    /// <summary>
    /// HP cost paid from the shared diver HP on activation; its meaning depends on sTypeDmg.
    /// </summary>
    private int iDamage;
    private string sTypeDmg;
    /// <summary>
    /// Attack buff value: a flat bonus when sTypeBuff contains "fixed", otherwise a rate.
    /// </summary>
    private int iBuff;
    private string sTypeBuff;
    /// <summary>
    /// Contains either "self" or one or more of the color words listed in Update.
    /// </summary>
    private string aTarget;
    /// <summary>
    /// Buff duration. Zero or less skips the buff, but the HP cost is still paid.
    /// </summary>
    private int iTurn;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="skillID"></param>
    /// <param name="imageID"></param>
    /// <param name="elementID"></param>
    /// <param name="dmg">ダイバー攻撃力</param>
    /// <param name="dtype">該当ダイバー攻撃力の減らし方</param>
    /// <param name="buff">適合ダイバーの効果</param>
    /// <param name="btype">攻撃増加の増え方</param>
    /// <param name="target">対象のダイバー</param>
    /// <param name="turn">増加持続ターン数</param>
    public SkillExplosivePower(int skillID, int imageID, int elementID, int dmg, string dtype, int buff, string btype, string target, int turn)
    {
        this.Id = skillID;
        this.ElementID = elementID;
        iDamage = dmg;
        sTypeDmg = dtype;
        iBuff = buff;
        sTypeBuff = btype;
        aTarget = target;
        iTurn = turn;

        this.createCutin(skillID, imageID, elementID);
    }

    public override void StartSkill()
    {
        b_Active = true;
        b_Ready = false;
    }

    /// <summary>
    /// The first ready call starts the cut-in and returns IDLE. The next call pays the HP cost,
    /// plays the sound, applies buffs and returns DIRECT.
    /// </summary>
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
            DiverManager diverManager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
            int attDmg = CalcDamageWithType(sTypeDmg);
            // The cost is taken before any buff is set.
            diverManager.SetDamageWithoutEffect(attDmg, ELEMENT.NONE);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_stagedive", true);
            //増加バフ
            if (0 < iTurn)
            {
                // "self" is checked first, so a target that contains both "self" and a color buffs
                // only the caster.
                if (aTarget.Contains("self"))
                {
                    //発動者のみ
                    var d = diverManager.Diver(this.Index);
                    this.SetBuffToDiver(d);
                }
                else
                {
                    //属性が一致するダイバー全員
                    string[] colorToNum = new string[5] { "white", "red", "blue", "green", "purple" };
                    // Advanced for every color word, matched or not, so it always equals the
                    // word's position in colorToNum.
                    int index = 0;
                    foreach (var tStr in colorToNum)
                    {
                        if (aTarget.Contains(tStr))
                        {
                            for (int i=0; i<diverManager.GetDiverNum(); i++)
                            {
                                DiverObject d = diverManager.Diver(i);
                                // A diver matches when its Element, cast to int, equals the word's
                                // position; for example, "red" matches Element value 1. A target
                                // with several color words buffs several groups.
                                if (index == (int)d.Element)
                                {
                                    this.SetBuffToDiver(d);
                                }
                            }
                        }
                        index++;
                    }
                }
            }

            return RESULT.DIRECT;
        }
        return RESULT.IDLE;
    }

    /// <summary>
    /// 与えるダメージを計算する
    /// </summary>
    private int CalcDamageWithType(string type)
    {
        // Current and max HP come from the shared diver pool, not from the casting diver.
        int nowHitpoint = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint;
        int maxHitPoint = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.MaxHitpoint;
        int damage = 0;
        // "percent" is tested before "fixed". For example, max HP 1000 with iDamage 30 costs 300,
        // and any iDamage above 99 is capped at 99%, which costs 990.
        if (type.Contains("percent")) {
            //HPの割合の場合
            damage = iDamage > 99 ? (int)(maxHitPoint * 0.99) : (int)(maxHitPoint * (iDamage * 0.01));
            //固定ダメージ時にHPが削りきれない設定だった時用
            if (damage >= nowHitpoint) {
                // If the cost is at least current HP, it is lowered so that 1 HP is left.
                damage = nowHitpoint - 1;
            }
        }
        else if (type.Contains("fixed")) {
            //ダメージ固定値が指定されている場合
            damage = iDamage >= nowHitpoint  ? (nowHitpoint - 1) : iDamage;
        }
        else {
            //なんにも指定がなければHPが1残るまで
            damage = nowHitpoint - 1;
        }
        // The cost never exceeds current HP minus 1. For example, fixed 80 with 50 HP returns 49,
        // and with neither keyword 250 HP returns 249.
        return damage;
    } 

    /// <summary>
    /// バフ設定
    /// </summary>
    /// <param name="diver"></param>
    private void SetBuffToDiver(DiverObject diver)
    {
        diver.buffAtkTurnLeft = iTurn;
		diver.SetAtkBuffEffect(iTurn);
        // A fixed buff sets buffAtkDmg and any other type sets buffAtkRate; the other field keeps
        // its previous value.
        if (sTypeBuff.Contains("fixed")) {
            diver.buffAtkDmg = iBuff;
        }
        else {
            diver.buffAtkRate = iBuff;
        }
    }

    /// <summary>
    /// バフ・デバフ中かどうか
    /// </summary>
    /// <returns><c>true</c>, if buff skill activate was ised, <c>false</c> otherwise.</returns>
    public	override bool IsBuffSkillActivate()
    {
        // Reads only the casting diver's counter, even when the buff went to other divers by
        // color.
        var diver = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(Index);
        if(diver.buffAtkTurnLeft > 0)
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
        // Clears the counter and effect on every diver, not only the divers this skill buffed; the
        // buff values themselves are not touched.
        foreach (var diver in SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers())
        {
            diver.buffAtkTurnLeft = 0;
			diver.DestroyAtkBuffEffect();
        }
    }
}
