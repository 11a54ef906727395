/// <summary>
/// Four tabs numbered 1 to 4; the default value 0 matches none of them.
/// </summary>
public enum Diver_Tabs
{
    DiverSkill = 1,
    OdSkill,
    CustomSkill,
    Profile
}
