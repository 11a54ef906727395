using System;
using UnityEngine;

/// <summary>
/// Checks the app version with the server; when an update is required the store page opens and
/// the game goes no further, else the callback runs.
/// </summary>
public class ForceUpdateCheck : SingletonMonoBehaviour<ForceUpdateCheck>
{
	private Action onLatest;
	private bool waiting = false;

	public void Request(Action onLatest)
	{
		this.onLatest = onLatest;
		waiting = true;
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.VERSION_CHECK);
	}

	void Update()
	{
		if (!waiting || SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
			return;
		}
		waiting = false;
		if (SCAPI_VersionCheck.RESULT == (int)SCAPI_Base.SCAPIError.NEED_APPLICATION_UPDATE) {
			Application.OpenURL(SCAPI_VersionCheck.UpdateURL);
			return;
		}
		if (onLatest != null) {
			onLatest();
		}
	}
}
