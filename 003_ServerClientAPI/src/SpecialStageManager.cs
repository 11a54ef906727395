// 特殊ステージの種類(GlobalParamObject.SpecialStageType の値)
public class SpecialStageManager
{
	/// <summary>
	/// Values are cast from StageType, so they change if that enum's numbering changes.
	/// </summary>
	public const int SPECIAL_STAGE_FREE			= (int)StageType.Week;		// 自由プレイ
	public const int SPECIAL_STAGE_CHALLENGE	= (int)StageType.Term;		// チャレンジプレイ
	public const int SPECIAL_STAGE_SCORE		= (int)StageType.Ranking;	// 期限付きスコア
	public const int SPECIAL_STAGE_TREASURE		= (int)StageType.Substory;	// 選択プレイ
	/// <summary>
	/// A literal, not cast from StageType; SpecialStageType.TOWER takes 5.
	/// </summary>
	public const int SPECIAL_STAGE_BOSS			= 6;						// 期間内狩り(ボスラッシュ)
}
