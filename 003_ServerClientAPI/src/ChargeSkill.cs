using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Goddess skill that adds skillData.num to the skill gauge of up to skillData.rate divers picked
/// at random. It runs after the enemies act.
/// </summary>
public class ChargeSkill : GoddessSkill
{
    protected GameObject effectChargeUp;

    public ChargeSkill()
    {
        this.type = SKILL.CHARGE_SKILL;
        this.skillActivateOrder = ACTIVATE_ORDER.ENEMY_AFTER;
    }
    
    override protected void Start()
    {
        base.Start();
        effectChargeUp = Resources.Load("INGame/fx_charge_up") as GameObject;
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
        // チャージスキルポイント
        chargeSkillPoint();
    }
    
    //! \~english
    /// \brief スキルゲージチャージ
    /// \date		2013.12.25
    // ランダムで何体かスキルゲージ回復させる
    //! \~japanese
    /// \brief スキルゲージチャージ
    /// \date 		2013.12.25
    // ランダムで何体かスキルゲージ回復させる
    void chargeSkillPoint()
    {
		if(skillData == null){
			return;
		}
		// Only divers whose skill is not yet charged can be picked. Ordering by a new Guid
		// shuffles the list. Take gives fewer divers when not enough are left uncharged, and none
		// when rate is 0.
		var diverList = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers().Where(d=> d != null && d.skill != null && !d.skill.IsSkillCharged() ).OrderBy(d=>System.Guid.NewGuid()).Take((int)(skillData.rate));
		foreach(DiverObject diver in diverList){
			diver.AddSkillGauge(skillData.num);
			GameObject parent = diver.GetFaceIconObject();
			NGUITools.AddChild(parent,this.effectChargeUp);
		}
		
		// The sound plays even when no diver was picked.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("goddess_charge", true);
    }
}
