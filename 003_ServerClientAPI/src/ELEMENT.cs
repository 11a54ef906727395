// 属性
// 数値はサーバーの attribution と同じ並び(白 0、赤 1、青 2、緑 3、紫 4)で、配列の添え字にも使う
// 別名は元の名前の直後に置く(ToString が元の名前を返すように)
public enum ELEMENT
{
	WHITE,
	RED,
	BLUE,
	GREEN,
	PURPLE,
	HEART = PURPLE,
	DARK = PURPLE,
	LIFE,
	HART = LIFE,
	MULTI,
	MULTI2,
	MIZUGI,
	ANY,
	GEM,
	LOCK,
	NONE,
	ENEMY_SP,		// ENEMY_SP 以降は敵の特殊ブロック
	E_HEAVY,
	E_METEO,
	RANDOM_BOX,

	NUM,
}
