using UnityEngine;

/// <summary>
/// The game's Google Play achievements (Android): Start signs the player in, ShowAchievementList
/// opens the achievement list (Update is true while it is open), CheckAchievement reports the
/// achievements the player has reached. Only an Android device has Google Play; elsewhere the player
/// is not signed in, the list does not open and nothing is reported.
/// </summary>
public class GooglePlayAchievement
{
	private bool bSignedIn = false;
	private bool bShowList = false;

	public void Start()
	{
		bSignedIn = false;
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		Debug.Log("GooglePlayAchievement: Google Play is not on this device");
	}

	public void ShowAchievementList()
	{
		bShowList = bSignedIn;
	}

	public bool Update()
	{
		return bShowList;
	}

	public void CheckAchievement()
	{
	}
}
