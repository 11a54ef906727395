/*
 * Mission detail popup built on the list row: after base Setup, it shows completion markers and
 * clones the hidden reward template once per reward into a table. OnClick_Close runs every
 * callback added by AddConfirmButtonCallback, skipping nulls, and then closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PopupMissionDetail : UIViewMissionItem
{
    [SerializeField]
	private UITable					table;
    [SerializeField]
    private ButtonObject			buttonBack;
    [SerializeField]
    private GameObject				goMissionComplete;
    [SerializeField]
    private GameObject				goRecievedReward;
    [SerializeField]
    private UITable					tableReward;

	private List<Action>	callbacks = new List<Action>();

    public override void Setup(MissionInfo info)
    {
        base.Setup(info);
        goMissionComplete.SetActive(info.status != MissionInfo.Status.None);
        goRecievedReward.SetActive(info.status == MissionInfo.Status.Cleared);

        // Base Setup already loaded the first reward here; the object is hidden and used only as
        // the clone template.
        viewReward.gameObject.SetActive(false);
        foreach (var reward in info.rewardList)
        {
            GameObject go = NGUITools.AddChild(tableReward.gameObject, viewReward.gameObject);
			go.GetComponent< UIViewReward >().Setup(reward);
            go.SetActive(true);
        }
        tableReward.Reposition();
        table.repositionNow = true;
    }

	/// <summary>
	/// The back button calls Close directly, so confirm callbacks do not run on that path.
	/// </summary>
	protected override void Start()
    {
        buttonBack.callBack = (i, p) =>
        {
            Close();
        };
        buttonBack.enableBack();
    }

    public void Close()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
        Menu.MenuSubRoot.ClosePopup();
    }
	
	public void OnClick_Close()
    {
		foreach( var a in callbacks )
		{
			if( a != null )
			{
				a();
			}
		}
		Close();
	}
    
	public void AddConfirmButtonCallback( Action callback )
    {
		callbacks.Add( callback );
	}
}
