/// <summary>
/// Seven teams numbered 0 to 6, with GTEAM_ALL at 7 after them.
/// </summary>
public enum GODDESS_TEAM
{
    GTEAM_1,
    GTEAM_2,
    GTEAM_3,
    GTEAM_4,
    GTEAM_5,
    GTEAM_6,
    GTEAM_7,
    GTEAM_ALL,
}
