using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one of two sets of objects: onObjects while booleanValue is true, offObjects otherwise.
/// </summary>
public class CompositeToggle : MonoBehaviour
{
	public List<GameObject> onObjects = new List<GameObject>();
	public List<GameObject> offObjects = new List<GameObject>();

	private bool value = false;

	public bool booleanValue
	{
		get { return value; }
		set
		{
			this.value = value;
			onObjects.ForEach(o => { if (o != null) o.SetActive(value); });
			offObjects.ForEach(o => { if (o != null) o.SetActive(!value); });
		}
	}
}
