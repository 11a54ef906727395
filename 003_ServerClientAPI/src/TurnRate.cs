/*
 * For ATK_UP_TURN_BASE, attack rises by rate each turn and resets every num+1 turns. With num 2
 * and rate 0.5, turns 0, 1, 2 and 3 give 1, 1.5, 2 and 1.
 */
using UnityEngine;

public class TurnRate : RateUpSkill
{
    protected override float AtkRate(DiverObject.DIVER_TYPE type, DiverObject diver)
    {
        var type2 = skillData.type;
        if (type2 == LeaderSkill.LeaderSkillType.ATK_UP_TURN_BASE)
        {
            return GetRateByTurn();
        }

        return 1f;
    }

    private float GetRateByTurn()
    {
        int num = SingletonMonoBehaviour<GameSystem>.Instance.playScore.GetTurn() % (skillData.num + 1);
        return (float)num * skillData.rate + 1f;
    }
}
