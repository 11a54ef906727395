using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// スコア計算の基本
/// The score coefficients of a stage and the rules for which hits count. Ranking modes derive
/// from it (ScoreEighteen, ScoreElement).
/// </summary>
public class ScoreBase
{
	/// <summary>
	/// One scored hit, queued for the score pop-ups.
	/// </summary>
	public class ScorePointData
	{
		public long score;
		public long damage;
		public ATTACK_TYPE attackType = ATTACK_TYPE.NORMAL;
		public long overDamage;
		public int maxHp;
		public int showCount;
		public bool isFixed;
		public ELEMENT element = ELEMENT.NONE;
	}

	/// <summary>
	/// The goddess's 18x time is on.
	/// </summary>
	public bool b18 = false;

	public float score_over_kill_pow = 0.2f;
	public float score_over_kill_max = 2.0f;
	public float score_rate_1tkill = 2.5f;
	protected float m_score_rate_18 = 1.0f;

	private double score_rarity_base = 1.0;
	private double score_rarity_pow = 0.0;

	/// <summary>
	/// The rate of the 18x time.
	/// </summary>
	public virtual ObscuredFloat score_rate_18
	{
		get { return m_score_rate_18; }
	}

	/// <summary>
	/// Takes the coefficients from the stage's start reply: the ranking ones on a ranking stage.
	/// </summary>
	public void SetDatas()
	{
		if(SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == GlobalParamObject.SPECIAL_STAGE_TYPE_RANKING)
		{
			SCAPI_GameStartRanking._RANKING_STAGE_PLAY_COEFFICIENT c = SCAPI_GameStartRanking.Data.RANKING_STAGE_PLAY_COEFFICIENT;
			if(c == null)
			{
				return;
			}
			score_over_kill_pow = (float)c.score_over_kill_pow;
			score_over_kill_max = (float)c.score_over_kill_max;
			score_rate_1tkill = (float)c.score_1turn_kill_bonus_rate;
			m_score_rate_18 = (float)c.score_18_bonus_rate;
			score_rarity_base = c.score_rarity_base;
			score_rarity_pow = c.score_rarity_pow;
			return;
		}
		SCAPI_GameStart._CLIENT_COEFFICIENT n = (SCAPI_GameStart.Data != null) ? SCAPI_GameStart.Data.CLIENT_COEFFICIENT : null;
		if(n == null)
		{
			return;
		}
		score_over_kill_pow = n.score_over_kill_pow;
		score_over_kill_max = n.score_over_kill_max;
		score_rate_1tkill = n.score_1turn_kill_bonus_rate;
		score_rarity_base = n.score_rarity_rate;
	}

	/// <summary>
	/// The party's rarity rate: the base times the party's mean rarity to the power.
	/// </summary>
	public void SetPartyRarity(PlayScore.SCORE_INFO info)
	{
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		double rarity = 0.0;
		int count = 0;
		foreach(int index in (gp.divers ?? new List<int>()))
		{
			SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex(index);
			if(diver == null)
			{
				continue;
			}
			rarity += SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID].rarity;
			count++;
		}
		double mean = (0 < count) ? rarity / count : 1.0;
		info.PtRarityRate = score_rarity_base * Math.Pow(mean, score_rarity_pow);
	}

	public virtual ObscuredBool CanAggregate(ScorePointData data = null)
	{
		return true;
	}

	/// <summary>
	/// The rate on every score: the 18x rate while it is on.
	/// </summary>
	public float GetCalculateRate()
	{
		return b18 ? (float)score_rate_18 : 1.0f;
	}

	/// <summary>
	/// The mode's own rate on one hit.
	/// </summary>
	public float GetOriginalRate(ScorePointData data)
	{
		return 1.0f;
	}

	public SCAPI_GameStartRanking._RANKING_STAGE_PLAY_COEFFICIENT GetRankingDatas()
	{
		return SCAPI_GameStartRanking.Data.RANKING_STAGE_PLAY_COEFFICIENT;
	}

	public SCAPI_GameStart._CLIENT_COEFFICIENT GetNormalDatas()
	{
		return SCAPI_GameStart.Data.CLIENT_COEFFICIENT;
	}
}
