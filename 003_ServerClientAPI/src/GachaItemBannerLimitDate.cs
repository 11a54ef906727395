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
		// The day uses the converted time as is; the time of day is shown in local time with
		// Japanese weekday names.
		DateTime dateTime = SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(time);
		this.Day.text = dateTime.ToString("MM/dd");
		CultureInfo cultureInfo = CultureInfo.GetCultureInfo("ja-JP");
		this.Time.text = dateTime.ToLocalTime().ToString("(ddd) HH:mmまで", cultureInfo);
	}

	public void SetDepth(int depth)
	{
		this.Day.depth = depth;
		this.Time.depth = depth;
	}
}
