using System.Collections.Generic;
using LitJson;

/// <summary>
/// The game's settings from the server: feature switches, web page addresses and patch files.
/// </summary>
public class SCAPI_Config : SCAPI_Base
{
	[System.Serializable]
	public class _GAME_CONFIG
	{
		public int enabledCroProCollaboration;
		public int enableGallerexConnect;
		public int enable_cs_detail;
		public int friend_invite_flag;
		public int serial_code_flag;
		public int adjust_link_id;
		public string tos_base_url = string.Empty;
		public string tos_name = string.Empty;
		public string webview_url_commercial_law;
		public string webview_url_cs;
		public string webview_url_event_schedule;
		public string webview_url_help;
		public string webview_url_license;
		public string webview_url_masters_event_schedule;
		public string webview_url_masters_help;
		public string webview_url_notice;
		public string webview_url_official_community_gallerex;
		public string webview_url_official_line;
		public string webview_url_official_site;
		public string webview_url_official_twitter;
		public string webview_url_recommended_games;
		public string webview_url_review;
		public string webview_url_rule;
		public string webview_url_settlement_law;
		public string webview_url_stars_reward;
		public string webview_url_stars_reward2;
		public string webview_url_week_schedule;
	}

	[System.Serializable]
	public class Config
	{
		public int RESULT;
		public _GAME_CONFIG GAME_CONFIG = new _GAME_CONFIG();
		public List<DownloadPatchFile> PATCH_FILE_LIST = new List<DownloadPatchFile>();
		public long CURRENT_TIME;
	}

	public static Config Data;

	/// <summary>
	/// The patch files of the config that the player has not downloaded yet.
	/// </summary>
	public static List<DownloadPatchFile> PatchFiles = new List<DownloadPatchFile>();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet("/config/game", null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<Config>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		return Data.RESULT == RESULT_OK;
	}

	/// <summary>
	/// Lists in PatchFiles the config's patch files that SaveData.Data.patchFileList lacks.
	/// </summary>
	public static void UpdatePatchFiles()
	{
		PatchFiles.Clear();
		if (Data == null) {
			return;
		}
		foreach (DownloadPatchFile patch in Data.PATCH_FILE_LIST) {
			if (!SaveData.Data.patchFileList.Contains(patch.name)) {
				PatchFiles.Add(patch);
			}
		}
	}

	/// <summary>
	/// true when a patch file of this category (its name's start) is still to be downloaded.
	/// </summary>
	public static bool UpdatePatchFiles(string category)
	{
		UpdatePatchFiles();
		return PatchFiles.Exists(patch => patch.name.StartsWith(category));
	}
}
