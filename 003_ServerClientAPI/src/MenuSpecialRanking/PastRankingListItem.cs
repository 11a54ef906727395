/*
 * Fills one past-ranking list row: the stage name, an attribute icon chosen by ranking type, and a
 * joined or not-joined marker picked from the clear count.
 */
using UnityEngine;

namespace MenuSpecialRanking
{
    public  class PastRankingListItem : MonoBehaviour
{
	/// <value>ステージ名</value>
	[SerializeField] private UILabel stageName;
	/// <value>ランキングタイプアイコン</value>
	[SerializeField] private GameObject rankingTyepIcon;
	/// <value>参加あり</value>
	[SerializeField] private GameObject join;
	/// <value>参加なし</value>
	[SerializeField] private GameObject notJoin;
	
	/// <summary>
	/// アイコンの設定
	/// </summary>
	/// <param name="rankingType">ランキングタイプ</param>
	/// <param name="attribute">属性</param>
	public void SetCategory(int rankingType, int attribute)
	{
		// Ranking type 1 always gives "atb_icon_128_e". Type 2 takes the suffix of the element
		// mapped from attribute. Any other type leaves the suffix empty, which gives
		// "atb_icon_128_".
		string suffix = string.Empty;
		switch (rankingType)
		{
		case 1:
			suffix = "e";
			break;
		case 2:
			ELEMENT element = ElementUtil.Element(attribute);
			suffix = ElementUtil.Suffix(element);			
			break;
		default:
			break;
		}
		
		string spriteName = string.Format("atb_icon_128_{0}", suffix);		
		MenuUtil.SpriteName(rankingTyepIcon, null, spriteName);
	}

	/// <summary>
	/// ステージ名の設定
	/// </summary>
	/// <param name="name">ステージ名</param>
	public void SetStageName(string name)
	{
		stageName.text = name;
	}

	/// <summary>
	/// クリア回数別の表示を行う
	/// </summary>
	/// <param name="count">クリア数</param>
	public void SetClearCount(int count)
	{
		// A count above zero shows join. Zero or less shows notJoin. The two markers are always
		// set to opposite states.
		bool isClear = count > 0;
		join.SetActive(isClear);
		notJoin.SetActive(!isClear);
	}
}
}
