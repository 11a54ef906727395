/*
 * Two serializable data classes: six counters that can be read together or by position, and a
 * grade level paired with a season name.
 */
using UnityEngine;

[System.Serializable]
public class MASTER_TITLE_COUNT
{
	public int	Eighteen;
	public int	AttributionRed;
	public int	AttributionBlue;
	public int	AttributionGreen;
	public int	AttributionLight;
	public int	AttributionPurple;

	public int getTotalCount()
	{
		return Eighteen + AttributionRed + AttributionBlue + AttributionGreen + AttributionLight + AttributionPurple;
	}

	/// <summary>
	/// Indices 0 to 5 follow field order, so 2 returns AttributionBlue; any other index, negative
	/// included, returns 0.
	/// </summary>
	public int getInfoFromIndex( int idx )
	{
		switch( idx )
		{
		case 0:
			return Eighteen;
		case 1:
			return AttributionRed;
		case 2:
			return AttributionBlue;
		case 3:
			return AttributionGreen;
		case 4:
			return AttributionLight;
		case 5:
			return AttributionPurple;
		default:
			return 0;
		}
	}
}

[System.Serializable]
public class GRADE_POINT_LIST
{
	public int grade_level;
	public string season_name;
}
