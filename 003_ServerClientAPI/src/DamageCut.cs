using UnityEngine;

/// <summary>
/// Goddess skill that marks the damage cut as active. The cut factor and the barrier effect are
/// requested through CutDamage and BarrierEffect.
/// </summary>
public class DamageCut : GoddessSkill
{
    GameObject dmg_cut_effect;

    public DamageCut()
    {
        this.type = SKILL.DAMAGE_CUT;
        this.skillActivateOrder = ACTIVATE_ORDER.ENEMY_AFTER;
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
        return true;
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
        // エネミーの攻撃時のダメージを軽減
        if( this.skillOneShot == false ){
            //! ダメージカット
            this.skillOneShot = true;
        }
    }
    
    /// \~english
	/// \brief 			インスタンス化されているオブジェクトとコンポーネントを破棄し、スキルの効果を取り消す処理
	/// \param[in]		none
	/// \return			none
	//! \~japanese
	/// \brief 			インスタンス化されているオブジェクトとコンポーネントを破棄し、スキルの効果を取り消す処理
	/// \param[in]		ナシ
	/// \return			ナシ
    public override void InActivate()
    {
        // The barrier's "flow" flag is turned off before the object is destroyed. The field is not
        // set to null, so a later BarrierEffect call checks it against Unity's null handling for
        // destroyed objects.
        if (dmg_cut_effect != null) {
            MenuUtil.SetBool(dmg_cut_effect, null, "flow", false);
            MenuUtil.DestroyObject(dmg_cut_effect, 0);
        }
        //! エネミーの攻撃時のダメージを軽減
        this.skillOneShot = false;
    }
    
    //! \~english
    /// \brief ダメージをカット　rateの割合
    /// \date		2013.11.15
    //! \~japanese
    /// \brief ダメージをカット　rateの割合
    /// \date 		2013.11.15
    public float CutDamage()
    {
        // カット対象
        return (1 - skillData.rate);
    }
    
    public void BarrierEffect() {
        if (dmg_cut_effect == null) {
            // The barrier is created once and then reused, and each call turns "flow" back on.
            dmg_cut_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom, Resources.Load("goddess_skill_barrier") as GameObject);
        }
        MenuUtil.SetBool(dmg_cut_effect, null, "flow", true);
    }
}
