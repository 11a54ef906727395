/// <summary>
/// Goddess skill that asks the goddess manager for one additional attack each time it activates. It
/// runs after the divers act.
/// </summary>
public class AddAttack : GoddessSkill
{
    public AddAttack()
    {
        this.type = SKILL.ADD_ATK;
        this.skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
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
        //! 追加攻撃
        SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.AdditionalAttackReq();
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
        // This skill does not change diver status, so it has nothing to undo or restore.
        return false;
    }
    
    //! \~english
    /// \brief		対象の敵が倒れた時に、スキルが発動するか
    /// \return		スキルが発動すればtrueを返す
    //! \~japanese
    /// \brief		対象の敵が倒れた時に、スキルが発動するか
    /// \return		スキルが発動すればtrueを返す
    protected override bool InvokeWhenEnemyAnnihilate()
    {
        // An enemy being defeated does not trigger this skill.
        return false;
    }
}
