/*
 * One serial-code campaign entry in a list. Initialize shows the event's title, end time,
 * registration limit and optional banner, and stores the event together with a submit callback.
 * Focusing the input raises onFocus with the event. The OK button passes the event and the typed
 * code to the stored callback.
 */
using System;

using UnityEngine;

public class option_campaign_list : MonoBehaviour
{
	[SerializeField] UILabel title;
	[SerializeField] UILabel timeLimit;
	[SerializeField] UILabel caution;
	[SerializeField] UITexture banner;
	[SerializeField] InputObject input;

	private ServerClientAPI.ResponseData.SerialCodeEvents data;
	public ServerClientAPI.ResponseData.SerialCodeEvents Data
	{
		get
		{
			return data;
		}
	}

	private Action<ServerClientAPI.ResponseData.SerialCodeEvents, string> callback;

	public Action<ServerClientAPI.ResponseData.SerialCodeEvents> onFocus;

	public void Initialize( ServerClientAPI.ResponseData.SerialCodeEvents data, Action<ServerClientAPI.ResponseData.SerialCodeEvents, string> callback )
	{
		this.data = data;
		this.callback = callback;

		this.title.text = data.event_title.ReplaceBRtoLF();

		this.timeLimit.text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "cr_span" ), SingletonMonoBehaviour<ServerClient>.Instance.GetTimeString( data.end_at, "yyyy/MM/dd HH:mm:ss" ) );
		// The registration limit is inserted into the message template as its format argument.
		this.caution.text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "cr_present_max" ), data.regist_limit_count );

		if( !string.IsNullOrEmpty( data.banner_url ) )
		{
			SingletonMonoBehaviour<WebFileManager>.Instance.Texture( banner.gameObject, null, data.banner_url, WebFileManager.TYPE.BANNER );
		}

		// The lambda reads onFocus only when focus happens, so the handler can be assigned after
		// Initialize.
		this.input.onFocus = () => {
			onFocus.Call( data );
		};
	}

	public void OnClickOkButton()
	{
		callback.Call( data, this.input.InputString );
	}

	public void CloseInput()
	{
		this.input.Close();
	}
}
