/// <summary>
/// Filters start at 1, leaving 0 unset, and each COUNT is one past the last member: 7, 7 and 8.
/// </summary>
public enum FILTER_ELEMENT
{
    ALL = 1, 
    RED, 
    BLUE, 
    GREEN, 
    WHITE, 
    PURPLE, 
    COUNT, 
};

public enum FILTER_CATEGORY
{
    ALL = 1, 
    RAINFORCE, 
    GRADE, 
    SKILL, 
    PARAM, 
    ETC, 
    COUNT, 
};

public enum FILTER_RARITY
{
    ALL = 1, 
    ONE, 
    TWO, 
    THREE, 
    FOUR, 
    FIVE, 
    SIX, 
    COUNT, 
};

/// <summary>
/// Starting at 99 keeps these three values, 99 to 101, clear of the other filters' numbers.
/// </summary>
public enum FILTER_TYPE
{
    ELEMENT = 99, 
    RARITY, 
    CATEGORY, 
};
