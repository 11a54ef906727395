/// <summary>
/// ダイバースキル：吸収バリア
/// </summary>
public class Skill_DrainBarrier : Skill, ISkillCancel
{
	UnityEngine.GameObject effect;	//エフェクト
	/// <summary>
	/// Number of hits the barrier still absorbs. Update sets it to 1, and Suspend may restore
	/// another value.
	/// </summary>
	int barrierCount = 0;				//バリア可能回数
	/// <summary>
	/// Fraction of absorbed damage returned as heal; a constructor value of 50 becomes 0.5.
	/// </summary>
	float dmgRate = 0;					//ダメージ変換効果
	
	public Skill_DrainBarrier(int skillID, int imageID, int elementID, int dmgRate)					//吸収バリア
	{
		this.Id = skillID;
		this.ElementID = elementID;
		this.dmgRate = dmgRate / 100f;
		this.createCutin(skillID, imageID, elementID);
		//エフェクト
		effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom, UnityEngine.Resources.Load("diver_skill_barrier") as UnityEngine.GameObject);
	}
	
	public	override void StartSkill()
	{
		b_Active = true;
		b_Ready = false;
	}
	
	public	override RESULT Update()
	{
		if (b_Active == false) return RESULT.IDLE;
		if (IsLoadTexture == false) return RESULT.IDLE;

		if (b_Ready == false)
		{
			this.startCutin();
			b_Ready = true;
			return RESULT.IDLE;
		}
		// Before arming, every diver's drain barrier, including this one, is deleted, so only one
		// barrier stays active.
		DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		 for(int index=0; index < diver_manager.GetDiverNum(); index++){
			DiverObject diver = diver_manager.Diver(index);
			if ((diver.skill is Skill_DrainBarrier) == true) {
				((Skill_DrainBarrier)diver.skill).Delete();
			}
		}
		MenuUtil.SetBool(effect, null, "switch", true);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_barriar", true);
		//効果製法
		barrierCount = 1;
		b_Active = false;
		return RESULT.DIRECT;
	}

	/// <summary>
	/// ダメージを受けた時の処理
	/// </summary>
	/// <returns>The dmg.</returns>
	public override int Guard(ELEMENT element, int dmg)
	{
		// While charges remain, the damage is absorbed and converted: for example, 400 damage at
		// rate 0.5 heals 200 and returns 0. With no charges, the damage passes through unchanged.
		if(barrierCount > 0)
		{
			//HP回復
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint((int)(dmg * dmgRate));
			barrierCount--;
			//エフェクトを消す
			if (barrierCount <= 0) {
				MenuUtil.SetBool(effect, null, "switch", false);
			} else {
				// Reached only when more than one charge remains, which Update alone never sets.
				MenuUtil.SetTrigger(effect, null, "hit");
			}
			//ダメージ無効化
			return 0;
		}
		return dmg;
	}

	/// <summary>
	/// 情報保存
	/// </summary>
	/// <returns>The resume.</returns>
	public override INFO Resume()
	{
		// Stores the remaining charges in ResumeInfo; Suspend reads the same num field back.
		this.ResumeInfo.num = barrierCount;
		
		return ResumeInfo;
	}
	
	/// <summary>
	/// 情報回復
	/// </summary>
	/// <param name="info">Info.</param>
	public override void Suspend(INFO info)
	{
		barrierCount = info.num;
		// The effect is switched on only when charges remain; with zero charges it keeps its
		// current state.
		if(barrierCount > 0) {
			MenuUtil.SetBool(effect, null, "switch", true);
		}
	}
	
	/// <summary>
	/// 消去
	/// </summary>
	public void Delete()
	{
		barrierCount = 0;
		MenuUtil.SetBool(effect, null, "switch", false);
	}
	
	/// <summary>
	/// 発動中か
	/// </summary>
	/// <returns><c>true</c>, if buff skill activate was ised, <c>false</c> otherwise.</returns>
	public override bool IsBuffSkillActivate() {
		if (barrierCount > 0) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// TouchScreen上のカバーと一緒に消す
	/// </summary>
	void ISkillCancel.Cancel () {
		// Explicit interface implementation, so this Cancel is reachable only through
		// ISkillCancel.
		Delete();
	}
}
