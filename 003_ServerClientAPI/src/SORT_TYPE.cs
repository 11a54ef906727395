/// <summary>
/// How the diver list is ordered and grouped. MenuDiverSort.SortDivers takes the value as an int.
/// </summary>
public enum SORT_TYPE
{
	RARITY = 0,
	GETORDER,
	ATTRIBUTE,
	TYPE,
	RACE,
}
