/*
 * Mission list row: Setup copies a MissionInfo into the title, reward, type and status widgets,
 * chooses which widgets the blinking notice alternates, and starts UpdateTimer every five seconds.
 * Each tick rewrites the limit label as a countdown to the mission end or reward deadline, adds
 * progress, sets info.canDisplay, and shows the disable cover once time has run out. Subclasses
 * may override Start, Update, Setup and UpdateTimer.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIViewMissionItem : MonoBehaviour
{
    [SerializeField]
    private UILabel						labelMissionTitle;
	[SerializeField]
    private UILabel						labelMissionLimit;
    [SerializeField]
	private UILabel						labelMissionReward;
	[SerializeField]
	private UICompositeToggle			toggleMissionType;
    [SerializeField]
    private UICompositeToggle			toggleMissionStatus;
    [SerializeField]
	protected UIViewReward				viewReward;
	[SerializeField]
	private BlinkingObject				blinkingNotice;
	[SerializeField]
	private GameObject					goDisableCover;
	[SerializeField]
	private UIDragScrollView			dragScrollview;
	[SerializeField]
	private bool						unuseNewIcon;

    public MissionInfo					info;

	protected virtual void Start() {}

    protected virtual void Update(){}

    public virtual void Setup(MissionInfo info)
    {
		this.info = info;
		if( labelMissionTitle )
        {
            labelMissionTitle.text = info.missionTitle;
        }
        if(labelMissionReward)
        {
            labelMissionReward.text = info.rewardTitle;
        }
		if( toggleMissionType )
		{
			toggleMissionType.indexValue = (int)getMissionType( info );
		}
		UpdateMissionStatus();

		// Only the first reward appears in the row; an empty list passes null, which makes
		// UIViewReward hide both of its icons.
		viewReward.Setup(0 < info.rewardList.Count ? info.rewardList[0] : null );

		if( labelMissionLimit )
		{
			labelMissionLimit.text = string.Empty;
			labelMissionLimit.gameObject.SetActive( true );
		}
        if(goDisableCover)
        {
            goDisableCover.SetActive(false);
        }
		// Received missions blink the reward label alone; missions with a progress total, or
		// non-Daily unreceived ones, alternate reward and limit labels; the only case left, Daily
		// without progress, blinks the reward alone.
		if( blinkingNotice )
		{
			if( info.status == MissionInfo.Status.Recieved )
			{
				blinkingNotice.list = new List< UIWidget >{labelMissionReward};
			}
			else if( 0 < info.progress.total )
			{
				blinkingNotice.list = new List< UIWidget >{labelMissionReward, labelMissionLimit};
			}
			else if( info.missionType != MissionInfo.Type.Daily && info.status != MissionInfo.Status.Recieved )
			{
				blinkingNotice.list = new List< UIWidget >{labelMissionReward, labelMissionLimit};
			}
			else
			{
				blinkingNotice.list = new List< UIWidget >{labelMissionReward};
			}
		}

        foreach (var v in GetComponentsInChildren<UITweener>(true))
        {
            v.ResetToBeginning();
        }
		// With one target nothing alternates, so the notice is forced fully opaque after its tween
		// was rewound.
		if( blinkingNotice && blinkingNotice.list.Count <= 1 )
		{
			blinkingNotice.GetComponent< UIWidget >().alpha = 1f;
		}
		// Cancels the timer of an earlier Setup so repeated calls do not stack schedules.
		if( IsInvoking() )
		{
			CancelInvoke();
		}
		InvokeRepeating("UpdateTimer", 0.0f, 5.0f);
    }

	/// <summary>
	/// Acts only while a timer runs. With two or more blinking widgets it restarts UpdateTimer and
	/// rewinds the notice to index 0, hiding the first widget and showing the rest; otherwise the
	/// timer is cancelled and stays stopped.
	/// </summary>
	public void ResetInvoke()
	{
		if( IsInvoking() )
		{
			CancelInvoke();
			if( 1 < blinkingNotice.list.Count )
			{
				InvokeRepeating("UpdateTimer", 0.0f, 5.0f);
				blinkingNotice.currentIndex = 0;
				blinkingNotice.tween.ResetToBeginning();
				for( int i = 0; i < blinkingNotice.list.Count; ++i )
				{
					blinkingNotice.list[i].gameObject.SetActive( i == 0 ? false : true );
				}
			}
		}
	}
    
    public void UpdateMissionStatus()
    {
        if( toggleMissionStatus )
        {
			toggleMissionStatus.gameObject.SetActive( true );
			// A row stays new until its PlayerPrefs key holds a non-zero value; a missing key
			// reads as 0. Mission 12 on day 3 reads the key UIViewMissionItem_12_3.
			bool isNew = PlayerPrefs.GetInt(System.String.Format("UIViewMissionItem_{0}_{1}", info.missionId, info.missionDay)) == 0;
			if( unuseNewIcon )
			{
				isNew = false;
			}
			// Only status None can become New, and the toggle index is the Status enum value
			// itself.
			toggleMissionStatus.indexValue = ( info.status == MissionInfo.Status.None && isNew ) ? (int)MissionInfo.Status.New : (int)info.status;
        }
    }

	protected virtual void UpdateTimer()
	{
		if( !gameObject
			|| info == null )
		{
			return;
		}

		if( info.status == MissionInfo.Status.Recieved )
		{
			return;
		}

		var msgData = SingletonMonoBehaviour< MessageData >.Instance;
		if( info.missionType != MissionInfo.Type.Daily
			&& info.status == MissionInfo.Status.None )
		{
	        var timeSpan = info.endAt - DateTime.UtcNow;
			info.canDisplay = 0 < timeSpan.TotalSeconds;
	        if( labelMissionLimit )   
	        {
				// Only the largest non-zero unit is shown: 2 days 5 hours gives the days text with
				// 2, 3 hours gives hours, and 20 seconds left still reads 1 minute through
				// Mathf.Max.
				if( 0 < timeSpan.Days )
	            {
	                labelMissionLimit.text = String.Format( msgData.Get("menu", "dc_sale_days") , timeSpan.Days);
	            }
				else if( 0 < timeSpan.Hours )
	            {
	                labelMissionLimit.text = String.Format( msgData.Get("menu", "dc_sale_hours") , timeSpan.Hours);
	            }
				else if( 0 < timeSpan.Ticks )
	            {
					labelMissionLimit.text = String.Format(msgData.Get("menu", "dc_sale_minutes"), Mathf.Max(1, timeSpan.Minutes));
	            }
	            else
	            {
					labelMissionLimit.text = msgData.Get("menu", "mission_limit_finished");

	                if(goDisableCover)
	                {
						goDisableCover.SetActive(true);
	                }
	                if(toggleMissionStatus)
	                {
	                    toggleMissionStatus.gameObject.SetActive(false);
	                }
	            }
	            
				// Progress is prepended, joined by a full-width space, to the limit text chosen
				// above.
				if( 0 < info.progress.total )
				{
					labelMissionLimit.text = String.Format(msgData.Get("menu", "mission_progress"), info.progress.comp, info.progress.total) + "　" + labelMissionLimit.text;
				}
			}
		}
		else if( info.missionType != MissionInfo.Type.Daily
		        && info.status == MissionInfo.Status.Cleared )
		{
			var timeSpan = info.rewardDeadline - DateTime.UtcNow;
			info.canDisplay = 0 < timeSpan.TotalSeconds;
			if( labelMissionLimit )   
			{
				if( 0 < timeSpan.Days )
				{
					labelMissionLimit.text = msgData.Get("menu", "mission_receive_limit") + String.Format(msgData.Get("menu", "dc_sale_days"), timeSpan.Days);
				}
				else if( 0 < timeSpan.Hours )
				{
					labelMissionLimit.text = msgData.Get("menu", "mission_receive_limit") + String.Format(msgData.Get("menu", "dc_sale_hours"), timeSpan.Hours);
				}
				else if( 0 < timeSpan.Ticks )
				{
					labelMissionLimit.text = msgData.Get("menu", "mission_receive_limit") + String.Format(msgData.Get("menu", "dc_sale_minutes"), Mathf.Max(1, timeSpan.Minutes));
				}
				else
				{
					labelMissionLimit.text = msgData.Get("menu", "mission_limit_finished");
					
					if(goDisableCover)
					{
						goDisableCover.SetActive(true);
					}
					if( toggleMissionStatus)
					{
						toggleMissionStatus.gameObject.SetActive( false );
					}
				}
				
				if( 0 < info.progress.total )
				{
					labelMissionLimit.text = String.Format(msgData.Get("menu", "mission_progress"), info.progress.comp, info.progress.total) + "　" + labelMissionLimit.text;
				}
			}

		}
        else
		{
			// Daily missions, and non-Daily ones in any other status, show progress only, with no
			// countdown.
			if( 0 < info.progress.total )
			{
				labelMissionLimit.text = String.Format(msgData.Get("menu", "mission_progress"), info.progress.comp, info.progress.total);
			}
		}
	}

	private MissionInfo.Type getMissionType( MissionInfo info )
	{
		// A Term mission spanning at most one day takes the Daily toggle index: 24 hours gives
		// TotalDays 1 and shows as Daily, while 25 hours stays Term. info.missionType itself is
		// not changed.
		if( info.missionType == MissionInfo.Type.Term )
		{
			if( ( info.endAt - info.startAt ).TotalDays <= 1 )
			{
				return MissionInfo.Type.Daily;
			}
			else
			{
				return MissionInfo.Type.Term;
			}
		}
		return info.missionType;
	}

	public void SetDragScroll( bool flag )
	{
		dragScrollview.enabled = flag;
	}
}
