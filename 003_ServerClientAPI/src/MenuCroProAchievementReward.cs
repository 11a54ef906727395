/*
 * Shows the reward missions of one cross-promotion campaign and claims their rewards. Callers set
 * the static CampaignID, PairAppID and Connected before switching to this menu. Start fetches the
 * reward list, caches it in currentData and builds rows through ScrollViewController, filtered by
 * a toggle between received and not yet received entries. listCreating is raised when a rebuild
 * starts and lowered only after the list has faded back in, so toggles and rebuilds in between are
 * ignored. Rows call GetRewardCoroutine, which claims a reward, marks it received locally and
 * rebuilds the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuCroProAchievementReward : MonoBehaviour
{
	public static string CampaignID;
	public static string PairAppID;
	public static bool Connected;

	#region Inspector

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private ScrollViewController scrollViewController;

	[SerializeField]
	private UITexture banner;

	[SerializeField]
	private GameObject rewardItemPrefab;


	[SerializeField]
	private UICompositeToggle viewModeToggle;

	[SerializeField]
	private TweenPosition tweenPosition;

	[SerializeField]
	private GameObject notice;

	#endregion

	private List<CroProAchieveItem> missionItemList = new List<CroProAchieveItem>();

	/// <summary>
	/// True from CreateList until the forward fade started by OnCreateFinished has run its full
	/// duration.
	/// </summary>
	bool listCreating = false;


	private SCAPI_CroProRewardList.CroProRewardList currentData;

	// Use this for initialization
	void Start()
	{
		StartCoroutine(CreateView());
	}

	private IEnumerator CreateView()
	{
		// The list is read from SCAPI_CroProRewardList.Data once the client is no longer busy. The
		// result code is not checked here.
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CROPRO_REWARD_LIST, PairAppID, CampaignID);
		yield return new WaitWhile(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy);

		// Both handlers call ResetInvoke on every created row, one after a drag ends and one when
		// creation finishes. The second also starts the fade-in that clears listCreating.
		scrollView.onDragFinished += delegate
		{
			missionItemList.ForEach(item => item.View.ResetInvoke());
		};
		scrollViewController.OnCreateFinished += delegate
		{
			missionItemList.ForEach(item => item.View.ResetInvoke());
			StartCoroutine(ListFadeAnimation());
		};


		SingletonMonoBehaviour<WebFileManager>.Instance
			.Texture(banner.gameObject, null, url: SCAPI_CroProRewardList.Data.CROPRO_REWARD_INFO.banner_url, type: WebFileManager.TYPE.BANNER);

		currentData = SCAPI_CroProRewardList.Data;
		CreateList(currentData);
	}

	private void CreateList(SCAPI_CroProRewardList.CroProRewardList rewardList)
	{
		if (listCreating) return;

		listCreating = true;
		StartCoroutine(BuildList(rewardList));
	}

	private IEnumerator BuildList(SCAPI_CroProRewardList.CroProRewardList rewardList)
	{
		// The old list fades out for the full tween duration before its rows are destroyed. This
		// reverse fade leaves listCreating set.
		yield return ListFadeAnimation(false);

		foreach (Transform obj in this.scrollView.transform)
		{
			Destroy(obj.gameObject);
		}

        missionItemList.Clear();

        // The notice stays visible unless the factory below creates at least one row.
        notice.SetActive(true);
		scrollViewController.CreateListStart(this.scrollView.gameObject,
											 rewardList.CROPRO_REWARD_INFO.reward_list.Count,
											 (parent, index) =>
											 {
												 var info = rewardList.CROPRO_REWARD_INFO.reward_list[index];

												 // With the toggle on, only Recieved entries get
												 // rows. With it off, only entries ordered before
												 // Recieved do. Returning null creates no row for
												 // that index.
												 if (viewModeToggle.booleanValue && info.status != MissionInfo.Status.Recieved) return null;
												 if (!viewModeToggle.booleanValue && info.status >= MissionInfo.Status.Recieved) return null;

												 var item = NGUITools.AddChild(parent, rewardItemPrefab);
												 var achieveItem = item.GetComponent<CroProAchieveItem>();
												 achieveItem.MissionData = info;
												 achieveItem.TriggerID = info.trigger_id;
												 achieveItem.RootMenu = this;
												 achieveItem.View.Setup(info);

                                                 missionItemList.Add(achieveItem);

                                                 notice.SetActive(false);
                                                 grid.Reposition();
												 scrollView.ResetPosition();
												 return item;
											 });
	}

	private IEnumerator ListFadeAnimation(bool isForward = true)
	{
		if (isForward)
		{
			tweenPosition.PlayForward();
		}
		else
		{
			tweenPosition.PlayReverse();
		}

		// Both directions wait the same tween duration.
		yield return new WaitForSeconds(tweenPosition.duration);

		if (isForward)
		{
			listCreating = false;
		}
	}

	public void OnClickViewModeToggle()
	{
		if (!listCreating)
		{
			// The toggle is flipped in code, then the list is rebuilt from the cached data without
			// a new request.
			viewModeToggle.booleanValue = !viewModeToggle.booleanValue;
			CreateList(currentData);
		}
	}

	public void OnClickBackButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		Menu.MenuSubRoot.ChangeMenu(Menu.MenuSubRoot.BackTab);
	}

	public IEnumerator GetRewardCoroutine(string triggerID)
	{
		if (!Connected) yield break;

		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CROPRO_REWARD_GET, PairAppID, CampaignID, triggerID);
		yield return new WaitWhile(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy);

		// Entries with this trigger are marked received once the request finishes, so the rebuilt
		// list moves them to the received view.
		foreach (var info in currentData.CROPRO_REWARD_INFO.reward_list.Where(i => i.trigger_id == triggerID))
		{
			info.status = MissionInfo.Status.Recieved;
		}

		var getReward = SCAPI_CroProRewardGet.Data.CROPRO_ACQUIRE_REWARD_INFO;
		// With no acquired rewards in the response, the list is not rebuilt, though the local
		// statuses above have already changed.
		if (getReward == null || getReward.reward_list == null || getReward.reward_list.Count == 0) yield break;

		// リスト再生成
		CreateList(currentData);
	}
}
