/*
 * One campaign row in the cross-promotion list. SetItemData copies a server entry into a title, a
 * status label, a banner and a reward badge, and keeps the ids. Each button passes those ids to
 * the static fields of the detail or achievement reward screen before switching menus. The status
 * shown can be raised locally from the set of campaigns connected during this session.
 */
using UnityEngine;


public class CroProAppItem : MonoBehaviour
{
    #region Inspector

    [SerializeField]
    private UILabel title;

    [SerializeField]
    private UITexture banner;

    [SerializeField]
    private UILabel holding;

    [SerializeField]
    private GameObject achieveReward;

    #endregion

    private string campaign_id;
    private string pair_app_id;
    private bool connected;

    public void SetItemData(SCAPI_CroProAppList.CroProAppInfo info)
    {
        // A campaign connected earlier in this session is shown as participating (1) even while
        // the list still reports 0. The change is written into the passed info object.
        if (info.collabo_status == 0 && Menu.MenuSubRoot.croproConnected.Contains(info.campaign_id))
        {
            info.collabo_status = 1;
        }

        var msg = SingletonMonoBehaviour<MessageData>.Instance;

        campaign_id = info.campaign_id;
        pair_app_id = info.pair_app_id;
        // Only status 2 counts as connected, so a locally raised 1 stays unconnected.
        connected = info.collabo_status == 2;

        title.text = info.title;
        // For example, reward_receivable_flag 0 with passenger_achievement_flag 1 hides the badge.
        // Receivable 1 or passenger 0 shows it.
        achieveReward.SetActive(info.reward_receivable_flag == 1 || info.passenger_achievement_flag == 0);

        // A status other than 0, 1 or 2 leaves the label text as it was.
        switch (info.collabo_status)
        {
            case 0:
                holding.text = msg.Get("menu", "cropro_campain_non-participated");
                break;
            case 1:
                holding.text = msg.Get("menu", "cropro_campain_participating");
                break;
            case 2:
                holding.text = msg.Get("menu", "cropro_campain_participated");
                break;
        }

        SingletonMonoBehaviour<WebFileManager>.Instance
            .Texture(banner.gameObject, null, url: info.banner_url, type: WebFileManager.TYPE.BANNER);
    }

    /// <summary>アプリボタンが押された</summary>
    public void OnClickAppButton()
    {
        Menu.Instance.ActiveHeader(false);
        // MenuCroProApp reads these static fields when it starts, so they must be set before
        // ChangeMenu.
        MenuCroProApp.CampaignID = campaign_id;
        MenuCroProApp.PairAppID = pair_app_id;

        Menu.MenuSubRoot.ChangeMenu(Menu_New.MENU_ID.CROPRO_APP);
    }

    /// <summary>達成報酬ボタンが押された</summary>
    public void OnClickRewardButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

        MenuCroProAchievementReward.CampaignID = campaign_id;
        MenuCroProAchievementReward.PairAppID = pair_app_id;
        MenuCroProAchievementReward.Connected = connected;

        Menu.MenuSubRoot.ChangeMenu(Menu_New.MENU_ID.CROPRO_ACHIEVEMENT_REWARD);
    }
}
