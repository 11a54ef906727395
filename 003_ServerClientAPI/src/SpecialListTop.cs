/*
 * Top row of the special list. It shows a schedule label, a banner whose message switches between
 * ranking and point texts, total and result markers, and a buff icon. ShowRankingMsg and
 * ShowPointMsg share the same banner object and label, so whichever is called last decides what
 * shows.
 */
using UnityEngine;

public class SpecialListTop : SpecialListBase
{
	[SerializeField] private UILabel m_timeSchedule;
	[SerializeField] private GameObject m_bannerObj;
	[SerializeField] private UILabel m_bannerMsg;
	[SerializeField] private GameObject m_totalObj;
	[SerializeField] private GameObject m_resultObj;
	[SerializeField] private UISprite m_buffIcon;

	public UILabel GetTimeScheduleLabel() { return m_timeSchedule; }

	public void ShowRankingMsg(bool flag, bool isPoint)
	{
		m_bannerObj.SetActive(flag);

		if(isPoint)
		{
			m_bannerMsg.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_ranking_point");
		}
		else
		{
			m_bannerMsg.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_ranking_score");
		}
	}

	public void ShowPointMsg(bool flag)
	{
		m_bannerObj.SetActive(flag);

		m_bannerMsg.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_list_point");
	}

	public void ShowGetTotalMsg(bool flag)
	{
		m_totalObj.SetActive(flag);
	}

	public void ShowResultMsg(bool flag)
	{
		m_resultObj.SetActive(flag);
	}

	public void SetBuffIcon(int id)
	{
		if(id == 0)
		{
			m_buffIcon.gameObject.SetActive(false);
		}
		else
		{
			m_buffIcon.gameObject.SetActive(true);
			// The enum name becomes the sprite name, so id 3 selects "drop". An id with no enum
			// member yields its digits as the name.
			m_buffIcon.spriteName = ((BUFF_ICON)id).ToString();
		}
	}

	private enum BUFF_ICON
	{
		nobuf,
		ap01,
		ap02,
		drop,
		apdrop01,
		apdrop02,
	}
}
