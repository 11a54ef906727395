/*
 * Sets the text on a spawned bonus-value badge.
 */
using UnityEngine;

public class SpecialQuestEffectValue : MonoBehaviour
{
	[SerializeField] UILabel m_value;
	
	public void SetValueText( string text )
	{
		m_value.text = text;
	}
}
