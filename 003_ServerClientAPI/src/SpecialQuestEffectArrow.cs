/*
 * Switches a bonus badge between its middle and big arrow. Either call leaves exactly one arrow
 * active.
 */
using UnityEngine;

public class SpecialQuestEffectArrow : MonoBehaviour
{
	[SerializeField] GameObject m_arrowMiddle;
	[SerializeField] GameObject m_arrowBig;
	
	public void SetMiddle()
	{
		m_arrowMiddle.SetActive( true );
		m_arrowBig.SetActive( false );
	}
	
	public void SetBig()
	{
		m_arrowMiddle.SetActive( false );
		m_arrowBig.SetActive( true );
	}
}
