/*
 * Switches indexed skill indicator sprites between on and off sprite names, counts how many are
 * on, and places the icon at one of two fixed positions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SkillIcon : MonoBehaviour {
	
	[SerializeField]
	List<UISprite> skillIconList = new List<UISprite>();
	
	private readonly string btn_on = "skill_on";
	private readonly string btn_off = "skill_off";

	private Vector3 myPos = new Vector3(0, 110, 0);
	
	private Vector3 friendPos = new Vector3(15, 110, 0);
	
	/// <summary>
	/// 0 selects myPos (0, 110, 0); any other value selects friendPos (15, 110, 0).
	/// </summary>
	public void SetIconPosition(int i)
	{
		if(i == 0)
		gameObject.transform.localPosition = myPos;
		else
		gameObject.transform.localPosition = friendPos;
	}
	
	public void SetSkillOn(int i)
	{
		skillIconList[i].spriteName = btn_on;
	}
	
	public void SetSkillOff(int i)
	{
		skillIconList[i].spriteName = btn_off;
	}
	
	public int GetSkillOn()
	{
		// Counts sprites named skill_on, e.g. two on and one off gives 2.
		return skillIconList.Count(s => s.spriteName == btn_on);
	}
}
