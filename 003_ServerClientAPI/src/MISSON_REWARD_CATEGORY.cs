/// <summary>
/// Lowercase reward categories 0 to 6 as in ITEM_CATRGOTY, with godness set apart at 99.
/// </summary>
public enum MISSON_REWARD_CATEGORY
{
    none = 0,
    gem = 1,
    coin = 2,
    gachapoint  = 3,
    card = 4,
    item = 5,
    customskill = 6,
    godness = 99
}
