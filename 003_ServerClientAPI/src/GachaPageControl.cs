/*
 * Draws the page dots for the gacha item list, one indicator per active child of a given object,
 * centered in a row. The current page uses the Enabled sprite and the others use the Disabled
 * sprite. initWithParents rebuilds the dots and returns the page count, and setPage marks a page
 * afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GachaPageControl : MonoBehaviour
{
	private enum States
	{
		[Alias("select_num_bg")]
		Enabled,
		[Alias("atb_deco")]
		Disabled
	}

	public GameObject indicator;

	private static readonly int gap = 20;

	private int maxPage;

	private List<GameObject> listIndicator = new List<GameObject>();

	public int initWithParents(GameObject obj)
	{
		// Fewer than 2 children, or fewer than 2 active ones below, hides the control and reports
		// one page.
		if (2 > obj.transform.childCount)
		{
			base.gameObject.SetActive(false);
			return 1;
		}
		base.gameObject.SetActive(true);
		this.releaseObjects();
		for (int i = 0; i < obj.transform.childCount; i++)
		{
			if (obj.transform.GetChild(i).gameObject.activeSelf)
			{
				GameObject pageIndicator = NGUITools.AddChild(base.gameObject, this.indicator);
				this.listIndicator.Add(pageIndicator);
				pageIndicator.SetActive(true);
				// The first dot is lit here only when child 0 is active.
				if (i == 0)
				{
					MenuUtil.SpriteName(pageIndicator, null, GachaPageControl.States.Enabled.GetAlias());
				}
			}
		}
		this.maxPage = this.listIndicator.Count;
		if (2 > this.maxPage)
		{
			base.gameObject.SetActive(false);
			return 1;
		}
		for (int i = 0; i < this.maxPage; i++)
		{
			GameObject pageIndicator = this.listIndicator[i];
			// Dots are 20 apart and centered on 0, so 3 pages sit at -20, 0 and 20.
			int firstX = -10 * (this.maxPage - 1);
			pageIndicator.transform.localPosition = new Vector3((float)(firstX + i * GachaPageControl.gap), 0f, 0f);
		}
		return this.maxPage;
	}

	public void setPage(int page)
	{
		for (int i = 0; i < this.listIndicator.Count; i++)
		{
			GameObject obj = this.listIndicator[i];
			if (page == i)
			{
				MenuUtil.SpriteName(obj, null, GachaPageControl.States.Enabled.GetAlias());
			}
			else
			{
				MenuUtil.SpriteName(obj, null, GachaPageControl.States.Disabled.GetAlias());
			}
		}
	}

	public void releaseObjects()
	{
		if (0 < this.listIndicator.Count)
		{
			for (int i = 0; i < this.listIndicator.Count; i++)
			{
				UnityEngine.Object.Destroy(this.listIndicator[i]);
			}
			this.listIndicator.Clear();
		}
	}
}
