/*
 * Button that toggles a content area and, the first time it becomes visible, fills a grid with one
 * cloned label per entry of SaveData's patch file list.
 */
using UnityEngine;

namespace MpDebugOption
{
	public class DownloadedPatchList : DebugButtonTemplate
	{
		//使用しているコンポーネント
		[SerializeField] private GameObject contentArea;
		[SerializeField] private UIGrid uiGrid;
		[SerializeField] private UILabel baseLabel;

		//使用しているEvent

		//パラメータ
		bool once;
        
		//作成した関数グループ
		#region UI Event

		void Start()
		{
			Initialize(() =>
			{
				contentArea.SetActive(!contentArea.activeSelf);

				if (!once && contentArea.activeSelf)
				{
					foreach (var patch in SaveData.Data.patchFileList)
					{
						var label = NGUITools.AddChild(uiGrid.gameObject, baseLabel.gameObject).GetComponent<UILabel>();
						label.gameObject.SetActive(true);

                        label.text = patch;
					}
					// once stops later openings from adding the same labels again.
					once = true;
					uiGrid.Reposition();
				}
			});
		}
		#endregion
	}
}
