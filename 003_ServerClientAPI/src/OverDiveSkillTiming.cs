/// <summary>
/// 스킬이 발동될 타이밍을 결정.
/// </summary>
public enum OverDiveSkillTiming
{
    /// <summary>
    /// None is 0 and means no trigger. The order of members sets their stored values.
    /// </summary>
    None,
    GameStart,
    EnemyAttacked,
    WaveMoved,
    TurnStart,
    StageCleared,
    PlayerDamaged,
    PlayerDamagedAfter,
    TurnAdd
}
