/// <summary>
/// On load, sets GameSystem's GemDeleteNum to 2 for the battle.
/// </summary>
public sealed class ReduceGemLinkageCount : LeaderSkill
{
	public ReduceGemLinkageCount()
	{
	}

	protected override void CallOnLoad(int index)
	{
		SingletonMonoBehaviour<GameSystem>.Instance.GemDeleteNum = 2;
	}
}
