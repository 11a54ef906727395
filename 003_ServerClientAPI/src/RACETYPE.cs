// ダイバーの種族(DiverObject.raceType)
public enum RACETYPE
{
	NONE,
	SUBMARINE,	// 潜水艦
}
