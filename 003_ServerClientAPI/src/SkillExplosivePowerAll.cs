/// <summary>
/// ダイバースキル：全体攻撃力アップ
/// </summary>
public class SkillExplosivePowerAll : Skill , ISkillCancel
{
    /// <summary>
    /// Written to every diver's buffAtkRate; readonly, so it is fixed at construction.
    /// </summary>
    readonly int damageRate = 0;
    /// <summary>
    /// Turn count for both attack-buff counters; zero or less skips the buff.
    /// </summary>
    readonly int remainTurn = 0;
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="skillID"></param>
    /// <param name="imageID"></param>
    /// <param name="elementID"></param>
    /// <param name="dmg">ダイバー攻撃力</param>
    /// <param name="turn">増加持続ターン数</param>
    public SkillExplosivePowerAll(int skillID, int imageID, int elementID, int dmg, int turn)
    {
        this.Id = skillID;
        this.ElementID = elementID;
        this.damageRate = dmg;
        this.remainTurn = turn;

        this.createCutin(skillID, imageID, elementID);
    }

    public override void StartSkill()
    {
        b_Active = true;
        b_Ready = false;
    }

    /// <summary>
    /// The first ready call starts the cut-in and returns IDLE. The next plays the sound, buffs
    /// every diver when remainTurn is positive, and returns DIRECT without any HP cost.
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
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_stagedive", true);
            //増加バフ
            if (0 < this.remainTurn)
            {
                // Every diver is buffed, regardless of element or type.
                for (int i = 0; i < diverManager.GetDiverNum(); i++)
                {
                    DiverObject d = diverManager.Diver(i);
                    this.SetBuffToDiver(d);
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
        // Sets both the single and the all-diver attack counters and effects. Each skill's
        // IsBuffSkillActivate reads its own counter, so both see this buff; buffAtkDmg is not
        // changed.
        diver.buffAtkTurnLeft = this.remainTurn;
        diver.buffAtkRate = this.damageRate;
		diver.buffAtkAllTurnLeft = this.remainTurn;
		diver.SetAtkBuffEffect(this.remainTurn);
		diver.SetAtkAllBuffEffect(this.remainTurn);
    }

    /// <summary>
    /// バフ・デバフ中かどうか
    /// </summary>
    /// <returns><c>true</c>, if buff skill activate was ised, <c>false</c> otherwise.</returns>
    public	override bool IsBuffSkillActivate()
    {
        // Reads only the casting diver's all-diver counter, so a buff from SkillExplosivePower
        // alone does not count here.
        var diver = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(Index);
		if(diver.buffAtkAllTurnLeft > 0)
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
        // Clears both counters and both effects on every diver, including any single-target buff
        // that SkillExplosivePower set.
        foreach (var diver in SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers())
        {
			diver.buffAtkAllTurnLeft =  0;
            diver.buffAtkTurnLeft = 0;
			diver.DestroyAtkBuffEffect();
			diver.DestroyAtkAllBuffEffect();
        }
    }
}
