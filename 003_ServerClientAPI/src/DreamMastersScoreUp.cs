using UnityEngine;

/// <summary>
/// Goddess skill whose activation only sets skillOneShot. The score multiplier is read through
/// GetScoreUpRate.
/// </summary>
public class DreamMastersScoreUp : GoddessSkill
{
    public DreamMastersScoreUp()
    {
        this.type = SKILL.DREAM_MASTERS_SCORE_UP;
        this.skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
    }
    
    /// \~english
	/// \brief 			ダイバーのステータスに作用するスキルかどうか
	/// \param[in]		none
	/// \return			true if the skill acts on diver status
	//! \~japanese
	/// \brief 			ダイバーのステータスに作用するスキルかどうか
	/// \param[in]		ナシ
	/// \return			作用すればtrue
    public override bool IsSkillDiverStatus()
    {
        return false;
    }
    
    /// \~english
	/// \brief 			初回のアクティベート時に呼ばれます.
	/// \brief 			各スキル      ごとに処理が記述されてます.
	/// \param[in]		none
	/// \return			none
	//! \~japanese
	/// \brief 			初回のアクティベート時に呼ばれます.
	/// \brief 			各スキル      ごとに処理が記述されてます.
	/// \param[in]		ナシ
	/// \return			ナシ
    override protected void Activate()
    {
        // スコアを上げる
        if( this.skillOneShot == false ){
            //! スコアアップ
            this.skillOneShot = true;
        }
    }
    
    //! \~english
    /// \brief スコアアップ定数を返す
    /// \date		2014.01.08
    //! \~japanese
    /// \brief スコアアップ定数を返す
    /// \date 		2014.01.08
    public float GetScoreUpRate()
    {
        // Returns the raw rate and does not check skillOneShot, so the caller decides when the
        // rate applies.
        return skillData.rate;
    }
}
