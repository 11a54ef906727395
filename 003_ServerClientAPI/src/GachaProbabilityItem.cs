/*
 * Renders one row of the gacha probability list from reusable-cell data. A row is either a rarity
 * header showing a title, or an item row that fills a fixed set of diver slots. UpdateData runs
 * every time the reuse grid binds data to this cell, so each slot is reset before it is filled.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ガチャ確立画面のアイテム
/// </summary>
public class GachaProbabilityItem : UIReuseScrollViewCell
{
	/// <summary>アイテムの親オブジェクト</summary>
	[SerializeField]
	private UIGrid grid;
	/// <summary>エレメント名のオブジェクト</summary>
	[SerializeField]
	private GameObject headerObject;
	[SerializeField]
	private UILabel headerTitle;
	/// <summary>エレメントのダイバーオブジェクト</summary>
	[SerializeField]
	private GameObject itemObject;
	/// <summary>エレメントのダイバーオブジェクト</summary>
	[SerializeField]
	private List<GameObject> diverObjList = new List<GameObject>();

	public override void UpdateData(IReuseCellData CellData)
	{
		GachaProbabilityItemData data = CellData as GachaProbabilityItemData;

		if (data.Header)
		{
			headerObject.SetActive(true);
			itemObject.SetActive(false);
			headerTitle.text = data.title;
		}
		else
		{
			headerObject.SetActive(false);
			itemObject.SetActive(true);
			
			for (int i = 0; i < diverObjList.Count; i++)
			{
				GameObject obj = diverObjList[i];
				obj.SetActive(false);

				// Slots past the data's diver count stay hidden. For example, with five slots and
				// three divers, slots 3 and 4 stay inactive.
				if (i < data.diverList.Count)
				{
					SaveData.DiverInfo diverdata = data.diverList[i];
					obj.SetActive(true);
					var diverIcon = obj.GetComponent<MenuDiverInfo>();
					if (null != diverIcon)
					{
						diverIcon.initWithDiverInfo(diverdata);
						diverIcon.SetProbability(diverdata.probability);
						
						var buttonObj = diverIcon.GetComponent<ButtonObject>();
						if (buttonObj != null)
						{
							// The lambda captures this iteration's diverdata, so each button opens
							// the profile of its own diver, and assigning replaces the handler
							// from the previous binding.
							buttonObj.callBackTap = (n, p) =>
							{
								Menu.MenuSubRoot.OpenProfileGachaProbabilityWithDiverInfo(diverdata);
							};
						}
						TweenScale.Begin(obj, 0.2f, new Vector3(1f, 1f, 1f));
					}
				}
			}
		}
	}
}
