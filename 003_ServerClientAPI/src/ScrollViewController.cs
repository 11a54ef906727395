using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a long list a little at a time: CreateListStart asks the caller for the item at each index
/// (firstSetNum of them at once, then a few a frame) and places it at the position the caller gives.
/// OnCreateFinished runs once every item exists. With CheckVisibleOnListCreate, only the items inside
/// the scroll panel's view are active, from their making on and as the list scrolls.
/// </summary>
public class ScrollViewController : MonoBehaviour
{
	public delegate GameObject callbackCreate(GameObject parent, int index);
	public delegate Vector3 callbackPosition(int index);

	// 2回目以降のフレームで1フレームに作る数
	private const int CREATE_PER_FRAME = 5;
	// 表示範囲の外でも有効にしておく幅
	private const float VISIBLE_MARGIN = 200f;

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

	/// <summary>
	/// Whether the item lies in the view of the scroll panel; an unclipped panel shows all.
	/// </summary>
	private bool IsVisible(GameObject obj)
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null || (panel.baseClipRegion.z == 0f && panel.baseClipRegion.w == 0f))
		{
			return true;
		}
		Vector4 clip = panel.finalClipRegion;
		Vector3 pos = panel.transform.InverseTransformPoint(obj.transform.position);
		return Mathf.Abs(pos.x - clip.x) <= clip.z * 0.5f + VISIBLE_MARGIN
			&& Mathf.Abs(pos.y - clip.y) <= clip.w * 0.5f + VISIBLE_MARGIN;
	}

	void LateUpdate()
	{
		if (!CheckVisibleOnListCreate)
		{
			return;
		}
		foreach (GameObject obj in items)
		{
			if (obj != null)
			{
				obj.SetActive(IsVisible(obj));
			}
		}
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
					obj.SetActive(IsVisible(obj));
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
