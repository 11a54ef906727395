/*
 * Raises attack only while a diver's skill is charged, using a skill icon as the shared state. On
 * load, CallOnLoad creates one icon from the prefab under the leader or friend root, chosen by
 * slot index. UpdateSkillIcon pushes each diver's charged or uncharged state into every icon it
 * finds, and AtkRate reads the icon back to scale the bonus. The rate therefore only reflects the
 * current charge after UpdateSkillIcon has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class AtkUpCanUseSkill : RateUpSkill {

	/// <summary>
	/// NGUITools.AddChild instantiates this prefab, so the icon's name gets the "(Clone)" suffix
	/// that the lookups below search for.
	/// </summary>
	GameObject _prefabSkill = Resources.Load("diver/LeaderSkill/skill_icon") as GameObject;

	public AtkUpCanUseSkill ()
	{
	}

	//初期化
	protected override void CallOnLoad(int index){
		SetSkillIcon(index);
	}

	//スキルアイコンの生成
	void SetSkillIcon(int idx){
		// Index 0 and any negative index go to the leader root; every positive index goes to the
		// friend root.
		if (idx <= 0) { //リーダー
			SkillIcon skillIcon = NGUITools.AddChild(l_skill_root.transform.Find("leader_root").gameObject,_prefabSkill).GetComponent<SkillIcon>();
			skillIcon.SetIconPosition(idx);
		} else {//フレンド
			SkillIcon skillIcon = NGUITools.AddChild(l_skill_root.transform.Find("friend_root").gameObject,_prefabSkill).GetComponent<SkillIcon>();
			skillIcon.SetIconPosition(idx);
		}
	}

	public void UpdateSkillIcon() {
		List<DiverObject> divers = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers();
		foreach(DiverObject diver in divers){
			if(diver.skill.IsSkillCharged()){
				setSkillOn(diver.Index);
			} else {
				setSkillOff(diver.Index);
			}
		}
	}

	void setSkillOn(int index){
		
		// Passes the diver index to each icon that exists, which may be none, one or both.
		foreach (SkillIcon icon in getSkillIconList()) {
			icon.SetSkillOn(index);
		}
	}
	
	void setSkillOff(int index){
		foreach (SkillIcon icon in getSkillIconList()) {
			icon.SetSkillOff(index);
		}
	}

	List<SkillIcon> getSkillIconList(){
		List<SkillIcon> list = new List<SkillIcon>();
		Transform leaderIconTransform = l_skill_root.transform.Find("leader_root/skill_icon(Clone)");
		if (null != leaderIconTransform) {
			list.Add(leaderIconTransform.GetComponent<SkillIcon>());
		}

		Transform friendIconTransform = l_skill_root.transform.Find("friend_root/skill_icon(Clone)");
		if (null != friendIconTransform) {
			list.Add(friendIconTransform.GetComponent<SkillIcon>());
		}
		return list;
	}

	/// <summary>
	/// Unlike SetSkillIcon, only index 0 maps to the leader icon, and a negative index looks up the
	/// friend icon; returns null when no icon was created.
	/// </summary>
	SkillIcon getSkillIcon(int index){
		

		if (index == 0) {
			Transform leaderIconTransform = l_skill_root.transform.Find("leader_root/skill_icon(Clone)");
			if(null != leaderIconTransform) {
				return leaderIconTransform.GetComponent<SkillIcon>();
			}
		} else {
			Transform friendIconTransform = l_skill_root.transform.Find("friend_root/skill_icon(Clone)");
			if(null != friendIconTransform) {
				return friendIconTransform.GetComponent<SkillIcon>();
			}
		}

		return null;
	}


	//アタック系レートアップを返す
	protected override float AtkRate(ELEMENT elem, DiverObject diver = null){
		float rate = 1.0f;
		if(null != diver){
			SkillIcon si = getSkillIcon(skillData.index);
			if(null != si ){
				// Example: rate 0.5 and GetSkillOn() of 1 gives 1.5, while 0 leaves 1.0; a null
				// diver or missing icon also returns 1.0.
				rate += skillData.rate * si.GetSkillOn(); 
			}
		}
		return rate;
	}
}
