// バトルの設定値
public class BattleParam
{
	// GlobalParamObject.SpecialStageType の値
	public class SPECIAL_STAGE
	{
		public const int NONE = (int)StageType.Normal;	// 通常ステージ
	}
}
