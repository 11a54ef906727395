/*
 * Base for special list rows that hold a positioned transform, an object array and a button.
 * GetObject returns null when the array is missing or the index is past its end.
 */
using UnityEngine;

public class SpecialListBase : MonoBehaviour
{
	[SerializeField] protected Transform m_transform;
	[SerializeField] protected GameObject[] m_objects;
	[SerializeField] protected ButtonObject m_button;

	public void SetPosition(Vector3 position)
	{
		m_transform.localPosition = position;
	}

	public GameObject GetObject(int index)
	{
		if(m_objects != null && index < m_objects.Length)
		{
			return m_objects[index];
		}
		else
		{
			return null;
		}
	}

	public void SetButton(ButtonObject.callbackButton callback, int param)
	{
		m_button.callBackParam = param;
		m_button.callBack = callback;
	}
}
