/// <summary>
/// Three enums: two log timings, sort categories counted from 0, and exchange filters from 1 whose
/// untagged COUNT, 7, is one past PARAM.
/// </summary>
public enum OPENING_LOG_TIMING
{
    Login,
    Special,
}

public enum SORT_CATEGORY
{
    ALL = 0,
    DIVER,
    RAINFORCE,
    EVOLVE,
    SKILL,
    PARAM,
}

public enum FILTER_EXCHANGE
{
    [Alias("ms_filter_diver")] ALL = 1,
    [Alias("ms_filter_like")] LIKE,
    [Alias("ms_filter_rainforce")] RAINFORCE,
    [Alias("ms_filter_evolve")] EVOLVE,
    [Alias("ms_filter_skill")] SKILL,
    [Alias("ms_filter_param")] PARAM,
    COUNT,
}
