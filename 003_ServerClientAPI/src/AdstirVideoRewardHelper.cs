/*
 * Drives a rewarded video ad through AdstirVideoReward, using the media id and spot of the first
 * dream box entry, and asks the server for the reward once a video completes. Start wires the SDK
 * callbacks and requests a load; the loaded flag, set by OnLoad and cleared by the fail, complete
 * and cancel callbacks, gates Show. Sound is paused while a video plays and resumed by the
 * complete, cancel and close callbacks. After completion a coroutine on RootController waits for
 * ServerClient to go idle and shows the reward in a popup.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class AdstirVideoRewardHelper : MonoBehaviour
{
	private string media;
	private bool loaded = false;
	private bool paused = false;
	private bool initialized = false;
	private int spot = 1;

	public bool Loaded
	{
		get
		{
			return this.loaded;
		}
	}

	public void Start ()
	{
		var responseNoLoginStart = SCAPI_DreamBoxEntrance.Data;
		// With no dream box data the SDK is not initialised, so initialized stays false and the
		// pause and resume hooks skip the SDK.
		if (responseNoLoginStart == null || responseNoLoginStart.DREAM_BOX_LIST == null || responseNoLoginStart.DREAM_BOX_LIST.Count == 0)
		{
			return;
		}
		
		var dreamBoxInfo = responseNoLoginStart.DREAM_BOX_LIST.First();

		if (!string.IsNullOrEmpty(dreamBoxInfo.MediaId))
		{
			this.media = dreamBoxInfo.MediaId;
			this.spot = dreamBoxInfo.SpotNo;
			AdstirVideoReward.Init(media, new int[]{ this.spot });
			AdstirVideoReward.OnLoad = OnLoad;
			AdstirVideoReward.OnFailToLoad = OnFailToLoad;
			AdstirVideoReward.OnComplete = OnComplete;
			AdstirVideoReward.OnCancel = OnCancel;
			AdstirVideoReward.OnClose = OnClose;
			this.initialized = true;
			// Callbacks are assigned before the first load so OnLoad can set loaded.
			this.Load ();
		}
	}

	public void Load ()
	{
		if (!this.loaded)
		{
			AdstirVideoReward.Load (this.spot);
		}
	}

	public void Show ()
	{
		if (this.loaded)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.Pause (true);
			AdstirVideoReward.Show (this.spot);
		}
	}

	public void OnLoad (int spot)
	{
		this.loaded = true;
	}

	public void OnFailToLoad (int spot)
	{
		this.loaded = false;
	}

	public void OnComplete (int spot)
	{
		// Started on RootController, so the request coroutine runs on that object rather than on
		// this component.
		SingletonMonoBehaviour <RootController>.Instance.StartCoroutine(DreamBoxRewardRequest());
		SingletonMonoBehaviour<SoundManager>.Instance.Pause (false);
		this.loaded = false;
		SingletonMonoBehaviour <ServerClient>.Instance.APIs [ServerClient.SEQ.USER_SUMMARY_INFOMATION].last_access_at = 0L;
	}

	public void OnCancel (int spot)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.Pause (false);
		this.loaded = false;
	}

	/// <summary>
	/// Closing starts the next load, so another video can be ready for the following Show.
	/// </summary>
	public void OnClose (int spot)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.Pause (false);
		this.Load ();
	}

	public void OnApplicationPause ()
	{
		this.paused = true;
		if(this.initialized) {
			AdstirVideoReward.AndroidPause ();
		}
	}

	/// <summary>
	/// A pause only sets the flag; the next Update resumes the SDK once and clears it.
	/// </summary>
	public void Update()
	{
		if (this.paused)
		{
			this.paused = false;
			if(this.initialized) {
				AdstirVideoReward.AndroidResume ();
			}
		}
	}

	private IEnumerator DreamBoxRewardRequest()
	{
		SingletonMonoBehaviour <ServerClient>.Instance.Request (ServerClient.SEQ.DREAM_BOX_REWARD);
		// Waits frame by frame until ServerClient is no longer busy before reading the reward
		// response.
		while (SingletonMonoBehaviour <ServerClient>.Instance.IsBusy ()) {
			yield return new WaitForEndOfFrame();
		}
		
		var rewardResponse = SCAPI_DreamBoxReward.Data;
		
		// A missing reward logs an error and shows the error popup in place of the reward popup.
		if(rewardResponse.DREAM_BOX_REWARD == null)
		{
			Debug.LogError("夢箱報酬データが取得できませんでした");
			PopupFactory.CommonPopup("", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dream_box_popup_error_title")
			                         ,SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dream_box_popup_error_message"));
			yield break;
		}
		
		var dreamBoxRewardItem = rewardResponse.DREAM_BOX_REWARD;
		var exchangeItemInfo = new ExchangeItemInfo();
		
		exchangeItemInfo.title = dreamBoxRewardItem.presentSubject;
		exchangeItemInfo.content = dreamBoxRewardItem.presentMessage;
		exchangeItemInfo.itemType = dreamBoxRewardItem.presentItemCategory;
		exchangeItemInfo.itemIcon = dreamBoxRewardItem.presentItemIcon;
		exchangeItemInfo.itemID = dreamBoxRewardItem.presentItemId;
		exchangeItemInfo.diverID = dreamBoxRewardItem.presentItemId;
		
		PopupFactory.DreamBoxRewardPopup("", exchangeItemInfo);
	}
}
