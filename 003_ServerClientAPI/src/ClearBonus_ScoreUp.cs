/*
 * Over-dive skill that, when invoked, sets the over-dive bonus entry to a percentage of the
 * current total puzzle score. Copies of it merge by summing their parameters.
 */
using System.Collections.Generic;
using System.Linq;

public class ClearBonus_ScoreUp : OverDiveSkillData
{
    /// <summary>
    /// Stacking adds the parameters, so two 10 percent copies become one 20 percent copy.
    /// </summary>
    public override void Overlap(OverDiveSkillData overlap)
    {
        base.skill_parameter += overlap.skill_parameter;
    }

    /// <summary>
    /// skill_parameter is not part of this value, so copies that differ only in parameter hash
    /// alike.
    /// </summary>
    public override int hashCode
    {
        get
        {
            return this.prog_id.GetHashCode() + this.skill_rate.GetHashCode();
        }
    }

    public override void Invoke()
    {
        Dictionary<GameFieldPuzzleScoreManager.SCORE_TYPE, long> puzzleScore = SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.GetPuzzleScore;
        Dictionary<GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE, long> puzzleScoreBonus = SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.GetPuzzleScoreBonus;
        // The sum includes any existing OVER_DIVE_SKILL_BONUS entry, which the last line then
        // overwrites.
        long totalScore = puzzleScore.Select(delegate (KeyValuePair<GameFieldPuzzleScoreManager.SCORE_TYPE, long> d)
        {
            return d.Value;
        }).Sum() + puzzleScoreBonus.Select(delegate (KeyValuePair<GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE, long> d)
        {
            return d.Value;
        }).Sum();
        // Example: a total of 5000 with parameter 20 gives 1000, and the cast to long truncates
        // any fraction.
        float bonus = (float)totalScore * ((float)base.skill_parameter / 100f);
        puzzleScoreBonus[GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE.OVER_DIVE_SKILL_BONUS] = (long)bonus;
    }
}
