/*
 * Detail screen of one cross-promotion campaign, opened after the static CampaignID and PairAppID
 * are set. CreateDetail fetches the campaign details and, when the data names a linked mission,
 * posts it. It then reconciles the connection status with the session's set of connected campaigns
 * and fills the banner, texts, term and buttons while the panel is nearly transparent and touch is
 * blocked. The connect button runs AppConnect, which asks the server to link the campaign and, on
 * success, records it, shows a popup and updates the status. Other handlers open the download link
 * or switch to the list or reward screens.
 */
using UnityEngine;
using System.Collections;

public class MenuCroProApp : MonoBehaviour
{
    #region Inspector

    [SerializeField]
    private UITexture banner;

    [SerializeField]
    private UILabel title;

    [SerializeField]
    private UILabel term;

    [SerializeField]
    private UILabel help;

    [SerializeField]
    private UILabel campaign;


    [SerializeField]
    private UIButton connectButton;

    [SerializeField]
    private UILabel connectButtonText;


    [SerializeField]
    private UILabel connectStatus;

    [SerializeField]
    private UISprite appDownloadButton;

    [SerializeField]
    private GameObject achieveReward;

    [SerializeField]
    private UITable itemTable;

    [SerializeField]
    private UITable scrollViewTable;

    #endregion

    /// <summary>
    /// Written by CroProAppItem before it switches here. CreateDetail reads them, and
    /// OnClickRewardButton passes them on to the reward screen.
    /// </summary>
    public static string CampaignID;
    public static string PairAppID;

    private void Start()
    {
        // The download button uses the google_play sprite whatever the campaign data holds.
        appDownloadButton.spriteName = "google_play";
        StartCoroutine(CreateDetail());
    }

    private IEnumerator CreateDetail()
    {
        Menu.MenuSubRoot.BlockTouch = true;
        // The panel stays at alpha 0.01 and touch stays blocked until the two end-of-frame waits
        // at the end of this coroutine.
        scrollViewTable.GetComponent<UIPanel>().alpha = 0.01f;

        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CROPRO_APP_DETAIL, PairAppID, CampaignID);
        yield return new WaitWhile(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy);

        MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
        SCAPI_CroProCampaign.CroProCampaignInfo data = SCAPI_CroProCampaign.Data.CROPRO_CAMPAIGN_INFO;

        // The mission post is sent only when both kind and id are zero or more, and its result is
        // not checked.
        if (data.collaborate_mission_kind >= 0 && data.collaborate_mission_id >= 0)
        {
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_POST, data.collaborate_mission_kind, data.collaborate_mission_id);
            yield return new WaitWhile(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy);
        }

        // A server status of 1 is stored in the session set. A later load that reports 0 for the
        // same campaign is then shown as 1 by the next check, as CroProAppItem does in the list.
        if (data.collabo_status == 1)
        {
            Menu.MenuSubRoot.croproConnected.Add(data.campaign_id);
        }

        if (data.collabo_status == 0 && Menu.MenuSubRoot.croproConnected.Contains(data.campaign_id))
        {
            data.collabo_status = 1;
        }

        SingletonMonoBehaviour<WebFileManager>.Instance
            .Texture(banner.gameObject, null, url: data.banner_url, type: WebFileManager.TYPE.BANNER);

        title.text = data.title;

        if (data.collabo_status == 1)
        {
            help.gameObject.SetActive(true);
            help.text = message.Get("menu", "cropro_campaign_help");
        }

        // When both conditions hold, this passenger limit text replaces the help text set just
        // above.
        if (data.passenger_achievement_flag == 1 && data.reward_receivable_flag == 0)
        {
            help.gameObject.SetActive(true);
            help.text = message.Get("menu", "cropro_campaign_passenger_limit");
        }

        campaign.text = data.campaign_detail;

        // The culture name comes from the message data, so the term dates follow the localized
        // format.
        var culture = message.Get("menu", "date_time_culture");
        var openAt = SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(data.open_at).ToString(culture);
        var closeAt = SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(data.close_at).ToString(culture);

        term.text = message.GetFormat("menu", "cropro_campaign_term", openAt, closeAt);

        // Values outside 0 to 2 leave connectStatus unchanged.
        switch (data.collabo_status)
        {
            case 0:
                connectStatus.text = message.Get("menu", "cropro_campain_non-participated");
                break;
            case 1:
                connectStatus.text = message.Get("menu", "cropro_campain_participating");
                break;
            case 2:
                connectStatus.text = message.Get("menu", "cropro_campain_participated");
                break;
        }

        this.SetConnectButtonState();
        // Download is enabled only when passenger_achievement_flag is 0. The reward badge follows
        // the same rule as in CroProAppItem.
        appDownloadButton.GetComponent<UIButton>().isEnabled = (data.passenger_achievement_flag == 0);
        achieveReward.SetActive(data.reward_receivable_flag == 1 || data.passenger_achievement_flag == 0);

        // After one frame both tables are repositioned and flagged for another pass. After a
        // second frame the panel is shown and touch is unblocked.
        yield return new WaitForEndOfFrame();
        itemTable.Reposition();
        scrollViewTable.Reposition();
        itemTable.repositionNow = true;
        scrollViewTable.repositionNow = true;

        yield return new WaitForEndOfFrame();
        scrollViewTable.GetComponent<UIPanel>().alpha = 1;
        Menu.MenuSubRoot.BlockTouch = false;
    }

    /// <summary>
    /// The button is disabled when the status is 2 or when forceDisable is set. A disabled button
    /// gets gray text, but an enabled one keeps whatever color it already had.
    /// </summary>
    private void SetConnectButtonState(bool forceDisable = false)
    {
        SCAPI_CroProCampaign.CroProCampaignInfo data = SCAPI_CroProCampaign.Data.CROPRO_CAMPAIGN_INFO;
        connectButton.isEnabled = (data.collabo_status != 2);
        if (forceDisable) connectButton.isEnabled = false;

        if (!connectButton.isEnabled)
        {
            connectButtonText.color = Color.gray;
        }
    }

    public void OnClickConnectButton()
    {
        StartCoroutine(AppConnect());
    }

    private IEnumerator AppConnect()
    {
        var data = SCAPI_CroProCampaign.Data.CROPRO_CAMPAIGN_INFO;

        // No request is sent for a campaign already at status 2.
        if (data.collabo_status != 2)
        {
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CROPRO_COLLABORATE, PairAppID, CampaignID);
            yield return new WaitWhile(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy);

            // Only RESULT 1 changes anything; any other result leaves the screen as it was.
            if(SCAPI_CroProCollaborate.Data.RESULT == 1)
            {
                // Two fixed pair app and campaign combinations use a separate tracking call. All
                // others use the general one. Both calls receive the event token and the campaign
                // code.
                if((data.pair_app_id == "YOUR_PAIR_APP_ID_1" && data.campaign_id == "001")
                || (data.pair_app_id == "YOUR_PAIR_APP_ID_2" && data.campaign_id == "001"))
                {
                    AdjustSDKManager.TrackEvent_CroProCollaboration_Hyakkitan(data.event_token, data.campaign_code);
                }
                else
                {
                    AdjustSDKManager.TrackEvent_CroProCollaboration(data.event_token, data.campaign_code);
                }

                // Adding the campaign to the session set makes this screen and the list show it as
                // at least participating on later loads.
                Menu.MenuSubRoot.croproConnected.Add(data.campaign_id);
                MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
                PopupFactory.CommonPopupOneButton(string.Empty, message.Get("menu", "cropro_connect_success_popup_title"), message.Get("menu", "cropro_connect_success_popup_txt"));

                // The button is disabled at once, without waiting for the server to report status
                // 2.
                this.SetConnectButtonState(true);

                // An empty or null pair_player_id in the response gives the participating text;
                // any other value gives participated.
                var status = string.IsNullOrEmpty(SCAPI_CroProCollaborate.Data.CROPRO_COLLABO_STATUS.pair_player_id) ?
                    message.Get("menu", "cropro_campain_participating") :
                    message.Get("menu", "cropro_campain_participated");

                connectStatus.text = status;

                // Requests the CROPRO_APP menu again, the same id the list row uses to open this
                // screen.
                Menu.MenuSubRoot.ChangeMenu(Menu_New.MENU_ID.CROPRO_APP);
            }
        }
    }

    public void OnClickAppDownloadButton()
    {
        var adjust = SCAPI_CroProCampaign.Data.CROPRO_CAMPAIGN_INFO.adjust_url;
        Application.OpenURL(adjust);
    }
    
    /// <summary>
    /// Back and the app list button both go to CROPRO_LIST; only their sound effects differ.
    /// </summary>
    public void OnClickBackButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();

        Menu_New.MENU_ID menuId = Menu_New.MENU_ID.CROPRO_LIST;
        Menu.MenuSubRoot.ChangeMenu(menuId);
    }

    public void OnClickAppListButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        Menu.MenuSubRoot.ChangeMenu(Menu_New.MENU_ID.CROPRO_LIST);
    }

    public void OnClickRewardButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        MenuCroProAchievementReward.CampaignID = CampaignID;
        MenuCroProAchievementReward.PairAppID = PairAppID;
        // Connected is true only when the loaded campaign data has status 2. AppConnect does not
        // change that field.
        MenuCroProAchievementReward.Connected = (SCAPI_CroProCampaign.Data.CROPRO_CAMPAIGN_INFO.collabo_status == 2);
        Menu.MenuSubRoot.ChangeMenu(Menu_New.MENU_ID.CROPRO_ACHIEVEMENT_REWARD);;
    }

}
