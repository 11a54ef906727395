/*
 * Defines guard skills that differ only in the enemy attack type they return from guardAttackType.
 * Ten derive directly from GuardEnemyAttack_Base; the four status ones, ChargeDown, Charm,
 * Hypnosis and Weak, go through GuardEnemyAttack_StatusBase, which ties each copy to one diver
 * index so per-diver clones hash apart.
 */
using UnityEngine;

/// <summary>
/// Adds a diver index to the base guard so one skill can be held separately for each diver.
/// </summary>
public class GuardEnemyAttack_StatusBase : GuardEnemyAttack_Base, IOverDiveSkillForDiver
{
    public int targetDiverIndex { get; set; }

    /// <summary>
    /// Joins prog_id and targetDiverIndex as text before hashing; prog_id 7 for diver 2 hashes the
    /// string "72", so the same skill on different divers gets different keys.
    /// </summary>
    public override int hashCode
    {
        get { return string.Format("{0}{1}", prog_id, targetDiverIndex).GetHashCode(); }
    }

    /// <summary>
    /// Relies on base.Clone returning a GuardEnemyAttack_StatusBase subtype; otherwise the as cast
    /// yields null and setting the index throws. The clone then takes the given diver index.
    /// </summary>
    public override OverDiveSkillData Clone(int diverIndex)
    {
        var data = base.Clone(diverIndex) as GuardEnemyAttack_StatusBase;
        data.targetDiverIndex = diverIndex;
        return data;
    }
}

//============================================
public class GuardEnemyAttack_BigBomb : GuardEnemyAttack_Base
{
    /// <summary>
    /// Each subclass only names its attack type; everything else comes from its base class.
    /// </summary>
    protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.BIGBOMB; }
    }
}
//============================================
public class GuardEnemyAttack_Bomb : GuardEnemyAttack_Base
{
    protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.BOMB; }
    }
}
//============================================
public class GuardEnemyAttack_ChargeDown : GuardEnemyAttack_StatusBase
{
    /// <summary>
    /// A status guard, so it is cloned per diver through GuardEnemyAttack_StatusBase, unlike the
    /// bomb-type guards above.
    /// </summary>
    protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.CHARGE_DOWN; }
    }
}
//============================================
public class GuardEnemyAttack_Charm : GuardEnemyAttack_StatusBase
{
    protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.CHARM; }
    }
}
//============================================
public class GuardEnemyAttack_Guard : GuardEnemyAttack_Base
{
    protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.GUARD; }
    }
}
//============================================
public class GuardEnemyAttack_Heavy : GuardEnemyAttack_Base
{
    protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.HEAVY; }
    }
}
//============================================
public class GuardEnemyAttack_Hypnosis : GuardEnemyAttack_StatusBase
{
    /// <summary>
    /// Hypnosis is also a status guard, so its clones carry the target diver index.
    /// </summary>
    protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.HYPNOSIS; }
    }
}
//============================================
public class GuardEnemyAttack_Lock : GuardEnemyAttack_Base
{
    protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.LOCK; }
    }
}
//============================================
public class GuardEnemyAttack_Meteo : GuardEnemyAttack_Base
{
    protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.METEO; }
    }
}
//============================================
public class GuardEnemyAttack_MovingBomb : GuardEnemyAttack_Base
{
    protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.MOVING_BOMB; }
    }
}
//============================================
public class GuardEnemyAttack_Poison : GuardEnemyAttack_Base
{
    protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.POISON; }
    }
}
//============================================
public class GuardEnemyAttack_PowerUp : GuardEnemyAttack_Base
{
    protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.POWER_UP; }
    }
}
//============================================
public class GuardEnemyAttack_Weak : GuardEnemyAttack_StatusBase
{
    /// <summary>
    /// Weak is the last status guard; the remaining type below derives directly from
    /// GuardEnemyAttack_Base.
    /// </summary>
    protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.WEAK; }
    }
}
//============================================
public class GuardEnemyAttack_WitchBreath : GuardEnemyAttack_Base
{
    protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.WITCHBREATHE; }
    }
}
