/*
 * Score breakdown popup. SetScore fills one label for each score type and each bonus type, plus a
 * total. The action button calls back through a stored UnityAction: RegisterButtonCallback saves
 * it, and OnButtonClick invokes it if one is set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class PuzzleScoreDetailPopup : MonoBehaviour
{
    [SerializeField]
    private UILabel totalScoreUILabel;

    [SerializeField]
    private UILabel scoreDamageUILabel;

    [SerializeField]
    private UILabel scoreRarityUILabel;

    [SerializeField]
    private UILabel scoreOverDiveUILabel;

    [SerializeField]
    private UILabel scoreOneTurnKillUILabel;

    [SerializeField]
    private UILabel scoreEighteenUILabel;

    [SerializeField]
    private UILabel scoreElementUILabel;

    [SerializeField]
    private UILabel scoreBonusClearTurnUILabel;

    [SerializeField]
    private UILabel scoreBonusHPUILabel;

    [SerializeField]
    private UILabel scoreBonusChainAverageUILabel;

    [SerializeField]
    private UILabel scoreBonusEighteenUILabel;

    [SerializeField]
    private UILabel scoreBonusSetEffectUILabel;

    [SerializeField]
    private UILabel scoreBonusOverDiveSkillUILabel;

    /// <summary>
    /// Each registration replaces the stored action, so only the most recent one runs.
    /// </summary>
    private UnityAction callback;

    public void SetScore(Dictionary<GameFieldPuzzleScoreManager.SCORE_TYPE, long> puzzleScore, Dictionary<GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE, long> puzzleScoreBonus)
    {
        // The total sums every entry in both dictionaries, including types with no label here. For
        // example, base scores of 1,000 and 500 with one bonus of 250 give 1,750.
        var totalScore = puzzleScore.Select(d => d.Value).Sum() + puzzleScoreBonus.Select(d => d.Value).Sum();
        // The "#,0" format groups thousands and drops decimals, so 1234567 shows as 1,234,567 with
        // the current culture's separator.
        totalScoreUILabel.text = totalScore.ToString("#,0");
        // Each indexer lookup throws KeyNotFoundException when a type is absent, so the score
        // dictionary must contain every type shown here.
        scoreDamageUILabel.text = puzzleScore[GameFieldPuzzleScoreManager.SCORE_TYPE.DAMAGE].ToString("#,0");
        scoreRarityUILabel.text = puzzleScore[GameFieldPuzzleScoreManager.SCORE_TYPE.RARITY].ToString("#,0");
        scoreOverDiveUILabel.text = puzzleScore[GameFieldPuzzleScoreManager.SCORE_TYPE.OVER_DIVE].ToString("#,0");
        scoreOneTurnKillUILabel.text = puzzleScore[GameFieldPuzzleScoreManager.SCORE_TYPE.ONE_TURN_KILL].ToString("#,0");
        scoreEighteenUILabel.text = puzzleScore[GameFieldPuzzleScoreManager.SCORE_TYPE.EIGHTEEN].ToString("#,0");
        scoreElementUILabel.text = puzzleScore[GameFieldPuzzleScoreManager.SCORE_TYPE.ELEMENT].ToString("#,0");

        // The bonus labels follow the same rule against the bonus dictionary.
        scoreBonusClearTurnUILabel.text = puzzleScoreBonus[GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE.CLEAR_TURN_BONUS].ToString("#,0");
        scoreBonusHPUILabel.text = puzzleScoreBonus[GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE.HP_BONUS].ToString("#,0");
        scoreBonusChainAverageUILabel.text = puzzleScoreBonus[GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE.CHAIN_AVERAGE_BONUS].ToString("#,0");
        scoreBonusEighteenUILabel.text = puzzleScoreBonus[GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE.EIGHTEEN_COUNT_BONUS].ToString("#,0");
        scoreBonusSetEffectUILabel.text = puzzleScoreBonus[GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE.SET_EFFECT_BONUS].ToString("#,0");
        scoreBonusOverDiveSkillUILabel.text = puzzleScoreBonus[GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE.OVER_DIVE_SKILL_BONUS].ToString("#,0");
    }

    public void RegisterButtonCallback(UnityAction callback)
    {
        this.callback = callback;
    }

    public void OnButtonClick()
    {
        // Clicks made before any callback is registered do nothing.
        if(callback != null)
        {
            callback.Invoke();
        }
    }
}
