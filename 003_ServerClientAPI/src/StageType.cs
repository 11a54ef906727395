/// <summary>
/// Stage kinds 0 to 4; TermStageType below adds All at -1 below Normal.
/// </summary>
public enum StageType
{
    Normal,
    Week,
    Term,
    Ranking,
    Substory,
}

public enum TermStageType
{
    All = -1,
    Normal = 0,KeyLocked = 1,Challenge = 2
}
