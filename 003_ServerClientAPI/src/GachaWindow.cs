/*
 * Builds a horizontally paged gacha list. setGachaInfo drops entries whose play limit is used up.
 * initItems then reuses or creates one grid child per remaining entry at 640-unit spacing and
 * destroys leftovers, and initSubPanel wires page control, arrows and centering a few frames
 * later. Page state lives in pageTempCount: onScrollFinished syncs it from the centered child
 * after a drag, ArrowsClick and ScrollMoveDoing change it for arrow presses, and ResetScrollPos
 * snaps the panel to that page. When a global web ID is set, the page of the matching item is
 * centered when the window opens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GachaWindow : MonoBehaviour
{
	/// <summary>
	/// アイテム.
	/// </summary>
	[SerializeField]
	private GameObject _gachaItem;

	/// <summary>
	/// スクロールビュー.
	/// </summary>
	[SerializeField]
	private UIScrollView _scrollView;

	/// <summary>
	/// グリッド.
	/// </summary>
	[SerializeField]
	private UIGrid _objGrid;

	/// <summary>
	/// ページ数.
	/// </summary>
	[SerializeField]
	private GachaPageControl _pageControl;

	/// <summary>
	/// 矢印.
	/// </summary>
	[SerializeField]
	private GachaArrow _arrows;

	/// <summary>
	/// セルの横幅.
	/// </summary>
	private static readonly int pWidth = 640;

	/// <summary>
	/// アイテムウィンドウ初期化.
	/// </summary>
	private void Start()
	{
		// checkItemCount and hideGameObject read gRoot without a null check, so they rely on Start
		// having set it first.
		gRoot = this.gameObject.transform.parent.GetComponent<GachaRoot>();
	}

	/// <summary>
	/// ページ遷移前のページ番号
	/// </summary>
	private int _curPage = -1;

	/// <summary>
	/// Items actually shown, in page order; their indices are the page numbers used by
	/// onScrollFinished, checkScheme and ResetScrollPos.
	/// </summary>
	private List<GameObject> listItems = new List<GameObject>();

	/// <summary>
	/// ガチャ配列
	/// </summary>
	public List<GachaRoot.GachaInfo> listGachaInfo = new List<GachaRoot.GachaInfo>();

	public void initItems()
	{
		listItems.Clear();

		int cnt = 0;
		ServerClientAPI.ResponseData.GachaData data;

		for (int i = 0; i < listGachaInfo.Count; i++)
		{
			data = listGachaInfo[i].data;
			// Entries with gacha_type 6, zero user_ticket_amount and gacha_ticket_view_type 0 take
			// no grid slot, so cnt and listItems indices can differ from listGachaInfo indices.
			if (data.gacha_type == 6 && data.user_ticket_amount == 0 &&
			    data.gacha_ticket_view_type == 0)
			{
				continue;
			}

			GameObject obj = null;

			// Existing grid children are reused in order before new ones are instantiated. A new
			// child at slot cnt is placed at x = cnt * 640, so the third item lands at 1280.
			if (cnt < _objGrid.transform.childCount)
			{
				obj = _objGrid.transform.GetChild(cnt).gameObject;
			}
			else
			{
				obj = NGUITools.AddChild(_objGrid.gameObject, _gachaItem);
				obj.transform.localPosition = new Vector2(cnt * pWidth, 0);
			}

			if (null != obj)
			{
				listItems.Add(obj);
				cnt++;

				var item = obj.GetComponent<GachaItem>();

				item.Initialize(listGachaInfo[i]);
			}
		}

		// When an earlier call left more children than are needed now, those past listItems.Count
		// are destroyed immediately, so the grid repositions with the right child count.
		if (_objGrid.transform.childCount > listItems.Count)
		{
			GachaItem[] _items = _objGrid.transform.GetComponentsInChildren<GachaItem>();
			UIWrapContent wrap = _objGrid.GetComponent<UIWrapContent>();
			for (int i = listItems.Count; i < _items.Length; i++)
			{
				//下部に存在するゴミアイテムを安全に削除する為にDestroyImmediateを使用

				NGUITools.DestroyImmediate(_items[i].gameObject);
				wrap.SortBasedOnScrollMovement();
				onScrollFinished();
			}
			_objGrid.repositionNow = true;
		}

		//ガチャが１件でも左右矢印を消す
		if (1 == listGachaInfo.Count)
		{
			// This tests listGachaInfo, not listItems, so the arrows are hidden for a single entry
			// even if that entry was skipped above.
			_arrows.gameObject.SetActive(false);
		}

		checkItemCount();
	}

	/// <summary>
	/// ノーリスト
	/// </summary>
	[SerializeField]
	private GameObject _noList;

	/// <summary>
	/// アイテム数をチェックし、ノーリスト表示＆ガチャウィンドウボタンのバッジを更新する
	/// </summary>
	public void checkItemCount()
	{
		// An empty listItems shows the no-list object. On the ticket tab, the badge shows only
		// when at least one item exists.
		bool noList = (listItems.Count == 0) ? true : false;
		_noList.SetActive(noList);

		if (gameObject == gRoot.tabTicket)
		{
			gRoot.setTicketTabBadge(!noList);
		}
	}

	/// <summary>
	/// ScrollViewの移動が終了した
	/// </summary>
	public void onScrollFinished()
	{
		// Stays at page 0 when there is no centering component or nothing is centered yet.
		int iPage = 0;

		if(_scrollView.centerOnChild != null && _scrollView.centerOnChild.centeredObject != null)
		{
			for(int i=0; i<listItems.Count; i++)
			{
				if(_scrollView.centerOnChild.centeredObject == listItems[i])
				{
					iPage = i;
					break;
				}
			}
		}
		_pageControl.setPage(iPage);
		_arrows.setPage(iPage);
		pageTempCount = iPage;
		if(iPage != -1)
			ResetScrollPos();
	}

	/// <summary>
	/// ガチャ残数量を確認して表示対象外にする
	/// </summary>
	/// <param name="root"></param>
	/// <param name="data"></param>
	private bool CheckRemain(GachaRoot root, ServerClientAPI.ResponseData.GachaData data)
	{
		bool disp = true;
		// Outside the tutorial, a positive play limit is reduced by the single plays and by the
		// product of gacha_play_count_multiple and gachaPlayCountMultiple. For example, limit 10,
		// 4 single plays and a product of 6 leave 0, which hides the entry. A limit of 0 or less
		// keeps the entry.
		if (false == root.isTutorial() && data.gacha_play_limit_count > 0)
		{
			int remain = data.gacha_play_limit_count - data.gachaPlayCountOnce -
			             (data.gacha_play_count_multiple * data.gachaPlayCountMultiple);
			disp = (0 >= remain) ? false : true;
		}
		return disp;
	}

	/// <summary>
	/// ガチャ情報を設定
	/// </summary>
	/// <param name="list"></param>
	public void setGachaInfo(List<GachaRoot.GachaInfo> list)
	{
		// The caller's list is stored by reference, so the removals below also change the caller's
		// list.
		listGachaInfo = list;

//サブPanel
		GachaRoot root = GameObject.Find("menu_gacha_root(Clone)").GetComponent<GachaRoot>();
		if (null != root)
		{
			for (int i = 0; i < listGachaInfo.Count; i++)
			{
				ServerClientAPI.ResponseData.GachaData data = listGachaInfo[i].data;
				// The i-- offsets the shift from RemoveAt, so the element that moves into index i
				// is still checked.
				if (false == CheckRemain(root, data))
				{
					listGachaInfo.RemoveAt(i);
					i--;
				}
			}
		}

		if (0 < listGachaInfo.Count)
		{
			initItems();

			if (false == string.IsNullOrEmpty(SingletonMonoBehaviour<GlobalParamObject>.Instance.gachaWebID))
			{
				// checkScheme scans listItems, so it must run after initItems. A found page is
				// kept in _curPage for initSubPanel to center on.
				_curPage = checkScheme();
				setSchemePage();
			}

			StartCoroutine(initSubPanel());
		}
		else
		{
			// With nothing to show, the scroll panel is made visible here directly, because
			// initSubPanel, which would otherwise do it, is not started.
			transform.Find("pos/scroll_offset/scroll").GetComponent<UIPanel>().alpha = 1;
			_noList.SetActive(true);
			_arrows.gameObject.SetActive(false);
		}
	}

	IEnumerator initSubPanel()
	{
		// Waits one frame so newly added children exist before any layout work.
		yield return null;

		// For a web-ID page, items are hidden while the view centers on that page. Then the
		// connection popup opened in setSchemePage is hidden and the items are shown again.
		if (0 <= _curPage)
		{
			hideGameObject();
			yield return new WaitForSeconds(0.3f);

			// Clamps to the last item; for example, page 5 with 3 items becomes 2.
			_curPage = Mathf.Min(_curPage, listItems.Count-1);
			_scrollView.centerOnChild.CenterOn(listItems[_curPage].transform);
			_curPage = -1;
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
			yield return null;

			showGameObject();
			yield return null;
		}

		int iMAXPage = _pageControl.initWithParents(_objGrid.gameObject);
		_arrows.initWithPages(iMAXPage);
		yield return null;
		onScrollFinished();
		yield return null;

		_objGrid.repositionNow = true;

		var wrap = _objGrid.GetComponent<UIWrapContent>();
		wrap.SortBasedOnScrollMovement();

		var centerOnChild = _objGrid.GetComponent<UICenterOnChild>();
		// From here on, every centering finish runs onScrollFinished, keeping the page control and
		// arrows in step with drags.
		centerOnChild.onFinished = onScrollFinished;
		yield return null;
		// The panel becomes visible only after page control, arrows and positions are set.
		transform.Find("pos/scroll_offset/scroll").GetComponent<UIPanel>().alpha = 1;
	}

	/// <summary>
	/// ウィンドウ表示開始.
	/// </summary>
	public void showWindow()
	{
		// The start trigger fires only while the pos child is inactive, so repeated calls do
		// nothing. hideWindow mirrors this for the end trigger.
		if (false == gameObject.transform.Find("pos").gameObject.activeSelf)
		{
			MenuUtil.SetTrigger(gameObject, null, "start");
			StartCoroutine(updateTable());
		}
	}

	/// <summary>
	/// ウィンドウ消去開始.
	/// </summary>
	public void hideWindow()
	{
		if (gameObject.transform.Find("pos").gameObject.activeSelf)
		{
			MenuUtil.SetTrigger(gameObject, null, "end");
		}
	}

	public void hideWindowWithNoAnimation()
	{
		if(gameObject.transform.Find("pos").gameObject.activeSelf)
		{
			// Deactivates pos before firing the end trigger, so the content is hidden at once
			// whatever the trigger plays.
			gameObject.transform.Find("pos").gameObject.SetActive(false);
			MenuUtil.SetTrigger(gameObject, null, "end");
		}
	}

	/// <summary>
	/// リストの更新
	/// </summary>
	IEnumerator updateTable()
	{
		// Waits 0.2 s, then resets the scroll position and syncs the page indicators to the reset
		// view.
		yield return new WaitForSeconds(0.2f);
		_scrollView.ResetPosition();
		onScrollFinished();
		yield return null;
	}

	/// <summary>
	/// schemeチェック
	/// </summary>
	private int checkScheme()
	{
		// Returns the position of the first item whose name contains gachaWebID, counting only
		// active items, or -1 when none match. For example, with A (inactive), B and C where C
		// matches, it returns 1.
		if (listItems.Count > 0)
		{
			int cnt = 0;
			for (int i = 0; i < listItems.Count; i++) {
				if (!listItems [i].activeSelf) {
					continue;
				}
				string name = listItems [i].name;

				if (name.Contains (SingletonMonoBehaviour<GlobalParamObject>.Instance.gachaWebID))
				{
					return cnt;
				}
				cnt++;
			}
		}

		return -1;
	}

	/// <summary>
	/// schemeからページャを表示
	/// </summary>
	private void setSchemePage()
	{
		// On a match, this window's tab is selected and shown, and the ID is cleared so it applies
		// only once. With no match on the normal tab, the rare tab is opened instead.
		if (0 <= _curPage)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
			if (null != gRoot)
			{
				gRoot.changeTab(gameObject);
			}
			showWindow();
			SingletonMonoBehaviour<GlobalParamObject>.Instance.gachaWebID = null;
		}
		else if (null != gRoot && gameObject == gRoot.tabNormal)
		{
			gRoot.changeTab(gRoot.tabRare);
			gRoot.tabRare.SendMessage("showWindow");
		}

	}

	/// <summary>
	/// アイテムの非表示
	/// </summary>
	private void hideGameObject()
	{
		// Items on the ticket tab are never hidden, although showGameObject still calls showItems
		// on them.
		if (gameObject == gRoot.tabTicket)
		{
			return;
		}

		for (int i = 0; i < listItems.Count; i++)
		{
			GachaItem item = listItems[i].GetComponent<GachaItem>();
			if (null != item)
			{
				item.hideItems();
			}
		}

	}

	/// <summary>
	/// アイテムの表示
	/// </summary>
	private void showGameObject()
	{
		for (int i = 0; i < listItems.Count; i++)
		{
			GachaItem item = listItems[i].GetComponent<GachaItem>();
			if (null != item)
			{
				item.showItems();
			}
			_objGrid.repositionNow = true;
		}
	}

	/// <summary>
	/// スクロールの状態
	/// </summary>
	public enum ScrollMoveState
	{
		ready,  // 操作可能
		move    // 移動中
	}

	/// <summary>
	/// スクロールの状態
	/// </summary>
	private ScrollMoveState scrollMoveState = ScrollMoveState.ready;

	/// <summary>
	/// ガチャ画面プレハブインスタンス
	/// </summary>
	private GachaRoot gRoot;

	/// <summary>
	/// ページ数用
	/// </summary>
	private int pageTempCount = 0;

	/// <summary>
	/// 左右矢印押した
	/// </summary>
	/// <param name="go"> </param>
	public void ArrowsClick(GameObject go)
	{
		// Ignored while an arrow move, a drag or a spring is running, so pageTempCount only
		// changes when the view is at rest.
		if (scrollMoveState == ScrollMoveState.move)
		{ 
			return;
		}

		// 画面が動いているならスルー
		SpringPanel sp = _scrollView.GetComponent<SpringPanel>();
		if (_scrollView.isDragging || sp != null && sp.enabled) 
		{
			return;
		}
		scrollMoveState = ScrollMoveState.move;

		bool right = false;
		// 左矢印
		if (go.name == "left")
		{
			// pageTempCount may reach -1 or go past the last page here; PageReset wraps it once
			// the move ends.
			pageTempCount--;
		}
		// 右矢印
		else if (go.name == "right")
		{
			pageTempCount++;

			right = true;
		}

		StartCoroutine(ScrollMoveDoing(right));
	}

	/// <summary>
	/// ページ移動中
	/// </summary>
	/// <param name="right">右に移動？</param>
	/// <returns>The move doing.</returns>
	IEnumerator ScrollMoveDoing(bool right)
	{
		// 移動すべきPositionの値
		int targetValue = pageTempCount * -pWidth;
		// スピード
		float speed = 50f;
		// The target x is pageTempCount * -640, so page 2 targets -1280. Moving right shifts the
		// panel 50 units left per frame, and the clip offset moves the opposite way so the visible
		// window stays in place.
		if (right)
		{
			speed *= -1;
		}

		bool breakOn = false;

		SpringPanel springPanel = _scrollView.GetComponent<SpringPanel>();
		while (true)
		{
			// A drag or spring during the move stops it and leaves the page state for
			// onScrollFinished to sync.
			if ( _scrollView.isDragging || (springPanel != null && springPanel.enabled)) 
			{
				// ボタン連打対策
				// 移動中にドラッグされたりしたらwhileを抜けて途中で止める
				breakOn = true;
				break;
			}
		
			Vector3 pos = _scrollView.transform.localPosition;
			pos.x += speed;
			_scrollView.transform.localPosition = pos;
			Vector3 v = _scrollView.panel.clipOffset;
			v.x -= speed;
			_scrollView.panel.clipOffset = v;

			// The loop stops at the first step past the target, so the panel can overshoot by up
			// to 50 units until ResetScrollPos snaps it.
			if (right && pos.x < targetValue)
			{
				break;
			}
			else if (right == false && pos.x > targetValue)
			{
				break;
			}

			yield return null;
		}

		if (breakOn == false)
		{
			// After wrapping, the page is clamped to the last index and pushed to both indicators.
			PageReset();

			int page = pageTempCount;
			page = Mathf.Min(page, listItems.Count-1);
			_curPage = page;

			_pageControl.setPage(_curPage);
			_arrows.setPage(_curPage);

			ResetScrollPos();
		}

		scrollMoveState = ScrollMoveState.ready;
	}

	/// <summary>
	/// ページのリセット
	/// </summary>
	private void PageReset()
	{
		// 限界まで移動していたら繰り返されて連続移動にする
		if (pageTempCount >= listItems.Count)
		{
			// Past the end wraps by modulo, so 5 with 5 items becomes 0; below zero jumps to the
			// last page.
			pageTempCount = pageTempCount % listItems.Count;
		}
		else if (pageTempCount < 0)
		{
			pageTempCount = listItems.Count - 1;
		}
	}

	/// <summary>
	/// スクロールPositionのリセット
	/// </summary>
	private void ResetScrollPos()
	{
		// A clip offset of +page*640 with a position of -page*640 shows that page; page 3 gives an
		// offset of 1920 and x -1920.
		Vector2 vStart = new Vector2(pageTempCount * pWidth, 0);
		Vector3 vEnd = new Vector3(-(pageTempCount * pWidth), 0, 0);
		_scrollView.panel.clipOffset = vStart;
		_scrollView.transform.localPosition = vEnd;

		if (_scrollView.centerOnChild != null && _scrollView.centerOnChild.centeredObject != null)
		{
			GameObject center = _scrollView.centerOnChild.centeredObject;
			// If the centered child is not where the current page expects, every item is placed
			// again at i*640 in listItems order, as initItems laid them out.
			if (center.transform.localPosition.x != pageTempCount * pWidth)
			{
				for (int i = 0; i < listItems.Count; i++)
				{
					if (listItems[i])
					{
						Vector3 pos = listItems[i].transform.localPosition;
						pos.x = i * pWidth;
						listItems[i].transform.localPosition =  pos;
					}
				}
			}
		}
	}

	/// <summary>
	/// UIScrollView取得
	/// </summary>
	/// <returns></returns>
	public UIScrollView GetUIScrollView()
	{
		return _scrollView;
	}

	/// <summary>
	/// 左右矢印のオン/オフ
	/// </summary>
	/// <param name="isActive"></param>
	public void SetActiveArrows(bool isActive)
	{
		_arrows.gameObject.SetActive(isActive);
	}

}
