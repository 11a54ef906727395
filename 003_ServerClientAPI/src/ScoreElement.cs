/// <summary>
/// 属性ランキングのスコア。属性の倍率は PuzzleScore.ElementRankingCalculator が掛けるので、ここは基本のまま。
/// </summary>
public class ScoreElement : ScoreBase
{
}
