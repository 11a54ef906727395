/*
 * A singleton that holds one pane per direct child, gathered in Awake and looked up by type or by
 * name. When exactly one pane is active it is shown fully. When several are active, a coroutine
 * fades them in and out one after another, and Update starts the cycle again once it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FieldBuffPane : SingletonMonoBehaviour<FieldBuffPane>
{
	[SerializeField]
	private float time = 1;

	bool updating;

	List<FieldBuffPanePartsBase> parts = new List<FieldBuffPanePartsBase>();

	public T GetBuffPane<T>() where T : FieldBuffPanePartsBase
	{
		foreach(FieldBuffPanePartsBase part in parts)
		{
			T target = part as T;
			if(target != null)	return target;
		}
		return null;
	}

	public FieldBuffPanePartsBase GetBuffPane(string name)
	{
		return parts.FirstOrDefault(t => t.Name() == name);
	}

    public void SetPaneActive(FieldBuffPanePartsBase pane, bool active)
    {
        pane.gameObject.SetActive(active);
		// Alpha starts at 0; Update raises it to 1 if this is the only active pane, otherwise the
		// fade cycle brings it in.
		pane.GetComponent<UIWidget>().alpha = 0.0f;
    }

	void Awake()
	{
		for(int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			parts.Add(child.GetComponent<FieldBuffPanePartsBase>());
		}
	}

	void Update()
	{
		// The updating flag stops a second cycle from starting; e.g. with time 1 and three active
		// panes, one cycle lasts 6 seconds.
		if(parts.Count(u => u.gameObject.activeInHierarchy) > 1 && updating == false)
		{
			StartCoroutine(Alpha());
		}
		if(parts.Count(u => u.gameObject.activeInHierarchy) == 1)
		{
			StopAllCoroutines();
			updating = false;
			FieldBuffPanePartsBase currentPart = parts.First(u => u.gameObject.activeInHierarchy);
			var widget = currentPart.GetComponent<UIWidget>();
			widget.alpha = 1;
		}
	}

	IEnumerator Alpha()
	{
		updating = true;
		// The query is lazy and runs again in the second loop, so panes shown or hidden during the
		// waits change which ones fade.
		var activeParts = parts.Where(p => p.gameObject.activeInHierarchy);
		foreach(var part in activeParts)
		{
			var widget = part.GetComponent<UIWidget>();
			widget.alpha = 0;
		}
		foreach(FieldBuffPanePartsBase part in activeParts)
		{
			TweenAlpha.Begin(part.gameObject, time, 1);
			yield return new WaitForSeconds(time);
			TweenAlpha.Begin(part.gameObject, time, 0);
			yield return new WaitForSeconds(time);
		}
		updating = false;
	}

	public void OpenPopup()
	{
		PopupFactory.FieldBuffPopup(string.Empty);
	}
}
