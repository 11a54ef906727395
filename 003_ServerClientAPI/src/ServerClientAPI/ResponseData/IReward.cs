namespace ServerClientAPI.ResponseData
{
	/// <summary>
	/// A reward as the reward lists show it.
	/// </summary>
	public interface IReward
	{
		int ID { get; }
		int Category { get; }
		int ItemIcon { get; }
		int ItemId { get; }
		int ItemLevel { get; }
		int ItemAmount { get; }
		string Subject { get; }
		RewardItem ItemInfo { get; }
		RewardDiver DiverInfo { get; }
	}
}
