/// <summary>
/// Two grade modes: NORMAL at 0, the default, and HARD at 1.
/// </summary>
public enum GradeMode
{
    NORMAL = 0,
    HARD,
}
