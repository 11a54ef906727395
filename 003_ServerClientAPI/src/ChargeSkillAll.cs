using UnityEngine;

/// <summary>
/// Version of ChargeSkill that charges every diver, whether or not its gauge is already full.
/// </summary>
public class ChargeSkillAll : ChargeSkill
{
    public ChargeSkillAll()
    {
        this.type = SKILL.CHARGE_SKILL_ALL;
        this.skillActivateOrder = ACTIVATE_ORDER.ENEMY_AFTER;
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
        // チャージスキルポイント
        chargeSkillPoint();
    }
    
    //! \~english
    /// \brief スキルゲージチャージ
    /// \date		2013.12.25
    // ダイバー全員のスキルゲージ回復
    //! \~japanese
    /// \brief スキルゲージチャージ
    /// \date 		2013.12.25
    // ダイバー全員のスキルゲージ回復
    void chargeSkillPoint()
    {
		// Without skill data, no diver is charged and no sound plays.
		if(skillData == null){
			return;
		}
		
		DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		int diverNum = diver_manager.GetDiverNum();
		// This goes through every slot by index, with no null check and no check for a full gauge,
		// unlike the random version.
		for(int i=0;i<diverNum;i++){
			DiverObject diver = diver_manager.Diver(i);
			diver.AddSkillGauge(skillData.num);
			GameObject parent = diver.GetFaceIconObject();
			NGUITools.AddChild(parent,this.effectChargeUp);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("goddess_charge", true);
    }
}
