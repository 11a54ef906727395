/*
 * Splits a party's over-dive skills into party-wide skills and per-diver skills. Apply sorts the
 * skills that are not diver-specific by prog_id into one list. For each of five diver slots it
 * filters the skills that target that slot into a pooled list view, and hides slots that have
 * none. A "none" label is shown when either group is empty. Layout changes bubble up from a diver
 * list to the diver table and then to the table of party-wide skills.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;
using System.Collections.Generic;


public class UIViewOverDiveSkillListForParty : MonoBehaviour
{
	[FormerlySerializedAs("forWhole"), Header("Entire Skills - 全体スキル"), SerializeField] protected UIViewOverDiveSkillList entireSkillList;
	[FormerlySerializedAs("tableForWhole"), SerializeField] protected UITable tableForEntireSkills;
	[SerializeField] protected GameObject noneLabelForEntireSkills;

	[Header("Every Diver Skills - ダイバー別スキル")]
	[FormerlySerializedAs("prefab"), SerializeField] protected UIViewOverDiveSkillList prefabForDiverSkills;
	[FormerlySerializedAs("table"), SerializeField] protected UITable tableForDiverSkills;
	[SerializeField] protected GameObject noneLabelForDiverSkills;

	public List<OverDiveSkillData> data;

	[System.NonSerialized]
	public List<UIViewOverDiveSkillList> list = new List<UIViewOverDiveSkillList>();

	void Awake()
	{
		prefabForDiverSkills.gameObject.SetActive(false);

		// When the diver table repositions, the outer table is laid out again so that its height
		// follows.
		tableForDiverSkills.onReposition = () =>
		{
			tableForEntireSkills.repositionNow = true;
		};
	}

	public void Setup(List<OverDiveSkillData> data)
	{
		this.data = data;

		Apply();
	}

	[ContextMenu("Apply")]
	public void Apply()
	{
		var wholeSkills = data.Where(x=>!(x is IOverDiveSkillForDiver)).OrderBy(x=>x.prog_id).ToList();

		entireSkillList.Setup(wholeSkills, 0);

		noneLabelForEntireSkills.SetActive(wholeSkills.Count == 0);

		// The five slot views are created on the first call only. Later calls reuse them, so the
		// reposition handlers are not added twice.
		for(int i = list.Count; i < 5; ++i)
		{
			var go = NGUITools.AddChild(tableForDiverSkills.gameObject, prefabForDiverSkills.gameObject);
			go.SetActive(true);
			var view = go.GetComponent<UIViewOverDiveSkillList>();
			view.table.onReposition += () =>
			{
				tableForDiverSkills.repositionNow = true;
			};
			list.Add(view);
		}

		// The label starts visible and is turned off as soon as any slot has a skill.
		noneLabelForDiverSkills.SetActive(true);

		for(int i = 0; i < 5; ++i)
		{
			var skillListForEachDiver = data.Where(x=>(x is IOverDiveSkillForDiver) && (x as IOverDiveSkillForDiver).targetDiverIndex == i).ToList();

			list[i].gameObject.SetActive(skillListForEachDiver.Count > 0);
			// The diver id is taken from the slot's first skill. An empty slot gets 0, which hides
			// its face icon.
			list[i].Setup(skillListForEachDiver, skillListForEachDiver.Count > 0 ? skillListForEachDiver[0].diverId : 0);
			if (skillListForEachDiver.Count > 0)
			{
				noneLabelForDiverSkills.SetActive(false);
			}
		}

		tableForDiverSkills.repositionNow = true;
	}
}
