using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Goddess skill that raises every diver's attack power by skillData.rate, with one effect per face
/// icon and an "atk_up" flag on the gauge.
/// </summary>
public class AttackRateUp : GoddessSkill
{
    private GameObject              effectAtkUp;
    private List<GameObject>        effectAtkUpObj = new List<GameObject>();
    
    public AttackRateUp()
    {
        this.type = SKILL.ATK_RATE_UP;
        this.skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
    }
    
    override protected void Start()
    {
        base.Start();
        effectAtkUp = Resources.Load("INGame/fx_atk_up") as GameObject;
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
        // ダイバーの攻撃力を上げる
        if( this.skillOneShot == false ){
            // The one-shot guard matters here because SetAttackPower adds one effect object per
            // diver each time it runs. Without it, every activation would stack more effects.
            SetAttackPower();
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
        ResetAttackPower();
        // Clearing the flag lets the next activation apply the power-up again.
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
        
        // ダイバーの攻撃力を上げる
        if( this.skillOneShot == true ){
            // Runs again after a restore because the diver manager and the effects do not keep the
            // boost. Checking skillOneShot keeps inactive skills from reapplying it.
            SetAttackPower();
        }
    }

    private void SetAttackPower() {
		// Without skill data, nothing is applied: no power change, no effects and no sound.
		if(skillData == null){
			return;
		}
		DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		diver_manager.SetAttackPower(skillData.rate);
		for(int i=0; i< diver_manager.GetDiverNum();i++){
			DiverObject diver = diver_manager.Diver(i);
			GameObject parent = diver.GetFaceIconObject();
			GameObject obj = NGUITools.AddChild(parent,this.effectAtkUp);
			effectAtkUpObj.Add(obj);
		}
		GameObject gaugeObj = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject;
		if(gaugeObj != null)
		{
			MenuUtil.SetBool(gaugeObj, null, "atk_up", true);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("goddess_charge", true);
    }
    
    private void ResetAttackPower() {
        SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.ResetAttackPower();
        
        // Every effect added by SetAttackPower is destroyed and the list cleared, so a later set
        // starts from an empty list.
        foreach( GameObject e in effectAtkUpObj ){
            UnityEngine.Object.Destroy(e);
        }
        effectAtkUpObj.Clear();
        GameObject gaugeObj = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject;
        if(gaugeObj != null)
        {
            MenuUtil.SetBool(gaugeObj, null, "atk_up", false);
        }
    }
}
