// Stands in for the Adstir rewarded-video plug-in: calls are logged; no ad network is reached. A
// spot given to Init loads at once (OnLoad), and a loaded video that is shown plays to the end
// (OnComplete, then OnClose). The reward is the game server's to give.
using System.Collections.Generic;
using UnityEngine;

public class AdstirVideoReward
{
	public delegate void AdstirVideoRewardDelegate(int spot);

	public static AdstirVideoRewardDelegate OnLoad;
	public static AdstirVideoRewardDelegate OnFailToLoad;
	public static AdstirVideoRewardDelegate OnComplete;
	public static AdstirVideoRewardDelegate OnCancel;
	public static AdstirVideoRewardDelegate OnClose;

	static readonly HashSet<int> spots = new HashSet<int>();
	static readonly HashSet<int> loaded = new HashSet<int>();

	public static void SetMediaUserID(string userId) { Log("SetMediaUserID " + userId); }
	public static void Init(string media, int[] spots)
	{
		Log("Init " + media + " " + string.Join(",", spots));
		AdstirVideoReward.spots.UnionWith(spots);
	}
	public static void Load(int spot)
	{
		Log("Load " + spot);
		if (!spots.Contains(spot))
		{
			OnFailToLoad?.Invoke(spot);
			return;
		}
		loaded.Add(spot);
		OnLoad?.Invoke(spot);
	}
	public static void Show(int spot)
	{
		Log("Show " + spot);
		if (!loaded.Remove(spot))
			return;
		Log("played to the end " + spot);
		OnComplete?.Invoke(spot);
		OnClose?.Invoke(spot);
	}
	public static void AndroidPause() { Log("AndroidPause"); }
	public static void AndroidResume() { Log("AndroidResume"); }

	static void Log(string text) { Debug.Log("[Adstir] " + text); }
}
