/*
 * Fetches the banner list without a session, records the server time and the result, and keeps the
 * parsed reply in the static Data for the home screen to read.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The home screen's banners.
/// </summary>
public class SCAPI_BannerList : SCAPI_Base
{
	[System.Serializable]
	public class _BANNER_LIST
	{
		public int id;
		public int app_market_id;
		public string banner_image;
		public int banner_link_type;
		public string banner_link_url;
		public long enabled_at;
	}

	[System.Serializable]
	public class BannerList
	{
		public int RESULT;
		public List<_BANNER_LIST> BANNER_LISTS = new List<_BANNER_LIST>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	/// <summary>
	/// Null until the first reply is parsed; each reply replaces it whole, a failed one too.
	/// </summary>
	public static BannerList Data;

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet("/notice/list/banner", null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<BannerList>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		return Data.RESULT == RESULT_OK;
	}
}
