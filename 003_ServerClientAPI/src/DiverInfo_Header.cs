/*
 * Draws a header strip with a mat, whose child objects are mutually exclusive variants, and a star
 * icon with a rarity number. Awake first collects the mat's children in order and then resets to
 * variant 0 with zero stars, so setMatType relies on the list being built first.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiverInfo_Header : MonoBehaviour
{
	public enum Type
	{
		None = 0,
		Invisible,
		Leader,
		Supporter
	}
	
	[SerializeField] GameObject _headerObject;
	[SerializeField] GameObject _matObject;
	[SerializeField] GameObject _starObject;
	[SerializeField] UILabel _rarityLabel;
	
	private List<GameObject> _matTypeList;
	
	private void Awake()
	{
		initMatList();
		setDefault();
	}
	
	private void initMatList()
	{
		if (null == _matObject)
		{
			// If no mat is assigned, a child named "mat" is used instead.
			_matObject = transform.Find("mat").gameObject;
		}
		
		_matTypeList = new List<GameObject>();
		for (int i = 0; i < _matObject.transform.childCount; i++)
		{
			_matTypeList.Add(_matObject.transform.GetChild(i).gameObject);
		}
	}
	
	public void setDefault()
	{
		setMatType((int)Type.None);
		setStars(0);
	}
	
	public void setMatType(int type)
	{
		// The type is treated as a child index, and only the child at that index stays active. A
		// type outside the range hides every variant.
		for (int i = 0; i < _matTypeList.Count; i++)
		{
			_matTypeList[i].SetActive(type == i ? true : false);
		}
	}
	
	public void setStars(int cnt)
	{
		// For counts of 0 or less the star is hidden, but the label still receives the number.
		_starObject.SetActive(0 < cnt);
		_rarityLabel.text = cnt.ToString();
	}
	
	public void setActive(bool flag)
	{
		_headerObject.SetActive(flag);
	}
}
