// Stands in for the Adstir rewarded-video plug-in: calls are logged; no ad ever loads, so no
// video is shown and no reward callback is ever called.
using UnityEngine;

public class AdstirVideoReward
{
	public delegate void AdstirVideoRewardDelegate(int spot);

	public static AdstirVideoRewardDelegate OnLoad;
	public static AdstirVideoRewardDelegate OnFailToLoad;
	public static AdstirVideoRewardDelegate OnComplete;
	public static AdstirVideoRewardDelegate OnCancel;
	public static AdstirVideoRewardDelegate OnClose;

	public static void SetMediaUserID(string userId) { Log("SetMediaUserID " + userId); }
	public static void Init(string media, int[] spots) { Log("Init " + media + " " + string.Join(",", spots)); }
	public static void Load(int spot) { Log("Load " + spot); }
	public static void Show(int spot) { Log("Show " + spot); }
	public static void AndroidPause() { Log("AndroidPause"); }
	public static void AndroidResume() { Log("AndroidResume"); }

	static void Log(string text) { Debug.Log("[Adstir] " + text); }
}
