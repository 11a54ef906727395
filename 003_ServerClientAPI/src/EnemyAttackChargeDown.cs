/*
 * Reduces the skill gauge of active divers chosen by a series of filters. SetEnemyAttackParam
 * reads the amount and the filters from the parameter string. SetEnemyAttackStart builds a list of
 * diver indices and tries passes by diver type, race, element and then random, stopping once a
 * pass reaches targetCount. The count and the index list carry over between passes, so a diver
 * that was drained or shielded is removed and counted only once. A diver covered by a
 * GuardEnemyAttack_ChargeDown skill shows a shield effect instead of losing gauge.
 */
using System;
using System.Collections.Generic;

public class EnemyAttackChargeDown : EnemyAttack
{
	private enum SEARCH
	{
		DIVER_TYPE = 0,
		RACE_TYPE,
		ELEM,
		RANDOM,
	}
	
	/// <summary>
	/// Passed to the guard skill's Invoke to identify this attack.
	/// </summary>
	protected override EnemyAttackManager.ATTACK_TYPE attackType { get { return( EnemyAttackManager.ATTACK_TYPE.CHARGE_DOWN ); } }

	private int chargeDownCount = 1;
	private int targetCount = 1;
	private DiverObject.DIVER_TYPE targetDiverType = DiverObject.DIVER_TYPE.NONE;
	private int targetRaceType;
	private ELEMENT targetElem = ELEMENT.NONE;
	/// <summary>
	/// -1 turns off the gauge-window check; only positive values apply it.
	/// </summary>
	private int targetSkillGaugeUnder = -1;
	private bool targetExcludeSkillOk;
	private bool ignoreNotApplicableDiver;
	
	private LazyLoadedGameObject pfEffect;
	
	/// <summary>
	/// Shared by all search passes in one SetEnemyAttackStart call.
	/// </summary>
	private int count = 0;
	private List<int> index;

	public EnemyAttackChargeDown() : base()
	{
		this.pfEffect = new LazyLoadedGameObject( "INGame/fx_charge_down" );
	}
	
	/// <summary>
	/// Filters are reset on every call. chargeDownCount changes only for a positive param, and
	/// targetRaceType keeps its old value when "race_type" is absent.
	/// </summary>
	public override void SetEnemyAttackParam( int param, string param_str, ELEMENT elem, int enmy_guid )
	{
        this.targetCount = 1;
		this.targetDiverType = DiverObject.DIVER_TYPE.NONE;
		this.targetSkillGaugeUnder = -1;
		this.targetExcludeSkillOk = false;
		this.ignoreNotApplicableDiver = false;
		if( param > 0 ) {
			this.chargeDownCount = param;
	    }
		if( param_str != null ) {
			string diver_type = StringParser.Parse(param_str, "type");
			if (diver_type != null) {
				this.targetDiverType = StringParser.String2DiverType(diver_type, DiverObject.DIVER_TYPE.NONE);
			}
			diver_type = StringParser.Parse(param_str, "race_type");
			if (diver_type != null) {
				this.targetRaceType = StringParser.String2Int(diver_type);
			}
			diver_type = StringParser.Parse(param_str, "tgt_count");
			if (diver_type != null)
			{
				int tmpInt;
				if(int.TryParse(diver_type, out tmpInt))
				{
					this.targetCount = tmpInt;
				}
			}
			diver_type = StringParser.Parse(param_str, "tgt_skillturn_under");
			if (diver_type != null)
			{
				int tmpInt;
				if(int.TryParse(diver_type, out tmpInt))
				{
					this.targetSkillGaugeUnder = tmpInt;
				}
			}
			diver_type = StringParser.Parse(param_str, "tgt_exclude_skillok");
			if (diver_type != null)
			{
				// A value containing "on" sets true; anything else leaves the false set above.
				if(diver_type.Contains("on")) this.targetExcludeSkillOk = true;
				else if(diver_type.Contains("off")) this.targetExcludeSkillOk = false;
			}
			diver_type = StringParser.Parse(param_str, "ignoreNotApplicableDiver");
			if (diver_type != null)
			{
				// bool.TryParse stores false when the text does not parse.
				bool.TryParse(diver_type, out ignoreNotApplicableDiver);
			}
	    }
	    this.targetElem = elem;
	}

	public override void SetEnemyAttackStart()
	{
		this.count = 0;
		this.index = new List<int>();
		// Starts with every diver index from 0 to GetDiverNum() - 1.
		for (int i = 0; i < SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDiverNum(); i++)
		{
			this.index.Add(i);
		}
		
		// 対象の探索
		bool bSearch = false;
		// 種別で対象探索
		bSearch = setChargeDown( EnemyAttackChargeDown.SEARCH.DIVER_TYPE );
		
		// 種族で対象探索
		if( !bSearch ) {
			// Each later pass runs only if earlier passes fell short of targetCount.
			bSearch = this.setChargeDown( EnemyAttackChargeDown.SEARCH.RACE_TYPE );
		}
		
		// エレメントで対象探索
		if( !bSearch ) {
			bSearch = this.setChargeDown( EnemyAttackChargeDown.SEARCH.ELEM );
		}
		
		// ランダムで対象探索
		if( !bSearch ) {
			bSearch = this.setChargeDown( EnemyAttackChargeDown.SEARCH.RANDOM );
		}
		
		// The sound plays only when at least one diver was counted.
		if( count > 0 )
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "charge_down", true );
		}
	}
	
	private bool setChargeDown( SEARCH search_type )
	{
		DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		for (int i = this.index.Count - 1; 0 < i; i--)
		{
			// Random.Range with int arguments excludes the maximum, so n is always below i and
			// every swap moves index[i]. Example: with three entries, i = 2 picks n from {0, 1}.
			int n = UnityEngine.Random.Range (0, i);
			int num = this.index [i];
			this.index [i] = this.index [n];
			this.index [n] = num;
		}
		// Walks backwards so that RemoveAt(i) does not shift entries not yet visited.
		for (int i = this.index.Count - 1; 0 <= i; i--)
		{
			int d_index = this.index[i];
			DiverObject diver = diver_manager.Diver(d_index);

			if (diver.Status != DiverObject.STATUS.ACTIVE)
			{
				continue;
			}
			
			bool checkOk = false;
			switch( search_type ) 
			{
			case EnemyAttackChargeDown.SEARCH.DIVER_TYPE :
				if( diver.DiverType == this.targetDiverType ) {
					checkOk = true;
			    }
				break;
			case EnemyAttackChargeDown.SEARCH.RACE_TYPE :
				if( diver.raceType == this.targetRaceType ) {
					checkOk = true;
			    }
				break;
			case EnemyAttackChargeDown.SEARCH.ELEM :
				// ELEMENT.ANY matches every diver.
				if( diver.Element == this.targetElem || this.targetElem == ELEMENT.ANY ) {
					checkOk = true;
			    }
				break;
			case EnemyAttackChargeDown.SEARCH.RANDOM :
				checkOk = true;
				break;
			}
			
			if(checkOk)
			{
				// Looks for a guard skill tied to this diver whose Invoke returns 1 for this
				// attack type.
				GuardEnemyAttack_ChargeDown skill = SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.FirstOrDefaultWithProbability<GuardEnemyAttack_ChargeDown>(x => x.targetDiverIndex == d_index && x.Invoke((int)attackType) == 1);
				if (skill != null) {
					// A guarded diver is never drained; the shield counts only when no gauge
					// window is set or the missing gauge fits inside it.
					checkOk = false;

					UnityEngine.Vector3 pos = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver( d_index ).GetFacePosition();

					if ( 0 < this.targetSkillGaugeUnder )
					{	// スキルゲージ枠チェック
					    // Missing gauge: with SkillGaugeMax 10 and SkillGauge 7 it is 3, which
					    // passes a window of 5.
					    int skillGaugeUnder = ( int )( ( diver.skill.SkillGaugeMax - diver.skill.SkillGauge ) );
					    if( skillGaugeUnder <= this.targetSkillGaugeUnder ) {
							SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect( GameFieldEffectManager.EFFECT_ID.ODSKILL_DIVER_SHIELD, pos, ELEMENT.WHITE );
							count++;
							this.index.RemoveAt( i );
						}
					}else{
						SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect( GameFieldEffectManager.EFFECT_ID.ODSKILL_DIVER_SHIELD, pos, ELEMENT.WHITE );
						count++;
						this.index.RemoveAt( i );
					}
					if (this.targetCount <= count)
					{
						break;
					}
				}
			}

			// Only unguarded divers still have checkOk set at this point.
			if( checkOk == true && diver.skill != null ) {//スキルゲージ減らせる条件にあってたら

				if(0 < this.targetSkillGaugeUnder)
				{	// スキルゲージ枠チェック
				    int skillGaugeUnder = ( int )( ( diver.skill.SkillGaugeMax - diver.skill.SkillGauge ) );
				    // Divers outside the window are counted but stay in the list, so a later pass
				    // can reach them again.
				    if( skillGaugeUnder > this.targetSkillGaugeUnder ) {
						count++;
						continue;	// 枠チェック外はスルー
					}
				}

				// Charged divers with the exclusion on, and unmatched divers in the random pass
				// when ignoreNotApplicableDiver is set, are counted but not drained and stay in
				// the list.
				if(this.targetExcludeSkillOk == true && diver.skill.IsSkillCharged() == true ) {	//スキルゲージがチャージされたドロップを対象外にする
					count++;
				} else if (this.ignoreNotApplicableDiver && search_type == EnemyAttackChargeDown.SEARCH.RANDOM) {
				    count++;
				}else{
				    //ダイバーのアイコン取得
				    UnityEngine.GameObject diver_iconObj = diver.GetFaceIconObject();
				    // Attaches the balloon effect to the face icon, then lowers the gauge by
				    // chargeDownCount and removes the diver from the list.
				    NGUITools.AddChild(diver_iconObj, this.pfEffect);//エフェクトとして吹き出し状のアイコンを登録
                    diver.DecSkillGauge(this.chargeDownCount);
					count++;
					this.index.RemoveAt(i);
					if (this.targetCount <= count)
					{
						break;
					}
				}
			}
		}
		
		// True once enough divers were counted, which stops the remaining passes.
		return( this.targetCount <= count );
	}
}
