/// <summary>
/// Two effect types, Action at 1 and Wait at 99; 0 names neither.
/// </summary>
public enum OverDiveSkillEffectType
{
    Action = 1,
    Wait = 99,
}
