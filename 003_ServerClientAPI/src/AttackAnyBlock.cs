using System;
using UnityEngine;

/// <summary>
/// Goddess skill that lets attacks hit blocks of any element while it is active. An effect is shown
/// on the life gauge.
/// </summary>
public class AttackAnyBlock : GoddessSkill
{
    private GameObject effectAtkAll;
    private GameObject effectAtkAllRes;

    public AttackAnyBlock()
    {
        this.type = SKILL.ATK_ANY_BLOCK;
        this.skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
    }

    override protected void Start()
    {
        base.Start();
        // The effect prefab is loaded in Start, so it must run before the first activation or the
        // effect added to the gauge has no prefab.
        effectAtkAllRes = Resources.Load("INGame/fx_atk_all") as GameObject;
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
        // 攻撃すべてのブロック 効果
        if (this.skillOneShot == false) {
            // skillOneShot keeps the effect from being switched on again on later activations
            // until InActivate clears it.
            attackAnyBlock(true);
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
        // 攻撃すべてのブロックを終了
        attackAnyBlock(false);
        this.skillOneShot = false;
    }
    
    /// \~english
	/// \brief 			インスタンス化されているオブジェクトとコンポーネントをリストア
	/// \param[in]		none
	/// \return			none
	//! \~japanese
	/// \brief 			インスタンス化されているオブジェクトとコンポーネントをリストア
	/// \param[in]		ナシ
	/// \return			ナシ
    public override void Restore(PlayData._GODDESS_INFO info)
    {
        base.Restore(info);
        
        // 攻撃すべてのブロック
        if( this.skillOneShot == true ){
            // After a restore, the field flag and the effect object are not carried over, so they
            // are rebuilt from skillOneShot.
            attackAnyBlock(true);
        }
    }
    
    /// <summary>
    /// The field damage flag is always set, even when no effect is created. The effect is created
    /// at most once, and the sound plays only when it is created.
    /// </summary>
    private void attackAnyBlock(bool isOn) {
        SingletonMonoBehaviour<GameSystem>.Instance.field.CalcDamageAnyElement(isOn);
        if (isOn) {
            // エフェクト生成
            if (this.effectAtkAll == null) {
                GameObject gaugeObj = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject;
                if (gaugeObj != null)
                {
                    this.effectAtkAll = NGUITools.AddChild(gaugeObj, effectAtkAllRes);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("goddess_charge", true);
                }
            }
        } else {
            // エフェクト破棄
            if (this.effectAtkAll != null) {
                UnityEngine.Object.Destroy(this.effectAtkAll);
                this.effectAtkAll = null;
            }
        }
    }
}
