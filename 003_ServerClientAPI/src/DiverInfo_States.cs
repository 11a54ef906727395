/*
 * Shows the HP, attack and heal numbers. Any value of 0 or less leaves its label blank, so
 * setDefault clears all three.
 */
using UnityEngine;

public class DiverInfo_States : MonoBehaviour
{
	[SerializeField] GameObject _statesObject;
	[SerializeField] UILabel _hpLabel;
	[SerializeField] UILabel _atkLabel;
	[SerializeField] UILabel _healLabel;
	
	public void setDefault()
	{
		setHP();
		setAtk();
		setHeal();
	}
	
	public void setHP(int hp = 0)
	{
		_hpLabel.text = 0 < hp ? hp.ToString() : string.Empty;
	}
	
	public void setAtk(int atk = 0)
	{
		_atkLabel.text = 0 < atk ? atk.ToString() : string.Empty;
	}
	
	public void setHeal(int heal = 0)
	{
		_healLabel.text = 0 < heal ? heal.ToString() : string.Empty;
	}
	
	public void setActive(bool flag)
	{
		_statesObject.SetActive(flag);
	}
}
