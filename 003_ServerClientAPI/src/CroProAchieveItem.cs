/*
 * One row in the achievement reward list. The list screen fills MissionData, TriggerID and
 * RootMenu when it creates the row. A tap opens a mission detail popup under the sub-menu root.
 * For a cleared mission, the tap then waits one frame and asks the owning screen to claim the
 * reward for the row's trigger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CroProAchieveItem : MonoBehaviour
{
    #region Inspector

    [SerializeField]
    [Tooltip("達成報酬アイテムのViewを管理するコンポーネント")]
    private UIViewMissionItem view;

    [SerializeField]
    [Tooltip("ミッション詳細ポップアップウィンドウのプレハブ")]
    private GameObject missionDetailWindowPref;

    #endregion

    /// <summary>Viewを管理するコンポーネント</summary>
    public UIViewMissionItem View { get { return view; } }

    private MissionInfo missionData;

    /// <summary>ミッション情報</summary>
    public MissionInfo MissionData
    {
        // MissionData and RootMenu can be set from outside but read only here. TapCoroutine reads
        // missionData on every tap and RootMenu for cleared missions, so both must be set before
        // the row can be tapped.
        private get { return missionData; }
        set { missionData = value; }
    }

    private MenuCroProAchievementReward rootMenu;
    /// <summary>このコンポーネントをインスタンス化したいずれかのMenuコンポーネント</summary>
    public MenuCroProAchievementReward RootMenu
    {
        private get { return rootMenu; }
        set { rootMenu = value; }
    }

    private string triggerID;
    public string TriggerID
    {
        get { return triggerID; }
        set { triggerID = value; }
    }


    #region event

    /// <summary>
    /// ミッション達成ボタンがタップされた
    /// </summary>
    public void OnButtonTap()
    {
        StartCoroutine(TapCoroutine());
    }

    private IEnumerator TapCoroutine()
    {
        var detailWindow = NGUITools.AddChild(Menu.MenuSubRoot.gameObject, missionDetailWindowPref);
        if (detailWindow != null)
        {
            MenuUtil.SetLayer(detailWindow, missionDetailWindowPref.layer);
            // Setting the animator bool "switch" to true opens the popup; PopupAchieveDetail.Close
            // sets it back to false before destroying the popup.
            MenuUtil.SetBool(detailWindow, null, "switch", true);

            var win = detailWindow.GetComponent<PopupAchieveDetail>();
            win.Setup(missionData);
        }

        yield return new WaitForEndOfFrame();

        // Only a Cleared mission starts a claim, and GetRewardCoroutine returns at once when the
        // campaign is not connected. The popup is opened either way.
        if (missionData.status == MissionInfo.Status.Cleared)
        {
            yield return RootMenu.GetRewardCoroutine(TriggerID);
            yield break;
        }
    }

    #endregion
}
