// 盤面の大きさ
public static class global
{
	public const int FIELD_W = 7;	// 横
	public const int FIELD_H1 = 8;	// 縦(見える段)
	public const int FIELD_H2 = 9;	// 縦(出現用の隠れ段を含む)
}
