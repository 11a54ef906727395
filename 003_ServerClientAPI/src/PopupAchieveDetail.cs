/*
 * Mission detail popup that extends the mission row view. Setup fills the base view, shows the
 * complete and received markers according to the status, and clones the inherited viewReward
 * template once per reward. CroProAchieveItem opens the popup by setting the animator bool
 * "switch". Close clears that bool, waits for the animation and destroys the popup.
 */
using UnityEngine;
using System.Collections;

public class PopupAchieveDetail : UIViewMissionItem
{
    #region Inspector

    [SerializeField]
    private UITable table;

    [SerializeField]
    private ButtonObject buttonBack;

    [SerializeField]
    private GameObject goMissionComplete;

    [SerializeField]
    private GameObject goRecievedReward;

    [SerializeField]
    private UITable tableReward;

    #endregion

    public override void Setup(MissionInfo info)
    {
        base.Setup(info);

        goMissionComplete.SetActive(info.status != MissionInfo.Status.None);
        goRecievedReward.SetActive(info.status == MissionInfo.Status.Cleared);
        // viewReward serves as a hidden template; each clone is activated after its own Setup.
        viewReward.gameObject.SetActive(false);

        foreach (var reward in info.rewardList)
        {
            var rewardObj = NGUITools.AddChild(tableReward.gameObject, viewReward.gameObject);
            rewardObj.GetComponent<UIViewReward>().Setup(reward);
            rewardObj.SetActive(true);
        }

        tableReward.Reposition();
        // tableReward is laid out now, and the outer table is flagged to lay out again on its next
        // update.
        table.repositionNow = true;
    }

    /// <summary>背景コライダによって閉じられた</summary>
    public void Close()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();

        StartCoroutine(CloseCoroutine());
    }

    private IEnumerator CloseCoroutine()
    {
        MenuUtil.SetBool(gameObject, null, "switch", false);
        yield return new WaitForAnimation(GetComponent<Animator>());

        Destroy(gameObject);
    }
}
