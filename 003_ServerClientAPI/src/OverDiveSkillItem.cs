/*
 * Fills and toggles one entry of an over-dive skill list. SetIcon stores the skill ID, then reads
 * RootController's overDiveSkillDictionary to load the icon asynchronously and set the grade
 * label. The other methods switch the mask, lock and arrow objects and the tap collider. Index and
 * InventoryID are plain settable values that nothing here reads.
 */
using UnityEngine;
using System.Collections.Generic;
using ServerClientAPI;

//----------------------------------------------
// OverDiveSkillリストのアイテム
//----------------------------------------------
public class OverDiveSkillItem : MonoBehaviour
{
	//----------------------------------------------
	// Serialize
	//----------------------------------------------
	[SerializeField]
	GameObject _icon;
	[SerializeField]
	GameObject _mask;

	[SerializeField]
	GameObject _lock;
	[SerializeField]
	List<GameObject> _arrows;

	[SerializeField]
	BoxCollider _boxCollider;

	[SerializeField]
	UILabel gradeLabel;

	//----------------------------------------------
	// property
	//----------------------------------------------
	int index;
	public int Index
	{
		get { return this.index; }
		set { this.index = value; }
	}

	int skillID;
	public int SkillID
	{
		get { return this.skillID; }
	}

	int inventoryID;
	public int InventoryID
	{
		get { return this.inventoryID; }
		set { this.inventoryID = value; }
	}
	
	//----------------------------------------------
	// method
	//----------------------------------------------
	public void SetIcon(int skillId)
	{
		// The ID is stored before the lookup, so SkillID reports it even when the skill is
		// unknown.
		skillID = skillId;

		Dictionary<int, OverDiveSkillData> list = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		// An unknown skill clears the icon texture and the label, but leaves the mask, lock and
		// arrows in their current state.
		if(!list.ContainsKey(skillID))
		{
			MenuUtil.Texture(_icon, null, string.Empty);
			gradeLabel.text = string.Empty;
			return;
		}

		OverDiveSkillData skillInfo = list[skillID];
		// With an empty icon name, the previous texture and the mask state are left unchanged.
		if (!string.IsNullOrEmpty(skillInfo.skill_icon)) 
		{
			MenuUtil.TextureASync(_icon, null, skillInfo.skill_icon);
			_mask.SetActive(false);
		}
		// The grade label appears only for skills linked to a previous or next grade; a skill with
		// both IDs 0 stands alone and gets an empty label.
		if (skillInfo.skill_prev_id == 0 && skillInfo.skill_next_id == 0) 
		{
			gradeLabel.text = string.Empty;
		} 
		else
		{
			gradeLabel.text = SingletonMonoBehaviour<MessageData>.Instance. GetFormat("menu", "cs_icon_grade", skillInfo.skill_grade);
		}
	}

	public void lockItem()
	{
		_mask.SetActive(true);
		_lock.SetActive(true);
	}

	public void setLock(bool flag)
	{
		_lock.SetActive(flag);
	}

	/// <summary>
	/// Lock state exists only as the lock object's activeSelf, so lockItem and setLock are the only
	/// ways to change it.
	/// </summary>
	public bool IsLock()
	{
		return _lock.activeSelf;
	}

	public void setArrows(bool flag)
	{
		foreach(GameObject a in _arrows)
		{
			a.SetActive(flag);
		}
	}

	public void DisableTap()
	{
		_boxCollider.enabled = false;
	}
}
