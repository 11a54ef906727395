// "InGame" 効果音の番号
public enum InGameSE
{
	SE_SHUFFLE,	// シャッフル
	SE_NEXT,	// 次のウェーブへ
}
