using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a long list a little at a time: CreateListStart asks the caller for the item at each index
/// (firstSetNum of them at once, then a few a frame) and places it at the position the caller gives.
/// OnCreateFinished runs once every item exists. With CheckVisibleOnListCreate, items outside the
/// view (MenuUtil.ShowCheck) are hidden as they are made.
/// </summary>
public class ScrollViewController : MonoBehaviour
{
	public delegate GameObject callbackCreate(GameObject parent, int index);
	public delegate Vector3 callbackPosition(int index);

	// 2回目以降のフレームで1フレームに作る数
	private const int CREATE_PER_FRAME = 5;

	public int firstSetNum = 10;
	public bool CheckVisibleOnListCreate = true;
	public Action OnCreateFinished = null;

	private List<GameObject> items = new List<GameObject>();
	private IEnumerator creating = null;
	private Vector3 startPosition;
	private bool bInitialized = false;

	/// <summary>
	/// Remembers the scroll view's start position, where ResetScroll puts it back.
	/// </summary>
	public void Initialize()
	{
		startPosition = transform.localPosition;
		bInitialized = true;
	}

	public void ResetScroll()
	{
		if (!bInitialized)
		{
			Initialize();
		}
		if (creating != null)
		{
			StopCoroutine(creating);
			creating = null;
		}
		items.Clear();
		transform.localPosition = startPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.clipOffset = Vector2.zero;
		}
	}

	public void CreateListStart(GameObject parent, int count, callbackCreate create, callbackPosition position = null)
	{
		if (!bInitialized)
		{
			Initialize();
		}
		if (creating != null)
		{
			StopCoroutine(creating);
		}
		items.Clear();
		creating = CreateList(parent, count, create, position);
		StartCoroutine(creating);
	}

	private IEnumerator CreateList(GameObject parent, int count, callbackCreate create, callbackPosition position)
	{
		int made = 0;
		for (int i = 0; i < count; i++)
		{
			GameObject obj = create(parent, i);
			// null はその項目を作らない
			if (obj != null)
			{
				if (position != null)
				{
					obj.transform.localPosition = position(i);
				}
				items.Add(obj);
				if (CheckVisibleOnListCreate)
				{
					obj.SetActive(MenuUtil.Show(obj));
				}
			}
			made++;
			if (made >= firstSetNum && (made - firstSetNum) % CREATE_PER_FRAME == 0 && i + 1 < count)
			{
				yield return null;
			}
		}
		creating = null;
		if (OnCreateFinished != null)
		{
			OnCreateFinished();
		}
	}
}
