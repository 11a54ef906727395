using UnityEngine;

/// <summary>
/// The home screen's summary check: Initialize asks the server for the player's summary, and once it
/// has come Update shows what waits for the player: friend requests and presents as badges,
/// unreceived mission rewards as the menu tab's mark.
/// </summary>
public class MenuUserSummaryCheck
{
	private const string PATH_PRESENT_BADGE = "btn_present";

	private enum STATE
	{
		IDLE,
		WAIT,
	}

	private GameObject root;
	private GameObject presentBadge = null;
	private STATE state = STATE.IDLE;

	public MenuUserSummaryCheck(GameObject root)
	{
		this.root = root;
	}

	public void Initialize()
	{
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
		state = STATE.WAIT;
	}

	public void Update()
	{
		if (state != STATE.WAIT || SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			return;
		}
		state = STATE.IDLE;

		SCAPI_SummaryInfomation.SummaryInfomation data = SCAPI_SummaryInfomation.Data;
		if (data == null || data.RESULT != 1 || Menu.Instance == null)
		{
			return;
		}
		Menu.Instance.SetFooterTabBadgeValue(FooterRoot.TAB_ID.TAB_FRIEND, data.FRIEND_REQUEST_COUNT);
		Menu.Instance.ActiveFooterTabExclamationBage(FooterRoot.TAB_ID.TAB_MENU,
			SCAPI_SummaryInfomation.hasUnrecievedReward_Normal || SCAPI_SummaryInfomation.hasUnrecievedReward_Term);

		Transform present = root != null ? root.transform.Find(PATH_PRESENT_BADGE) : null;
		if (present != null)
		{
			if (presentBadge != null)
			{
				Object.Destroy(presentBadge);
			}
			presentBadge = Menu.Instance.CreateBadge(present.gameObject, data.PRESENT_BOX_COUNT.total);
		}
	}
}
