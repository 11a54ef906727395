using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ターゲットマーカー
/// The cells an enemy has locked on for its next attack, grouped by a marker GUID. A mark follows
/// its gem (by uid) unless it is direct, which holds the cell itself. Marks made with mark set
/// are shown on the board once StartMarker runs.
/// </summary>
public class BlockMarker
{
	public class Mark
	{
		public int x;
		public int y;
		public int uid = -1;
		public int guid;
		/// <summary>
		/// Held cell rather than a gem.
		/// </summary>
		public bool direct;
		/// <summary>
		/// Shown on the board.
		/// </summary>
		public bool mark;
		/// <summary>
		/// Times the mark has been hit off its cell.
		/// </summary>
		public int removeCount;
		public GameObject effect;
	}

	public List<Mark> markerList = new List<Mark>();

	private int markerGUID = 0;
	private LazyLoadedGameObject pfMarker = new LazyLoadedGameObject("INGame/target_marker");

	private GameFieldGemManager GemManager
	{
		get { return SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager; }
	}

	public int GetMarkerGUID()
	{
		return ++markerGUID;
	}

	//---------------------
	// マーカー設置
	//---------------------
	/// <summary>
	/// Marks num gems of the kind named by key (element letters or a name such as "any"), in the
	/// given order ("top", "bottom", otherwise random). unique leaves already marked cells alone.
	/// </summary>
	public void SetMarker(string key, int num, string order, int guid, bool unique, bool bMarker, bool direct)
	{
		List<BlockObject> candidates = getCandidates(key, unique, false);
		foreach(BlockObject block in sortByOrder(candidates, order).Take(num))
		{
			addMark(block.GetX(), block.GetY(), block.uid, guid, direct, bMarker);
		}
	}

	/// <summary>
	/// As SetMarker, but items and locked gems may be taken too.
	/// </summary>
	public void SetMarkerForce(string key, int num, int guid, bool unique, bool bMarker)
	{
		List<BlockObject> candidates = getCandidates(key, unique, true);
		foreach(BlockObject block in sortByOrder(candidates, null).Take(num))
		{
			addMark(block.GetX(), block.GetY(), block.uid, guid, false, bMarker);
		}
	}

	/// <summary>
	/// As SetMarker, taking the highest gems first.
	/// </summary>
	public void SetMarkerUpper(string key, int num, int guid, bool unique, bool bMarker)
	{
		List<BlockObject> candidates = getCandidates(key, unique, false);
		foreach(BlockObject block in sortByOrder(candidates, "top").Take(num))
		{
			addMark(block.GetX(), block.GetY(), block.uid, guid, false, bMarker);
		}
	}

	/// <summary>
	/// Marks the cell itself, whatever gem is on it.
	/// </summary>
	public void SetMarkerStaticPos(int x, int y, int guid, bool bMarker)
	{
		addMark(x, y, GemManager.fieldBlocks[x, y].uid, guid, true, bMarker);
	}

	/// <summary>
	/// Marks num side-by-side gems, grown from a random gem to random neighbours.
	/// </summary>
	public void SetMarkerLink(int guid, bool bMarker, int num, bool direct)
	{
		List<BlockObject> candidates = getCandidates("any", true, false);
		if(candidates.Count <= 0 || num <= 0)
		{
			return;
		}
		List<BlockObject> link = new List<BlockObject>();
		link.Add(candidates[Random.Range(0, candidates.Count)]);
		while(link.Count < num)
		{
			List<BlockObject> next = candidates.Where(c => !link.Contains(c) && link.Any(l => isNeighbour(l, c))).ToList();
			if(next.Count <= 0)
			{
				break;
			}
			link.Add(next[Random.Range(0, next.Count)]);
		}
		foreach(BlockObject block in link)
		{
			addMark(block.GetX(), block.GetY(), block.uid, guid, direct, bMarker);
		}
	}

	/// <summary>
	/// Marks up to num gems of the largest (max) or smallest chainable group of one colour.
	/// </summary>
	public void SetMakerForChainOnly(bool max, int num, int guid, bool bMarker)
	{
		List<BlockObject> candidates = getCandidates("any", true, false);
		List<List<BlockObject>> groups = new List<List<BlockObject>>();
		foreach(BlockObject block in candidates)
		{
			if(groups.Any(g => g.Contains(block)))
			{
				continue;
			}
			List<BlockObject> group = new List<BlockObject>();
			Queue<BlockObject> open = new Queue<BlockObject>();
			open.Enqueue(block);
			group.Add(block);
			while(open.Count > 0)
			{
				BlockObject cur = open.Dequeue();
				foreach(BlockObject c in candidates)
				{
					if(!group.Contains(c) && c.getElement() == block.getElement() && isNeighbour(cur, c))
					{
						group.Add(c);
						open.Enqueue(c);
					}
				}
			}
			groups.Add(group);
		}
		if(groups.Count <= 0)
		{
			return;
		}
		List<BlockObject> chosen = max ? groups.OrderByDescending(g => g.Count).First() : groups.OrderBy(g => g.Count).First();
		foreach(BlockObject block in chosen.Take(num))
		{
			addMark(block.GetX(), block.GetY(), block.uid, guid, false, bMarker);
		}
	}

	/// <summary>
	/// Shows the marks that were set to be shown.
	/// </summary>
	public void StartMarker()
	{
		foreach(Mark m in markerList)
		{
			if(m.mark && m.effect == null)
			{
				createEffect(m);
			}
		}
	}

	//---------------------
	// 参照
	//---------------------
	/// <summary>
	/// Adds x, y of every cell marked under guid to list, two entries a cell.
	/// </summary>
	public void GetMarker(List<int> list, int guid)
	{
		foreach(Mark m in markerList)
		{
			if(m.guid != guid)
			{
				continue;
			}
			int x = m.x;
			int y = m.y;
			if(!m.direct && !GemManager.FindBlock(ref x, ref y, m.uid))
			{
				continue;
			}
			list.Add(x);
			list.Add(y);
		}
	}

	/// <summary>
	/// True when a direct mark holds the cell.
	/// </summary>
	public bool IsPositionMarker(int x, int y)
	{
		return markerList.Exists(m => m.direct && m.x == x && m.y == y);
	}

	//---------------------
	// 削除
	//---------------------
	public void RemoveMarkerGUID(int guid)
	{
		foreach(Mark m in markerList.Where(m => m.guid == guid).ToList())
		{
			removeMark(m);
		}
	}

	/// <summary>
	/// Takes off the marks on the cell: direct ones there and the ones riding the gem there.
	/// </summary>
	public void RemoveMarkerPos(int x, int y)
	{
		int uid = GemManager.fieldBlocks[x, y].uid;
		foreach(Mark m in markerList.Where(m => m.direct ? (m.x == x && m.y == y) : m.uid == uid).ToList())
		{
			m.removeCount++;
			removeMark(m);
		}
	}

	/// <summary>
	/// Rebuilds the shown marks after markerList was loaded.
	/// </summary>
	public void Restore()
	{
		foreach(Mark m in markerList)
		{
			m.effect = null;
			if(m.mark)
			{
				createEffect(m);
			}
		}
	}

	//---------------------
	// 内部
	//---------------------
	private void addMark(int x, int y, int uid, int guid, bool direct, bool bMarker)
	{
		Mark m = new Mark();
		m.x = x;
		m.y = y;
		m.uid = uid;
		m.guid = guid;
		m.direct = direct;
		m.mark = bMarker;
		markerList.Add(m);
	}

	private void removeMark(Mark m)
	{
		if(m.effect != null)
		{
			Object.Destroy(m.effect);
		}
		markerList.Remove(m);
	}

	private void createEffect(Mark m)
	{
		int x = m.x;
		int y = m.y;
		if(!m.direct && !GemManager.FindBlock(ref x, ref y, m.uid))
		{
			return;
		}
		m.effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfMarker);
		m.effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
	}

	/// <summary>
	/// Gems in the battle area whose kind matches key; force lets items and locked gems in.
	/// </summary>
	private List<BlockObject> getCandidates(string key, bool unique, bool force)
	{
		List<ELEMENT> elems = ElementUtil.elements(key);
		List<BlockObject> list = new List<BlockObject>();
		int bottom = SingletonMonoBehaviour<GameSystem>.Instance.field.GetValidBottomIndex();
		BlockObject[,] blocks = GemManager.fieldBlocks;
		for(int y = bottom; y < blocks.GetLength(1); y++)
		{
			for(int x = 0; x < blocks.GetLength(0); x++)
			{
				BlockObject block = blocks[x, y];
				if(block.Test(BlockObject.BLOCK_STATUS.BLOCK_NONE | BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
				{
					continue;
				}
				if(!force && block.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK))
				{
					continue;
				}
				if(unique && markerList.Exists(m => m.direct ? (m.x == x && m.y == y) : m.uid == block.uid))
				{
					continue;
				}
				if(!matches(block, elems))
				{
					continue;
				}
				list.Add(block);
			}
		}
		return list;
	}

	private bool matches(BlockObject block, List<ELEMENT> elems)
	{
		ELEMENT e = block.getElement();
		foreach(ELEMENT want in elems)
		{
			if(want == ELEMENT.ANY || want == e)
			{
				return true;
			}
			if(want == ELEMENT.GEM && ElementUtil.IsGem(e))
			{
				return true;
			}
			if(want == ELEMENT.LOCK && block.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK))
			{
				return true;
			}
		}
		return false;
	}

	private IEnumerable<BlockObject> sortByOrder(List<BlockObject> list, string order)
	{
		switch(order)
		{
		case "top":
			return list.OrderByDescending(b => b.GetY()).ThenBy(b => Random.value);
		case "bottom":
			return list.OrderBy(b => b.GetY()).ThenBy(b => Random.value);
		}
		return list.OrderBy(b => Random.value);
	}

	private bool isNeighbour(BlockObject a, BlockObject b)
	{
		return Mathf.Abs(a.GetX() - b.GetX()) + Mathf.Abs(a.GetY() - b.GetY()) == 1;
	}
}
