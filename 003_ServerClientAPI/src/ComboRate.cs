/*
 * Base class for leader skills that add ComboInfo entries during combo evaluation. Subclasses
 * implement Combo to add their bonus and ComboCheck to refresh charge-point gauges. AddChargePoint
 * creates points and their markers, ResetPoint clears them, and FieldCombo runs a predicate over
 * the selected blocks and appends one entry when it passes. Index 0 or below means the leader slot
 * and anything higher the friend slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class ComboRate : LeaderSkill
{
	public abstract void Combo();
	public abstract void ComboCheck();
	
	protected void ActiveChargePoint(int index){
		if(0 >= index){
			MenuUtil.SetBool(l_skill_root, null, "ls_vis", true);	// リーダースキルのゲージ表示
		} else {
			MenuUtil.SetBool(l_skill_root, null, "fs_vis", true);	// フレンドスキルのゲージ表示
		}
	}

	protected void ResetPoint(LeaderSkillData cs){
		foreach (ChargePoint v in cs.cp) {
			v.ready = false;	
			// ready was just cleared, so this writes 0 to every trigger.
			MenuUtil.SetInteger(l_skill_root, null, v.trigger, (v.ready)? 1 : 0);
		}
	}

	//FieldEvaluatorの最後に呼ばれる。消されないコンボチャージ用
	public void ResetComboCheck(){
		// Resets every entry in skillDataList, not only this skill's own skillData.
		foreach (LeaderSkillData cs in skillDataList) {
			ResetPoint(cs);
		}
	}
	
	// チャージポイントの追加
	protected void AddChargePoint(LeaderSkillData diverData, int index, ELEMENT elem, int num = 1){
		ChargePoint cp = new ChargePoint();
		var header = (0>=index)? "leader":"friend";

		// At most six points are allowed per skill, and further calls add nothing. The trigger
		// uses the count before adding, for example leader_atr_0, while the marker path uses the
		// count after adding, for example atr_01.
		if (diverData.cp.Count >= 6) {
			return;
		}

		cp.index = index;
		cp.ready = false;
		cp.trigger = header + string.Format("_atr_{0}", diverData.cp.Count); // チャージポイント
		cp.element = elem;
		cp.num = num;	// 消すべきブロックの数
		
		diverData.cp.Add(cp);

		if(elem == ELEMENT.MULTI){ // マルチ属性(ブロックをnum個消せば発動)
			MenuUtil.SpriteName(l_skill_root, header + "_root/atr_root/" + string.Format("atr_{0:D2}", diverData.cp.Count), "b_marker_chain");
		} else { 
			MenuUtil.SpriteName(l_skill_root, header + "_root/atr_root/" + string.Format("atr_{0:D2}", diverData.cp.Count), "b_marker_" + ElementUtil.Suffix(elem));
		}		
		MenuUtil.SetInteger(l_skill_root, null, cp.trigger, 0);  	// 最初は表示しない
	}

	//フィールド系をチェック
	protected void FieldCombo(LeaderSkillData cs, Func<List<BlockObject>, bool> predicate, Action<ComboInfo> setInfo = null){
		List<ComboInfo> ComboInfoList = SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList;
		// The predicate sees the field's current selectedBlocks; when it returns false, no entry
		// is added.
		if (!predicate(SingletonMonoBehaviour<GameSystem>.Instance.field.selectedBlocks)) {
			return;
		}

		ComboInfo comboInfo = new ComboInfo();
		// Without setInfo the power is the skill rate. slotID is assigned afterwards, so a
		// callback cannot override it.
		if (setInfo == null) {
			comboInfo.skillPow = cs.rate;
		} else {
			setInfo(comboInfo);
		}
		comboInfo.slotID = cs.slotID;	// スキル一回しか処理していないので、どのスキルか特定するためにslotIDを渡す
		SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList.Add(comboInfo);
	}
}
