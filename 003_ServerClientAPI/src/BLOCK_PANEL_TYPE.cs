// 盤面タップで出すパネル(GameFieldObject.blockPanel の添え字)
public enum BLOCK_PANEL_TYPE
{
	TRAP,	// トラップ説明
}
