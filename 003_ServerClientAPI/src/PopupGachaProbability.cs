/*
 * Shows the gacha probability popup. SetupGachaPopup clears the window, requests probability data
 * for a gacha ID and, on success, opens the normal tab. Each tab or rarity button runs SortList,
 * which does the following: it refreshes tab visibility and per-rarity percentage labels, rebuilds
 * diverList from the normal or special data set, sorts and optionally filters it, and sends its
 * IDs to the side profile scroller. MakeDiverList then fills the reuse grid with a header row per
 * rarity, followed by rows of up to five divers. isSpecial picks the data set, and currentRarity
 * tracks the highlighted rarity button.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class PopupGachaProbability : MonoBehaviour
{
	/// <summary>汎用セルプレハブ.</summary>
	[SerializeField]
	private GameObject prefabCellItem;

	/// <summary>
	/// タブ一覧TABLE
	/// </summary>
	[SerializeField]
	private UITable tabTable;

	/// <summary>
	/// タブ通常ボタン
	/// </summary>
	[SerializeField]
	private GameObject tabNormal;

	/// <summary>
	/// タブ特殊ボタン
	/// </summary>
	[SerializeField]
	private GameObject tabSpecial;

	/// <summary>
	/// タブ一覧リスト
	/// </summary>
	[SerializeField]
	private List<GameObject> tabList = new List<GameObject>();


	/// <summary>
	/// レアリティボタン登録TABLE
	/// </summary>
	[SerializeField]
	private UITable rarityTable;

	/// <summary>
	/// 確率表示ラベルリスト-ダイバー
	/// </summary>
	[SerializeField]
	private List<UILabel> probabilityList = new List<UILabel>();


	/// <summary>
	/// グリッド
	/// </summary>
	[SerializeField]
	private UIReuseGrid grid;

	/// <summary>
	/// スクロールビュー
	/// </summary>
	[SerializeField]
	private UIReuseScrollView scrollview;

	/// <summary>
	/// スクロールバー
	/// </summary>
	[SerializeField]
	private GameObject scrollbar;


	/// <summary>
	/// ダイバー表示データリスト
	/// </summary>
	private List<DIVER_DATA> diverList = new List<DIVER_DATA>();

	/// <summary>
	/// Set on the first list build, so the one-time grid and clip layout in MakeDiverList runs once
	/// after each InitWindow.
	/// </summary>
	private bool bInit;
	private bool isSpecial;
	private int currentRarity = 0;

	public void SetupGachaPopup(int gachaId)
	{
		InitWindow();

		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GACHA_POPUP_PROBABILITY, gachaId);

		// APIデータを取得
		SCAPI_Base api = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.GACHA_POPUP_PROBABILITY];
		// The success handler runs once the data arrives and starts the list build.
		api.OnSuccess = () =>
		{
			StartCoroutine(SetupDiverList());
		};
	}

	private void InitWindow()
	{
		tabList.ForEach(x => x.SetActive(false));
		// Hides every rarity label's parent and fades both tab highlights out instantly.
		probabilityList.ForEach(x => x.transform.parent.gameObject.SetActive(false));
		TweenAlpha.Begin(tabNormal, 0, 0);
		TweenAlpha.Begin(tabSpecial, 0, 0);

		RemoveData();

		bInit = false;
		currentRarity = 0;
	}

	public void RemoveData()
	{
		ResetProbability();
		// Stops any running SortList or MakeDiverList, so they cannot add rows to the grid after
		// it is emptied.
		StopAllCoroutines();
		grid.RemoveCellAll();
		grid.InitData(null);
	}

	/// <summary>
	/// 確立表示
	/// </summary>
	private void SetProbability()
	{
		int cnt = 0;

		for (int i = 0; i < probabilityList.Count; i++)
		{
			UILabel item = probabilityList[i];
			GameObject parent = item.transform.parent.gameObject;
			parent.SetActive(false);
			parent.transform.localScale = Vector3.one;

			// Label i shows the i-th rarity probability string from the chosen data set; a value
			// of exactly "0" leaves it hidden.
			string probability = isSpecial ?
				SCAPI_GachaProbabilityList.Data.PROBABILITY_SP.GetItem(i) :
				SCAPI_GachaProbabilityList.Data.PROBABILITY.GetItem(i);

			if(probability != "0")
			{
				parent.SetActive(true);
				item.text = string.Format("{0}%", probability);
				cnt ++;
			}
		}

		// 7件あったらはみ出るのでスケールを小さくして調整
		float f = 6 > cnt ? 1f : (6 < cnt ? 0.8f : 0.9f);
		// Fewer than 6 visible labels keep scale 1, exactly 6 use 0.9, and more use 0.8.
		rarityTable.transform.localScale = new Vector3(f, f, f);
		rarityTable.Reposition();
	}

	/// <summary>
	/// 確立表示を初期化
	/// </summary>
	private void ResetProbability()
	{
		probabilityList.ForEach(x => x.text = string.Empty);
	}

	/// <summary>
	/// ダイバーの一覧を設定
	/// </summary>
	IEnumerator SetupDiverList()
	{
		yield return new WaitForSeconds(0.2f);

		OnButtonTabNormal();

		yield return null;
	}

	/// <summary>
	/// ダイバーリストを整理
	/// </summary>
	public IEnumerator MakeDiverList(int rarity)
	{
		// Holds rarity values 6 down to 0. The stable OrderByDescending moves rarity-1 to the
		// front, so rarity 3 gives 2,6,5,4,3,1,0, while 7 (all) leaves the order unchanged.
		List<int> rarityList = new List<int>(){6, 5, 4, 3, 2, 1, 0};

		// 訂正で追加
		rarityList =  rarityList.OrderByDescending(x => (x == (rarity - 1))).ToList();

		int index = 0;
		foreach (int cnt in rarityList)
		{
			List<DIVER_DATA> subList = diverList.Where(x => x.diver_rarity == cnt).ToList();
			if (subList.Count > 0)
			{
				GachaProbabilityItemData data = new GachaProbabilityItemData();
				data.Header = true;
				data.Index = index++;
				// The title has one star more than the rarity value, so rarity 4 gives five stars.
				data.title = new string('★', (cnt + 1));
				grid.AddItem(data, false);
			}

			while (subList.Count > 0)
			{
				GachaProbabilityItemData data = new GachaProbabilityItemData();
				// Rows hold up to five divers each; for example, 12 divers make rows of 5, 5 and
				// 2.
				List<DIVER_DATA> tmpList = subList.Take(5).ToList();

				data.MakeDiverList(tmpList);

				if (0 < data.diverList.Count)
				{
					subList = subList.Except(tmpList).ToList();
				}

				data.Header = false;
				data.Index = index++;
				grid.AddItem(data, false);
			}

			// Yields once per rarity to spread grid building over frames.
			yield return null;
		}

		grid.UpdateAllCellData();

		// The first build sets a fixed grid position and, one frame after resetting, the scroll
		// offset and clip region. Later builds only reset the scroll position.
		if (false == bInit)
		{
			bInit = true;
			grid.transform.localPosition = new Vector3(-205, -10f, 0);
			scrollview.ResetPosition();
			yield return null;

			scrollview.transform.localPosition = new Vector3(0, 60, 0);
			scrollview.panel.baseClipRegion = new Vector4(scrollview.panel.baseClipRegion.x, -60f, scrollview.panel.baseClipRegion.z, 500f);
		}
		else
		{
			scrollview.ResetPosition();
		}

		yield return null;
	}

	/// <summary>
	/// ダイバーが存在しない場合の対応
	/// </summary>
	public void ShowNoList()
	{

	}

	/// <summary>
	/// 並び替え
	/// </summary>
	/// <param name="rarity"></param>
	private IEnumerator SortList(int rarity, bool all = false)
	{
		SetTab();

		SetProbability();

		if (all)
		{
			currentRarity = 0;
		}
		else if (0 < rarity && currentRarity != rarity)
		{
			// A new rarity enlarges its label to 1.2. Pressing the current rarity again falls to
			// the else branch, which restores the scale and shows all rarities.
			currentRarity = rarity;
			probabilityList[Mathf.Min(rarity - 1)].transform.parent.localScale = new Vector3(1.2f, 1.2f, 1.2f);
		}
		else
		{
			currentRarity = 0;
			probabilityList[Mathf.Min(rarity - 1)].transform.parent.localScale = Vector3.one;
			all = true;
		}

		yield return null;

		// The grid is cleared only when it holds data.
		if (0 < grid.MaxCellData)
		{
			grid.ClearItem(false);
			grid.RemoveCellAll();
			grid.InitData(null);
		}

		yield return null;

		diverList.Clear();
		yield return null;

		diverList = isSpecial ? SCAPI_GachaProbabilityList.Data.DIVERS_DATA_SP :
		                        SCAPI_GachaProbabilityList.Data.DIVERS_DATA;

		if (!all)
		{
			// Keeps divers whose diver_max_rarity is one below the button number; button 3 keeps
			// 2.
			diverList = diverList.Where(x => x.diver_max_rarity == (rarity - 1)).ToList();
		}

		// LINQ OrderBy is stable and each later key becomes primary. The result is sorted by
		// rarity descending, then attribution (0 ranks as 4, 4 as 5, other values as themselves),
		// then probability descending, then ID descending. float.Parse throws on an unparsable
		// probability.
		diverList = diverList.OrderByDescending(x => x.diver_id)
				.OrderByDescending(x => float.Parse(x.diver_probability))
				.OrderBy(x => x.diver_attribution == 4 ? 5 : (x.diver_attribution == 0 ? 4 : x.diver_attribution))
				.OrderByDescending(x => x.diver_rarity).ToList();
		yield return null;

		UpdateDiverProfileScroller();
		yield return null;

		if (!diverList.IsNullOrEmpty())
		{
			// Show-all passes 7, so rarity 6 heads the list.
			StartCoroutine(MakeDiverList(all ? 7 : rarity));
		}

		yield return null;
	}

	/// <summary>
	/// タブをセット
	/// </summary>
	private void SetTab()
	{
		if (null != tabList[0])
		{
			// Each tab is shown only when its data set has entries.
			tabList[0].SetActive(!SCAPI_GachaProbabilityList.Data.DIVERS_DATA.IsNullOrEmpty());
		}

		if (null != tabList[1])
		{
			tabList[1].SetActive(!SCAPI_GachaProbabilityList.Data.DIVERS_DATA_SP.IsNullOrEmpty());
		}

		tabTable.Reposition();
	}

	/// <summary>
	/// ダイバー確率ページのプロフィールをセットアップ
	/// </summary>
	private void UpdateDiverProfileScroller()
	{
		// The scroller is found by scene path; if it is missing, this update is skipped.
		GameObject go = GameObject.Find("menu_sub_root/scroll_side");
		if (null != go)
		{
			DiverProfileScroller script = go.GetComponent<DiverProfileScroller>();

			// ダイバー表示データからリストを整理
			List<int> indexlist = new List<int>();
			if (!diverList.IsNullOrEmpty())
			{
				// IDs are passed in diverList's sorted order.
				diverList.ForEach(x => indexlist.Add(x.diver_id));
				script.CreateList(indexlist, null);

				// ガチャ確率は「確率>ランク>属性」で並んでるから左右矢印のボタン有効にできない
				script.IsSpecialForGachaProbability = isSpecial;
			}
		}
	}

	// ボタンのイベント

	public void OnButtonTabNormal()
	{
		isSpecial = false;
		TweenAlpha.Begin(tabNormal, 0.1f, 1);
		TweenAlpha.Begin(tabSpecial, 0.1f, 0);
		// Switching tabs always shows all rarities of the selected data set.
		StartCoroutine(SortList(0, true));
	}

	public void OnButtonTabSpecial()
	{
		isSpecial = true;
		TweenAlpha.Begin(tabNormal, 0.1f, 0);
		TweenAlpha.Begin(tabSpecial, 0.1f, 1);
		StartCoroutine(SortList(0, true));
	}

	public void OnButtonRarity1()
	{
		StartCoroutine(SortList(1));
	}

	public void OnButtonRarity2()
	{
		StartCoroutine(SortList(2));
	}

	public void OnButtonRarity3()
	{
		StartCoroutine(SortList(3));
	}

	public void OnButtonRarity4()
	{
		StartCoroutine(SortList(4));
	}

	public void OnButtonRarity5()
	{
		StartCoroutine(SortList(5));
	}

	public void OnButtonRarity6()
	{
		StartCoroutine(SortList(6));
	}

	public void OnButtonRarity7()
	{
		StartCoroutine(SortList(7));
	}
}
