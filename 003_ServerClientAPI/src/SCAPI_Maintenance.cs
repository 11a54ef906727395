/*
 * Checks the server's maintenance state. Done accepts the reply either wrapped under a body key or
 * unwrapped, then updates time and result code. It returns true only when the result is 1 and
 * maintenance is off. If maintenance is on, it opens the scene's MaintenancePopup; if the result
 * fails, the reply is re-read into DataError.
 */
using System;
using LitJson;

public class SCAPI_Maintenance : SCAPI_Base {

	public static	Maintenance Data;
	public static	MaintenanceError DataError = new MaintenanceError();

	[Serializable]
	public class _MAINTENACE_DATA
	{
		public bool maintenance;
		public int maintenance_type;
		public string maintenance_message;
		public string maintenance_image;
		// URLを動的変更
		public string webview_url_official_site = "https://official-site.example";
		public string webview_url_cs = "https://official-site.example/app/dynamic/support/";
		public string store_url_ios = "http://itunes.apple.com/jp/app/APP_NAME/idAPP_ID?mt=8";
		public string store_url_android = "https://play.google.com/store/apps/details?id=APP_PACKAGE_ID";
	}
	
	[Serializable]
	public class Maintenance
	{
		public	int					RESULT;
		public	_MAINTENACE_DATA	MAINTENANCE_DATA;
		public	long				CURRENT_TIME;
	}
	
	public class MaintenanceError
	{
		public	int		RESULT;
		public	string	ERROR_MESSAGE = string.Empty;
		public	long	CURRENT_TIME;
	}
	
	public class MaintenanceAddBody
	{
		public	Maintenance	body;
	}

	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectGet_Maintenance("/config/maintenance");
	}
	
	public override bool Done(string res)
	{
		MaintenanceAddBody data_add_body = JsonMapper.ToObject<MaintenanceAddBody>(res);
		// A null body means the reply was not wrapped, so the whole text is parsed again as a
		// Maintenance.
		if (data_add_body.body != null)
		{
			Data = data_add_body.body;
		}
		else
		{
			Data = JsonMapper.ToObject<Maintenance>(res);
		}
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		if(1 == Data.RESULT)
		{
			// Maintenaceが入ってたらメンテ扱いで処理を止める
			if(Data.MAINTENANCE_DATA.maintenance)
			{
				UnityEngine.Object.FindObjectOfType<MaintenancePopup>().OpenPopup();
				return false;
			}
			return true;
		}
		else
		{
			DataError = JsonMapper.ToObject<MaintenanceError>(res);
			return false;
		}

	}
}
