/*
 * Fills one reward list row with the stage name and a joined or not-joined marker.
 */
using UnityEngine;

namespace MenuSpecialRanking
{
    public class RankingRewardListItem : MonoBehaviour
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
		// Any clear count above zero shows join. Zero or less shows notJoin, and the two markers
		// never match.
		bool isClear = count > 0;
		join.SetActive(isClear);
		notJoin.SetActive(!isClear);
	}
}
}
