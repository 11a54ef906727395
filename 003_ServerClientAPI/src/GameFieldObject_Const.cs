public partial class GameFieldObject : SingletonMonoBehaviour<GameFieldObject>
{
	/// <summary>
	/// Matches the eighteen gauge sprites; changing it needs matching art.
	/// </summary>
	private const int MAX_FRAME_GAUGE_CONNECT_NUM = 18;	// 連結ゲージの目盛り(BG_Flame_Gauge の 01～18)
	private const int GODDESS_MAX_TURN = 3;				// 女神が居るターン数
}
