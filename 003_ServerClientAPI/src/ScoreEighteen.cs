/*
 * Score rule gated by the b18 flag, whose 18-turn rate rises with the goddess continue count.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ScoreEighteen : ScoreBase
{
	public override ObscuredBool CanAggregate(ScorePointData data = null)
	{
		return b18;
	}

	public override ObscuredFloat score_rate_18
	{
		get
		{
			int goddess_count = Mathf.Min(GameSystem.Instance.field.goddessContinueCount + 1, 18);
			// With continue count 2, the count is 3 and the bonus is 0.2. A clamped count of 18
			// adds a flat 2.
			return m_score_rate_18 + (goddess_count == 18 ?
				2f : //18回解放の場合は専用倍率
				(goddess_count - 1) * 0.1f);
		}
	}
}
