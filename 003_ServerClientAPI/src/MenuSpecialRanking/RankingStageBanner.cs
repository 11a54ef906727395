/*
 * Fills the parts of a ranking stage banner: the banner texture, the ranking type icon, the AP
 * cost and remaining time labels, the conditions button, bonus icons and the key lock. Each setter
 * works on its own serialized references, and callers invoke only the ones they need, in any
 * order. Bonus icons are instantiated from prefabs into a shared grid, which is repositioned after
 * each addition.
 */
using UnityEngine;
using System.Linq;

namespace MenuSpecialRanking
{
	public class RankingStageBanner : MonoBehaviour
	{
		[SerializeField] GameObject banner;
		[SerializeField] GameObject rankingTyepIcon;
		[SerializeField] GameObject remainingTime;
		[SerializeField] GameObject apCost;
		[SerializeField] ButtonObject buttonConditions;

		[SerializeField] UIGrid		iconArea;
		[SerializeField] GameObject prefabAPDown;
		[SerializeField] GameObject prefabCoinUp;
		[SerializeField] GameObject prefabExpUp;
		[SerializeField] GameObject prefabRewardUp;
		[SerializeField] GameObject prefabDropUp;
        [SerializeField] GameObject KeyLockObj;
        [SerializeField] UIWidget   KeyLockIconWidget;

		public void SetBannerImage(string url)
		{
			// A null or empty URL loads nothing and leaves the current texture in place.
			if (!string.IsNullOrEmpty(url))
			{
				SingletonMonoBehaviour<WebFileManager>.Instance.Texture(banner, null, url, WebFileManager.TYPE.BANNER);
			}
		}

		/// <summary>
		/// ランキング種別のアイコンを設定する
		/// </summary>
		/// <param name="rankingType">ランキング種別</param>
		/// <param name="attribute">属性ランキングの属性</param>
		public void SetRankingTypeIcon(int rankingType, int attribute = 0)
		{
			string element = string.Empty;

			// Type 1 gives "atb_icon_128_e", and type 2 appends the element suffix derived from
			// attribute. Any other type leaves the suffix empty, giving "atb_icon_128_".
			switch (rankingType)
			{
				case 1:
					element = "e";
					break;

				case 2:
					var attb = ElementUtil.Element(attribute);
					element = ElementUtil.Suffix(attb);
					break;
			}

			var spriteName = string.Format("atb_icon_128_{0}", element);
			MenuUtil.SpriteName(rankingTyepIcon, null, spriteName);
		}

		/// <summary>
		/// ランキング挑戦に必要なAPを設定する
		/// </summary>
		public void SetAP(int cost)
		{
			// The "ss_cost_ap" message is used as a format string with the cost in its first slot.
			var strCost = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_cost_ap");
			MenuUtil.LabelText(apCost, null, string.Format(strCost, cost));
		}

		/// <summary>
		/// ランキング挑戦可能な残り時間を設定する
		/// </summary>
		public void SetRemainingTime(long ranking_end_at)
		{
			// Once the end time has passed, the label is hidden; otherwise it shows the server
			// client's end-time text.
			if (SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(ranking_end_at))
			{
				MenuUtil.Active(remainingTime, null, false);
			}
			else
			{
				var strTime = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeString(ranking_end_at);
				MenuUtil.LabelText(remainingTime, null, strTime);
			}
		}

		public void TextApCostActive(bool isActive)
		{
			// Toggles the label's parent, so the whole group containing the label is shown or
			// hidden.
			apCost.transform.parent.gameObject.SetActive(isActive);
		}

		public void TextReminingTimeActive(bool isActive)
		{
			remainingTime.transform.parent.gameObject.SetActive(isActive);
		}

		public void SetConditionsButtonEvent(System.Action action)
		{
			// The given action is captured and run on each tap of the conditions button.
			buttonConditions.callBack = (_, __) =>
			{
				action.Exec();
			};
		}
		/// <summary>
		/// 挑戦条件表示ボタンを非表示にする
		/// </summary>
		public void HideConditionButton()
		{
			buttonConditions.gameObject.SetActive(false);
		}

		GameObject AddIcon(GameObject icon)
		{
			// Every call adds a new child, so icons accumulate across calls; nothing here removes
			// them.
			var obj = NGUITools.AddChild(iconArea.gameObject, icon);
			// 裏から表に反転させる
			obj.transform.localRotation = new Quaternion(0f, 180f, 0f, 0f);
			iconArea.Reposition();
			return obj;
		}
		
		public void AddApDownIcon( int number )
		{
			var obj = AddIcon(prefabAPDown);
			// AP reduction uses the "percent" format, while coin and exp use "scale"; number fills
			// the first slot.
			var str_format = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "percent");
			MenuUtil.LabelText(obj, "value", string.Format(str_format, number));
		}
		public void AddCoinUpIcon( int number )
		{
			var obj = AddIcon(prefabCoinUp);
			var str_format = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "scale");
			MenuUtil.LabelText(obj, "value", string.Format(str_format, number));
		}
		public void AddExpUpIcon( int number )
		{
			var obj = AddIcon(prefabExpUp);
			var str_format = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "scale");
			MenuUtil.LabelText(obj, "value", string.Format(str_format, number));
		}
		public void AddRewardUpIcon( int up )
		{
			var obj = AddIcon(prefabRewardUp);
			// A value of 1 shows arrow_01 and 2 shows arrow_02; any other value hides both.
			MenuUtil.Active(obj, "arrow_01", (up == 1));
			MenuUtil.Active(obj, "arrow_02", (up == 2));
		}
		public void AddDropUpIcon( int up )
		{
			var obj = AddIcon(prefabDropUp);
			MenuUtil.Active(obj, "arrow_01", (up == 1));
			MenuUtil.Active(obj, "arrow_02", (up == 2));
		}

        public void SetKeyLock(bool LockActive, int KeyItemId)
        {
            // The lock object is toggled first; the icon color is looked up only when the banner
            // is locked.
            KeyLockObj.SetActive(LockActive);

            if (LockActive)
            {
                // Searches the loaded item list for KeyItemId. If no item matches, the icon color
                // is left unchanged.
                var Info = SCAPI_ItemList.Data.GAME_DATA.gameDataItem.FirstOrDefault(o => o.id == KeyItemId);
                if (Info != null)
                {
                    KeyLockIconWidget.color = SaveData.GetIconSpriteColor(Info.item_icon);
                }
            }
        }
	}
}
