/*
 * Records scoring and damage events per battle turn, and converts the record to and from JSON with
 * LitJson. Every Add method first calls CheckTurn, which finds the entry for a turn number or
 * appends a new one with empty lists. Entries are therefore created in the order turns are first
 * logged. The short field names (t, e, dmg, dmga, c) become the JSON keys. StageCoeff is a
 * serializable holder whose coefficients are all kept as strings.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ScoreLog
{
	[System.Serializable]
	public class StageCoeff
	{
		public string ranking_type            ; //クエスト採用係数種別("guild" or "personal")
		public string ranking_type_attribution; //採用係数属性(生産属性，等)
		public string score_element_bonus_rate ; //生産属性補正
		public string score_rarity_rate        ; //ランク補正
		public string score_over_dive_rate     ; //ダメージデータ配信ログ反映

		public string clear_turn            ; //残りターン係数
		public string clear_hp              ; //残りHP係数
		public string max_hp                ; //最大HP係数
		public string chain_average         ; //平均チェイン数係数
		public string goddess_total_count   ; //女神の像使用回数係数
		public string score_bonus_set_effect_rate ;//セットエフェクト補正
		public string score_bonus_odskill_rate ;//ODスキル補正
	}

	public class TurnHistory
	{
		public int t; //ターン
		public int e; //女神の像回数
		public List<AttackHistory> dmg; //ダメージ記録
		public List<DamageHistory> dmga; //パットマン専用ダメージ記録
		public string c; //その他記録
	}
	public class AttackHistory
	{
		public string tp; //ダメージ種別
		public CheckedLong d; //ダメージ
		public CheckedLong dov; //over killログ配信用
		public long sc; //加算スコア
		public string ki; //パズル属性(試験実装のため暫定的にstringで出力)
		public int eidx; //ターゲットにしていたviewIndexを出力(1~5) (0の場合はターゲットがいない)
		public int didx; //攻撃を実施した属性viewIndexを出力(1~5)
	}
	public class DamageHistory
	{
		public string tp; //ダメージ種別
		public CheckedLong d; //ダメージ
		public CheckedLong dov; //over killログ配信用
	}

	/// <summary>
	/// Ordered by when each turn was first logged, not sorted by turn number. JsonDeserialize
	/// replaces it as a whole.
	/// </summary>
	private List<TurnHistory> m_TurnHistory = new List<TurnHistory>();

	public ScoreLog()
	{
	}

	/// <summary>
	/// Returns the live list, so changes a caller makes show up in later serialization.
	/// </summary>
	public List<TurnHistory> GetTurnHistory()
	{
		return m_TurnHistory;
	}
	
	/// <summary>
	/// Linear search on t. A missing turn is created and appended before returning, so each turn
	/// number gets one entry and the result is never null.
	/// </summary>
	public TurnHistory CheckTurn(int Turn)
	{
		TurnHistory tmpHistory = m_TurnHistory.Find(x => x.t == Turn);
		if( tmpHistory == null ) {
			tmpHistory = new TurnHistory();
			tmpHistory.t = Turn;
			tmpHistory.dmg = new List<AttackHistory>();
			tmpHistory.dmga = new List<DamageHistory>();
			tmpHistory.c = string.Empty;
			m_TurnHistory.Add( tmpHistory );
		}
		return tmpHistory;
	}

	public void AddScoreLog( int Turn, int GoddessCount, ATTACK_TYPE AttackType, CheckedLong Damage, long AddScore )
	{
		TurnHistory tmpHistory = CheckTurn( Turn );
		if( tmpHistory == null ) {
			Debug.LogError( "failure create new turn." );
			return;
		}
		// Overwritten on every call, so the turn keeps the goddess count from its latest scored
		// attack.
		tmpHistory.e = GoddessCount;

		AttackHistory addDmg = new AttackHistory();
		addDmg.tp = AttackType.GetAlias();
		addDmg.d = Damage;
		addDmg.sc = AddScore;
		tmpHistory.dmg.Add( addDmg );
	}

	public void AddPuzzleScoreLog( int Turn, int GoddessCount, ATTACK_TYPE AttackType, EnemyManager.DamageInfo.EFFECT_KIND EffectKind, CheckedLong Damage, CheckedLong DamageOver, long AddScore, int targetEnemyIndex, int attackDiverIndex )
	{
		TurnHistory tmpHistory = CheckTurn( Turn );
		if( tmpHistory == null )
		{
			Debug.LogError( "failure create new turn." );
			return;
		}
		tmpHistory.e = GoddessCount;

		AttackHistory addDmg = new AttackHistory();
		addDmg.tp  = AttackType.GetAlias();
		addDmg.d   = Damage;
		addDmg.dov = DamageOver;
		addDmg.sc  = AddScore;
		addDmg.ki  = EffectKind.GetAlias();
		// Both indices are stored 1-based. A target index of -1 is stored as 0, which the field
		// comment defines as no target.
		addDmg.eidx = targetEnemyIndex + 1;
		addDmg.didx =  attackDiverIndex + 1;
		tmpHistory.dmg.Add( addDmg );
	}

	public void AddPuzzleScoreOneTurnKillLog( int Turn, long AddScore )
	{
		TurnHistory tmpHistory = CheckTurn( Turn );
		if( tmpHistory == null )
		{
			Debug.LogError( "failure create new turn." );
			return;
		}

		AttackHistory addDmg = new AttackHistory();
		// One-turn-kill bonus entry with only a type and a score. d, dov, ki and the indices stay
		// at their defaults, and e is left untouched.
		addDmg.tp  = "OTK";
		addDmg.sc  = AddScore;
		tmpHistory.dmg.Add( addDmg );
	}

	public void AddDamageLog(int Turn, ATTACK_TYPE AttackType, CheckedLong Damage, CheckedLong DamageOver)
	{
		TurnHistory tmpHistory = CheckTurn(Turn);
		if (tmpHistory == null)
		{
			Debug.LogError("failure create new turn.");
			return;
		}
		
		// Goes into dmga, a list separate from the scoring dmg list, and carries no score.
		DamageHistory addDmg = new DamageHistory();
		addDmg.tp = AttackType.GetAlias();
		addDmg.d = Damage;
		addDmg.dov = DamageOver;
		tmpHistory.dmga.Add(addDmg);
	}

	public void AddLog( int Turn, string Message )
	{
		TurnHistory tmpHistory = CheckTurn( Turn );
		if( tmpHistory == null ) {
			Debug.LogError( "failure create new turn." );
			return;
		}
		// Messages are joined with commas. Logging "a" and then "b" gives "a,b". A null c, for
		// example from deserialized data, is treated like empty.
		tmpHistory.c += ( string.IsNullOrEmpty( tmpHistory.c ) ? string.Empty : "," ) + Message;
	}

	public string JsonSerialize()
	{
		return m_TurnHistory != null ? JsonMapper.ToJson(m_TurnHistory) : String.Empty;	
	}

	public void JsonDeserialize( string Texts )
	{
		// Discards any existing history. A null result falls back to an empty list so that later
		// Add calls still work.
		m_TurnHistory = JsonMapper.ToObject<List<TurnHistory>>(Texts);
		if( m_TurnHistory == null )
		{
			m_TurnHistory = new List<TurnHistory>();
		}
	}
}
