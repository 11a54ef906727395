/// <summary>
/// Values 0 to 5 follow ITEM_CATRGOTY's numbering, which adds CUSTOM_SKILL at 6.
/// </summary>
public enum ItemType
{
	NONE = 0,
	GEM = 1,
	COIN = 2,
	GACHA_POINT = 3,
	CARD = 4,
	ITEM = 5,
}
