/*
 * Done reads the ServerClient production flag into the static enable and only then sends the app
 * version, user id and four profile values to Tapjoy. SetCohort skips a send when the value equals
 * the one stored in PlayerPrefs under a per-cohort key, so each value goes out once until it
 * changes. Open does nothing, and Done always returns true.
 */
using UnityEngine;
using System;
using TapjoyUnity;

public class SCAPI_Analystycs : SCAPI_Base
{
	public static bool enable = false;
	
	private enum Cohort
	{
		Crowns = 1,
		Cleared,
		Level,
		Friends,
	}

	/// <summary>
	/// Crowns and Cleared reach the default branch and send cohort variable 1 or 2 with the
	/// converted text. Level and Friends use their own calls, and their converter is ignored.
	/// </summary>
	private void SetCohort(Cohort cohort, int value, Func<int, string> onCohortConvert = null)
	{
		string key = "SCAPI_Tapjoy_Cohort_" + cohort.ToString();
		string customValue = onCohortConvert != null ? onCohortConvert(value) : string.Empty;

		// The stored raw value is compared, not the bucket text. A first call always sends unless
		// the value is -1, and a move from 137 to 138 crowns sends again even though both give
		// "100~ Crowns".
		if (PlayerPrefs.GetInt(key, -1) == value) {
			return;
		}

		Debug.Log (string.Format ("$$$$ [Tapjoy] Send cohort {0}, value = {1}, custom = {2},",
			cohort, value, customValue));
		
		PlayerPrefs.SetInt(key, value);
		
		switch (cohort) {
		case Cohort.Level:
			Tapjoy.SetUserLevel(value);
			break;
		case Cohort.Friends:
			TapjoyUnity.Tapjoy.SetUserFriendCount(value);
			break;
		default:
			Tapjoy.SetUserCohortVariable ((int)cohort, customValue);
			break;
		}
	}
	
	public override void Open()
	{
	
	}

	public override bool Done(string res)
	{

		enable = SingletonMonoBehaviour<ServerClient>.Instance.ProductionEnvironment;
		
		Tapjoy.SetDebugEnabled (false);
		
		if (enable) {
			
			SCAPI_UserProfile._USER_PROFILE userProfile = SCAPI_UserProfile.Data.USER_PROFILE;
			
			Tapjoy.SetAppDataVersion( ServerClient.AppVersion.ToString() );
			
			Tapjoy.SetUserID( userProfile.user_id.ToString() );

			SetCohort(Cohort.Level, userProfile.rank, null);
			SetCohort(Cohort.Friends, SCAPI_StageInfo.Data.GAME_FRIEND_STAGE_DATA.Count, null);
			// Buckets of 50: 137 stars gives (137/50)*50 = 100, so "100~ Crowns".
			SetCohort(Cohort.Crowns, userProfile.total_stars, x => {
				return string.Format("{0}~ Crowns", (x / 50) * 50 );
			});
			SetCohort(Cohort.Cleared, userProfile.stage_clear, x => {
				// Above 20 the buckets are 20 wide, otherwise 10 wide: 15 gives "10~", 20 gives
				// "20~", 47 gives "40~".
				return string.Format("{0}~ Cleared", 20 < x ? (x / 20) * 20 : (x / 10) * 10 );
			});
		}
		
		return true;
	}
}
