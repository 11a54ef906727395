/// <summary>
/// Item categories with explicit values 0 to 6; NONE is the default.
/// </summary>
public enum ITEM_CATRGOTY
{
	NONE = 0,
	GEM = 1,
	COIN = 2,
	DIVER_POINT = 3,
	DIVER_CARD = 4,
	ITEM = 5,
	CUSTOM_SKILL = 6,
}
