public enum RankingCategory
{
	MASTERS = 0,
	MINOR
}

public enum RankingType
{
	/// <summary>
	/// NONE is 0, so an unset ranking type is the default value.
	/// </summary>
	NONE = 0,
	EIGHTEEN,
	ELEMENT,
	SPEED,
	TREASURE,
	/// <summary>
	/// An event's score and point rankings, sent as the ranking detail and search requests send them.
	/// </summary>
	SCORE = 1,
	POINT = 2,
}
