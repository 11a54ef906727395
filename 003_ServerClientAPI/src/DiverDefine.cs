/// <summary>
/// ダイバー関連に共通で使用する変数
/// </summary>
public class DiverDefine
{
	/// <summary>
	/// The party slot sentinel (-1) and the master table sentinel (0) differ, so a test for one
	/// does not match the other.
	/// </summary>
	public const int ID_Invalid = -1;		// 無効 パーティダイバー枠の"番兵"
	public const int ID_Empty = 0;		// マスターダイバー テーブルの"番兵"
	public const int MAX_OVER_DIVE = 99;	// オーバードライブ最大値

	//発動OD数の総数によって与えられるボーナス
	public const int TOTAL_OVER_DIVE_BONUS1 = 5;
	/// <summary>
	/// Together with BONUS1, the thresholds rise 5, 20, 80, 200, each larger than the last.
	/// </summary>
	public const int TOTAL_OVER_DIVE_BONUS2 = 20;
	public const int TOTAL_OVER_DIVE_BONUS3 = 80;
	public const int TOTAL_OVER_DIVE_BONUS4 = 200;

	public const int MAX_PARTY_MEMBERS = 4;	// ステージ出撃できるダイバーの最大値

	public class Category
	{
		// ダイバー養成共通カテゴリーのプロパティ
		public const string DIVER = "diver";
		public const string GROW_EXP = "grow_exp";
		public const string GROW_SKILL = "grow_skill";
		public const string GROW_EVOLVE = "grow_evolve";
		public const string GROW_PARAM = "grow_param";
	}
}
