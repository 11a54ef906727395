/*
 * Runs a list of child skills in order under one cut-in. StartSkill sets skillIndex to -1. Update
 * plays the cut-in first and afterwards forwards each call to activeSkill. When a step hands over,
 * the current child is ended and the next one is started. The skill returns END_MULTI_SKILL once
 * the list is used up, and a child's END stops the sequence early. Guard and Counter go through
 * every child, while the element, power, attack count and buff queries read only the active one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 複数のスキル（リスト）を順番に実行するスキルクラス
/// </summary>
public class SkillMultiSkill : Skill
{
	private List<Skill>		skillList = new List<Skill>();		// スキルリスト

	private Skill				activeSkill = null;					// 現在アクティブになっているスキル
	private int				skillIndex;							// 次に実行するスキルのインデックス
	private RESULT oldSkillResult = RESULT.NONE;                //直前のスキル処理結果。スキル遷移時はNONEにする

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="skillID">スキルID</param>
	/// <param name="imageID">カットインID</param>
	/// <param name="skillList">実行するスキルのリスト</param>
	/// <param name="elementID">属性表示</param>
	public SkillMultiSkill(int skillID, int imageID, int elementID, List<Skill> skillList)
	{
		Id		     = skillID;
		ElementID = elementID;
		// Every child is marked active and not ready before the list is kept.
		skillList.ForEach(x => { x.b_Active = true; x.b_Ready = false; });
		this.skillList = skillList;

		createCutin(skillID, imageID, elementID);
	}
	
	public override void StartSkill()
	{
		b_Active = true;
		b_Ready = false;

		skillIndex = -1;
	}

	public override RESULT Update()
	{
		if (!b_Active) {
			return RESULT.IDLE;
		}
		if (!IsLoadTexture) {
			return RESULT.IDLE;
		}
		if (!b_Ready) {
			b_Ready = true;
			startCutin();
		} else {

			//遷移時のみの処理
			if (oldSkillResult != RESULT.IDLE){

				//今の手順番号に該当するアバターアイコンを非表示にする
				if (activeSkill != null) {
					// This block is reached only on a handover. oldSkillResult starts as NONE, so
					// the first call after the cut-in moves from index -1 to child 0. After that,
					// any child result other than IDLE ends that child here on the next call and
					// moves on.
					activeSkill.EndSkill();
				}

				//次の手順を取得、無ければ終了
				activeSkill = GetNextSkill();
				if (activeSkill == null) {
					b_Active = false;
					//スキル発動終了を通知する
					return RESULT.END_MULTI_SKILL;
				}

				//次の手順を発動
				//先頭にあるスキルのキャンセルボタンを表示する
				activeSkill.isShowPanelCancelButton = skillIndex == 0 ? true:false;
				// The cancel button is shown only for the first child (skillIndex 0).
				activeSkill.StartSkill();
			}

			//スキルの現在の状態を取得して返す
			oldSkillResult = activeSkill.Update();
			//任意のタイミングで中断されたマルチスキルは、スキルを終了させる。
			if (oldSkillResult == RESULT.END) {
				// Moving skillIndex to Count means any later GetNextSkill call returns null.
				skillIndex = skillList.Count;
				return RESULT.END;
			}
			return oldSkillResult;
		}
		
		return RESULT.IDLE;
	}

	private Skill GetNextSkill()
	{
		// With Count 2, successive calls move the index -1→0 (child 0), 0→1 (child 1) and 1→2,
		// which returns null.
		skillIndex++;
		if (skillList.Count <= skillIndex) {
			return null;
		}
		return skillList[skillIndex];
	}

	//!< スキル実行順となったスキルの残数をかえすよ
	public int UnexecutedSkillCount()
	{
		//現在実行中(activeSkill)の物も実行済みに含める
		return skillList.Count - 1 - skillIndex;
	}

	public override void Reset()
	{
		// Reset, SkillElement, SkillElementPower, AttackCount and IsBuffSkillActivate all go
		// straight to activeSkill.
		activeSkill.Reset();
	}

	public override ELEMENT SkillElement()
	{
		return activeSkill.SkillElement();
	}
	
	public override int SkillElementPower()
	{		
		return activeSkill.SkillElementPower();
	}
	
	public override int Guard(ELEMENT element, int dmg)
	{
		foreach (Skill skill in skillList) {
			// Damage is chained through every child in list order. For example, two armed
			// SkillGuard children with rate 0.5 turn 100 into 50, then 25.
			dmg = skill.Guard(element, dmg);
		}
		return dmg;
	}
	
	public override bool Counter(ref ELEMENT element, ref int dmg)
	{
		bool counter = false;
		
		foreach (Skill skill in skillList) {
			// element and dmg are passed by ref through each child in turn, and the result is true
			// if any child countered.
			counter |= skill.Counter(ref element, ref dmg);
		}
		
		return counter;
	}

	public override int AttackCount()
	{
		return activeSkill.AttackCount();
	}
	public override bool IsBuffSkillActivate()
	{
		return activeSkill.IsBuffSkillActivate();
	}
	public override void BlockDeleting()
	{
		// The null check covers calls made before the first child has started.
		if (activeSkill != null)
		{
			activeSkill.BlockDeleting();
		}
	}
	public override Skill.INFO Resume()
	{
		Skill.INFO info = new Skill.INFO();
		
		// Each child's Resume num becomes one entry, and a null INFO is written as "null". Three
		// children might give "2,null,0".
		string[] nums = skillList.Select<Skill,string>(x => {
			INFO ret = x.Resume();
			return ret != null ? ret.num.ToString():"null";
		}).ToArray();
		
		info.str = string.Join(",", nums);
		
		return info;
	}
	
	public override void Suspend(Skill.INFO info)
	{
		// Entries are matched to children by position, and "null" entries leave that child
		// untouched.
		string[] nums = info.str.Split(',');
		
		for (int i = 0; i < skillList.Count; ++i) {
			Skill.INFO info1 = new Skill.INFO();
			string str = nums[i];
			if (str == "null") {
				continue;
			}
			info1.num = int.Parse(str);
			Skill skill = skillList[i];
			skill.Suspend(info1);
		}
	}
}
