/// <summary>
/// The master titles a ranking gives (master_title_id): one for each element, and ENTROPY, the
/// title of the 18 badge.
/// </summary>
public enum enum_MASTER_TITLE
{
	SINK_BALL_LIGHT	= 1,
	SINK_BALL_FIRE,
	SINK_BALL_WATER,
	SINK_BALL_TREE,
	SINK_BALL_DARK,
	ENTROPY			= 18,
}
