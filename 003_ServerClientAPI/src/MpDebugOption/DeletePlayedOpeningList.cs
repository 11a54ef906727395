/*
 * Button that, when clicked, replaces the played and home opening lists in SaveData with empty
 * lists, zeroes the home opening elapsed time, saves, and opens a popup reporting that the save
 * data was updated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MpDebugOption
{
	public class DeletePlayedOpeningList : DebugButtonTemplate
	{
		//使用しているコンポーネント
		[SerializeField] private GameObject popupPrefab;

		//使用しているEvent

		//パラメータ


		//作成した関数グループ
		#region UI Event

		void Start()
		{
			Initialize(() =>
			{
				SaveData.Data.playedOpeningList = new List<int>();
				
				SaveData.Data.homeOpeningList = new List<SCAPI_HomeOpening._SCENARIO_LIST_>();
				SaveData.Data.elTimeHomeOpening = 0;

				//---------
				SaveData.Save();

				GameObject popup = NGUITools.AddChild(gameObject, popupPrefab);
                Animator popupAnime = popup.GetComponent<Animator>();
                popupAnime.SetBool("switch", true);
				PopupParts popupParts = popup.GetComponent<PopupParts>();
				popupParts.SetText(string.Empty, "セーブデータを更新しました。");
                // Button 0 closes the popup by setting switch back to false, the reverse of the
                // true set when it opened.
                popupParts.SetButtonCallback(0, () =>
                {
                    popupAnime.SetBool("switch", false);
                });
			});
		}

		#endregion

	}
}
