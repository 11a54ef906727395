using UnityEngine;

/// <summary>
/// The parts of a special event's level screen that MenuSpecialRoot fills: the level list, the
/// reward and recollection buttons and the bottom bar with the event's points and ranking.
/// </summary>
public class MenuLevelParts : MonoBehaviour
{
	public ButtonObject m_backButton;
	public ButtonObject m_btnRanking;
	public ButtonObject m_pointRankingButton;
	public ButtonObject m_pointRewardButton;
	public ButtonObject m_recollectionButton;
	public ButtonObject m_rewardButton;

	public GameObject m_bottomObject;
	public GameObject m_buttonsObject;
	public GameObject m_recollectionObject;
	public GameObject m_rewardObject;
	public GameObject m_scrollObject;
	public Transform m_rewardBoneObject;
	public BoxCollider m_rewardCollider;
	public UIWidget m_rewardWidget;
	public UIScrollView m_scrollView;

	[SerializeField] private UILabel m_pointLabel;
	[SerializeField] private UILabel m_nextPointLabel;
	[SerializeField] private UILabel m_rankingLabel;
	[SerializeField] private UILabel m_messageLabel;

	/// <summary>
	/// The bottom bar: the event's points, the points to the next rank and the point ranking; the
	/// point buttons show only where the event has them.
	/// </summary>
	public void setBottom(MenuSpecialRoot.EventInfo einfo)
	{
		if (m_pointLabel != null)
		{
			m_pointLabel.text = einfo.master.cur_point.ToString();
		}
		if (m_nextPointLabel != null)
		{
			m_nextPointLabel.text = einfo.master.next_point.ToString();
		}
		if (m_rankingLabel != null)
		{
			m_rankingLabel.text = einfo.master.point_ranking.ToString();
		}
		if (m_pointRewardButton != null)
		{
			m_pointRewardButton.gameObject.SetActive(einfo.master.point_reward_flag);
		}
		if (m_pointRankingButton != null)
		{
			m_pointRankingButton.gameObject.SetActive(einfo.master.point_ranking_flag);
		}
	}

	/// <summary>
	/// The ranking is being totalled.
	/// </summary>
	public void setTotalMsg()
	{
		ShowMessage("sp_ranking_total_msg", false);
	}

	/// <summary>
	/// The ranking is fixed: its button opens the result.
	/// </summary>
	public void setResultMsg()
	{
		ShowMessage("sp_ranking_result_msg", true);
	}

	private void ShowMessage(string id, bool showRanking)
	{
		if (m_messageLabel != null)
		{
			m_messageLabel.gameObject.SetActive(true);
			m_messageLabel.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", id);
		}
		if (m_btnRanking != null)
		{
			m_btnRanking.gameObject.SetActive(showRanking);
		}
	}
}
