using System;
using System.Globalization;
using UnityEngine;

public class GachaItemBannerLimitDate : MonoBehaviour
{
	[SerializeField]
	private UILabel Day;

	[SerializeField]
	private UILabel Time;

	public GachaItemBannerLimitDate()
	{
	}

	public void SetString(long time)
	{
		// The day and the time of day are both shown in local time, the latter with
		// Japanese weekday names.
		DateTime dateTime = SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(time);
		this.Day.text = dateTime.ToLocalTime().ToString("MM/dd");
		CultureInfo cultureInfo = CultureInfo.GetCultureInfo("ja-JP");
		this.Time.text = dateTime.ToLocalTime().ToString("(ddd) HH:mmまで", cultureInfo);
	}

	public void SetDepth(int depth)
	{
		this.Day.depth = depth;
		this.Time.depth = depth;
	}
}
