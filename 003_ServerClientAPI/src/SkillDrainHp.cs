/*
 * Runs a drain attack as a two-level state machine. Update moves TASK from START, which plays the
 * cut-in, to PLAY. In PLAY, subUpdate steps SUBTASK through attacking, drain effects and the drain
 * animation, then heals the divers and sets TASK to END. Attacked enemies are gathered in emArr
 * and their damage is summed in totalDmg, which calcDrain turns into the heal. StartSkill must run
 * before each use to reset the task state, result and totalDmg.
 */
using System.Collections.Generic;

public class SkillDrainHp : Skill
{
    /// <summary>
    /// Values run consecutively from READY, and subUpdate advances them in declared order, one step
    /// per call.
    /// </summary>
    private enum SUBTASK
    {
        READY = 55,
        ATTACK,
        EFFECT,
        DRAIN,
        END,
    }

    // メンバ
    RESULT result = RESULT.IDLE;	
    /// <summary>
    /// Damage amount: a flat value when sTypeDmg contains "fixed", otherwise a percentage of the
    /// diver's attack power.
    /// </summary>
    int iDamage = 0;
    string sTypeDmg = null;
    /// <summary>
    /// Heal amount: flat when sTypeHeal contains "fixed", otherwise a percentage of totalDmg.
    /// </summary>
    int iHeal = 0;
    string sTypeHeal = null;
    /// <summary>
    /// Any value containing "all" hits every living enemy; anything else hits one estimated target.
    /// </summary>
    string sTarget = null;

    // 今回のダメージ合計
    int totalDmg = 0;
    // 被攻撃エネミー
    List<EnemyObject> emArr;

    /// <summary>
    /// The defaults give a fixed 1-damage, single-target attack with no heal. TASK.READY falls to
    /// Update's default case, which switches to IDLE, so nothing plays until StartSkill sets START.
    /// </summary>
    public SkillDrainHp(int sID, int imgID, int eleID, int dmg = 1, string dtype = "fixed", int heal = 0, string htype = "percent", string target = "single")
    {
        curTask = TASK.READY;
        curSubTask = SUBTASK.READY;
        this.result = RESULT.IDLE;

        this.Id = sID;
        this.ElementID = eleID;

        iDamage = dmg;
        sTypeDmg = dtype;
        iHeal = heal;
        sTypeHeal = htype;
        sTarget = target;

        totalDmg = 0;

        emArr = new List<EnemyObject>();

        this.DebugParameters();	// テストパラメータ

        createCutin(sID, imgID, eleID);
    }

    private SUBTASK curSubTask { get; set; }

    ~SkillDrainHp()
    {

    }

    public override void StartSkill()
    {
        curTask = TASK.START;
        curSubTask = SUBTASK.READY;
        this.result = RESULT.IDLE;

        totalDmg = 0;
    }

    /// <summary>
    /// Returns IDLE until the texture is loaded. The call that sets TASK.END still returns IDLE;
    /// every later call returns FIELD until StartSkill resets result.
    /// </summary>
    public override RESULT Update()
    {
        if (IsLoadTexture == false) return RESULT.IDLE;

        switch (curTask)
        {
            case TASK.IDLE:
                break;
            case TASK.START:
                this.startCutin();
                curTask = TASK.PLAY;
                break;
            case TASK.PLAY:
                subUpdate();
                break;
            case TASK.END:
                result = RESULT.FIELD;
                break;
            default:
                curTask = TASK.IDLE;
                break;
        }

        return result;
    }

    /// <summary>
    /// Each call performs at most one step, so the sequence needs at least five PLAY calls: READY,
    /// ATTACK, EFFECT, DRAIN and END.
    /// </summary>
    private void subUpdate()
    {
        switch (curSubTask)
        {
            case SUBTASK.READY:
                curSubTask = SUBTASK.ATTACK;
                break;
            case SUBTASK.ATTACK:
                AttackEnemy();
                curSubTask = SUBTASK.EFFECT;
                Wait(30);
                break;
            case SUBTASK.EFFECT:
                DrainEffect();
                curSubTask = SUBTASK.DRAIN;
                Wait(30);
                break;
            case SUBTASK.DRAIN:
                DrainFromEnemy();
                curSubTask = SUBTASK.END;
                Wait(30);
                break;
            case SUBTASK.END:
                DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
                // The heal is computed only here, after AttackEnemy has filled totalDmg. emArr is
                // then cleared so that the next cast starts with no targets.
                diver_manager.SetHealPoint(calcDrain(iHeal));
                emArr.Clear();
                curTask = TASK.END;
                Wait(10);
                break;
        }
    }

    private void AttackEnemy()
    {
        GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
        EnemyManager enemyManager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
        DiverManager diverManager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
        // Starts target estimation. In the single-target branch the estimate is given the raw
        // iDamage rather than calcDamage's result, so in percent mode it sees the percentage
        // value.
        enemyManager.GetTargetEnemyEstimateBegin();

        DiverObject diverObj = diverManager.Diver(Index);
        diverObj.FaceIcon.TouchIcon(1);

        if(sTarget.Contains("all")){
            //全体攻撃
            List<int> aliveList = enemyManager.GetEnemyAliveList();
            foreach (var index in aliveList) {
                EnemyObject em = enemyManager.enemy_list[index];
                int dmg = calcDamage();
                enemyManager.SetHitDamageStart(index , dmg , EnemyManager.DamageInfo.EFFECT_KIND.NONE, ELEMENT.NONE, ATTACK_TYPE.SKILL);
                field.CreateEffectToEnemy(Index, index, dmg, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, diverObj.Element);
                emArr.Add(em);
                // Sums across enemies; for example, three enemies taking 120 each give a totalDmg
                // of 360.
                totalDmg += dmg;
            }
        } else {
            //単体攻撃
            int emIndex = enemyManager.GetTargetEnemyEstimate(ELEMENT.NONE, iDamage);
            EnemyObject em = enemyManager.enemy_list[emIndex];
            int dmg = calcDamage();
            enemyManager.SetHitDamageStart(emIndex, dmg, EnemyManager.DamageInfo.EFFECT_KIND.NONE, ELEMENT.NONE, ATTACK_TYPE.SKILL);
            field.CreateEffectToEnemy(Index, emIndex, dmg, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, diverObj.Element);
            emArr.Add(em);
            // Assigned, not added, since only one enemy is hit.
            totalDmg = dmg;
        }
    }

    private void DrainEffect()
    {
        GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
        EnemyManager enemyManager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
        if (0 < emArr.Count)
        {
            foreach (var em in emArr) {
                // The prefab is loaded again for each enemy and added as a child of that enemy's
                // display object.
                UnityEngine.GameObject obj = UnityEngine.Resources.Load("INGame/DrainEffect") as UnityEngine.GameObject;
                NGUITools.AddChild(em.enemy_disp.enemy_object, obj);
            }
        }
    }

    private void DrainFromEnemy()
    {
        GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
        EnemyManager enemyManager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;

        foreach (var em in emArr) {
            // Each stored enemy's current index is looked up again by GUID instead of being reused
            // from AttackEnemy.
            field.CreateDrainEffect(enemyManager.GetEnemyIndex(em.GUID));
        }
    }

    /// <summary>
    /// 与えるダメージ計算
    /// </summary>
    /// <returns></returns>
    private int calcDamage()
    {
        int damage = 0;
        if (sTypeDmg.Contains("fixed"))
        {
            damage = iDamage;
        }
        else
        {
            // Percent mode: an attack power of 200 and iDamage of 150 give 200 * 1.5 = 300,
            // truncated to int.
            damage = (int)(SingletonMonoBehaviour<GameFieldObject>.Instance.damageManager.CalcAttackPower(this.Index) * (iDamage * 1.0f * 0.01f));
        }

        return damage;
    }

    /// <summary>
    /// 自分に与える回復量を計算
    /// </summary>
    /// <returns></returns>
    private int calcDrain(int heal)
    {
        int drain = 0;
        // Any type not containing "fixed", including the default "percent", takes the percentage
        // branch.
        if (sTypeHeal.Contains("fixed"))
        {
            drain = heal;
        }
        else
        {
            // For example, heal 20 with a totalDmg of 360 gives 20 * 3.6 = 72 HP.
            drain = (int)(heal *  (totalDmg * 0.01f));
        }

        return drain;
    }

    /// <summary>
    /// 開発中用
    /// </summary>
    private void DebugParameters()
    {
    }
}
