using System;
using UnityEngine;

namespace ServerClientAPI
{
	/// <summary>
	/// RESULT values of the server's replies.
	/// </summary>
	public enum ResultCode
	{
		SUCCESS = 1,
	}
}

/// <summary>
/// Holds the reply's result check. It sits under SCAPI_Base only so that SCAPI_Base can nest the
/// enum ResultCode beside this method of the same name.
/// </summary>
public class SCAPI_Result
{
	protected ServerClient sc;

	/// <summary>
	/// Records the reply's RESULT on the client (ServerClient.ErrorCode).
	/// </summary>
	protected void ResultCode(int result)
	{
		SingletonMonoBehaviour<ServerClient>.Instance.ErrorCode = result;
	}
}

/// <summary>
/// One server API: Open builds the path and sends it through ServerClient, Done reads the reply.
/// </summary>
public class SCAPI_Base : SCAPI_Result
{
	public const int RESULT_OK = 1;

	public enum ResultCode
	{
		SUCCESS = 1,
		DIVER_GEM_LACK = -5001,
		INVALID_COUNT = -5002,
		MAX_USAGE = -5003,
	}

	public enum EResult
	{
		SUCCESS = 1,
	}

	public enum SCAPIError
	{
		SUCCESS = 1,
		NEED_APPLICATION_UPDATE = -9001,
		SERVER_ERROR_OTHER = -9999,
	}

	public enum RESULT_TYPE
	{
		SUCCESS = 1,
		// 試合中
		WARNING_EXIST = 2,
	}

	public enum enumCurrencyId
	{
		GIFT_POINT = 1,
		GAME_POINT = 2,
		BUY_POINT = 3,
	}

	/// <summary>
	/// Called once by the API's Done on success, then cleared.
	/// </summary>
	public Action OnSuccess;
	public Action OnError;

	/// <summary>
	/// ServerTime of the last successful reply; 0 has the next check ask the server again.
	/// </summary>
	public long last_access_at = 0;

	public SCAPI_Base() {}

	public virtual void Open()
	{
	}

	/// <summary>
	/// true: the reply is taken; false: the request failed.
	/// </summary>
	public virtual bool Done(string res)
	{
		return true;
	}

	/// <summary>
	/// The request that follows this one; NONE ends the chain.
	/// </summary>
	public virtual ServerClient.SEQ Next()
	{
		return ServerClient.SEQ.NONE;
	}

	public virtual void OnHttpError(WWW www)
	{
	}

	protected void UpdateTime(long time)
	{
		SingletonMonoBehaviour<ServerClient>.Instance.ServerTime = time;
	}

	protected void UpdateToken(string token)
	{
		// A reply without a new token keeps the current one.
		if (!string.IsNullOrEmpty(token)) {
			SingletonMonoBehaviour<ServerClient>.Instance.ACCESS_TOKEN = token;
		}
	}

	protected void OnSuccessOneShot()
	{
		Action action = OnSuccess;
		OnSuccess = null;
		OnError = null;
		if (action != null) {
			action();
		}
	}

	protected void OnErrorOneShot()
	{
		Action action = OnError;
		OnSuccess = null;
		OnError = null;
		if (action != null) {
			action();
		}
	}

	protected int DeviceID()
	{
		switch (Application.platform) {
		case RuntimePlatform.IPhonePlayer:
			return 1;
		case RuntimePlatform.Android:
			return 2;
		}
		return 0;
	}

	protected string LanguageID()
	{
		return "JA";
	}

	protected string PushRegistrationID()
	{
		// Empty until the device has registered for push notices.
		return AndroidUtilManager.bRegist ? WWW.EscapeURL(AndroidUtilManager.regID) : "0";
	}

	protected int MarketID()
	{
		return SingletonMonoBehaviour<ServerClient>.Instance.MarketID;
	}

	protected string DeviceUUID()
	{
		return SingletonMonoBehaviour<ServerClient>.Instance.DeviceUUID;
	}
}
