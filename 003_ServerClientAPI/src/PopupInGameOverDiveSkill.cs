/*
 * A two-button popup that adds a skill list; Setup passes the given skill data straight to that
 * list view.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupInGameOverDiveSkill : PopupInGame2Btn
{
	#region Serialize
	[SerializeField]
	private UIViewOverDiveSkillListForParty skillList = null;
	#endregion

	[System.NonSerialized]
	public List<OverDiveSkillData> data = null;

	protected override void Start()
	{
		base.Start();
	}

	public void Setup(List<OverDiveSkillData> data)
	{
		skillList.Setup(data);
	}
}
