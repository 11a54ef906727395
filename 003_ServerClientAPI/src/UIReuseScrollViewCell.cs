using UnityEngine;

/// <summary>
/// A row of a reusing list. The UIReuseGrid moves the few rows it has to the rows in view and hands
/// each the data of its row through UpdateData. A row of the diver and custom skill lists
/// (CellItemData) is a header or up to as many icons as ItemsList holds, each a PresetDiver given
/// the page the row belongs to.
/// </summary>
public class UIReuseScrollViewCell : MonoBehaviour
{
	[SerializeField]
	private CellItemPrefabData cellItem = new CellItemPrefabData();

	public virtual void UpdateData(IReuseCellData CellData)
	{
		CellItemData data = CellData as CellItemData;
		if (data == null)
		{
			return;
		}
		cellItem.HeaderObject.SetActive(data.Header);
		cellItem.ItemObject.SetActive(!data.Header);
		if (data.Header)
		{
			cellItem.HeaderTitle.text = data.title;
			return;
		}
		// Every icon past the row's data is hidden, so a reused row keeps none of its last icons.
		for (int i = 0; i < cellItem.ItemsList.Length; i++)
		{
			PresetDiver item = cellItem.ItemsList[i];
			bool diver = i < data.diverDataList.Count;
			bool csItem = !diver && i < data.csItemDataList.Count;
			item.gameObject.SetActive(diver || csItem);
			if (diver)
			{
				data.diverDataList[i].curPage = data.curPage;
				item.UpdateDiverData(data.diverDataList[i]);
			}
			else if (csItem)
			{
				data.csItemDataList[i].curPage = data.curPage;
				item.UpdateCSItemData(data.csItemDataList[i]);
			}
		}
	}
}
