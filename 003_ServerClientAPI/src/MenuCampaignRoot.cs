/*
 * Lists the serial-code campaign events fetched from the server and lets the player redeem a code
 * for one of them. Start installs an EVENT_LIST success handler before sending the request. That
 * handler builds one row per displayed event, sorted by orderby_no, and ends the list with a
 * notice. A non-empty code typed into a row is sent as an EVENT_REGIST request, and the result is
 * shown in a one-button popup. Focusing one row closes the input on every other row.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

//プレゼント交換
public class MenuCampaignRoot : MonoBehaviour
{
	/// <summary>
	/// UI が配置されるスクロールビュー
	/// </summary>
	[SerializeField] private UIScrollView scrollView;

	/// <summary>
	/// UI のグリッド
	/// </summary>
	[SerializeField] private UIGrid grid;

	/// <summary>
	/// キャンペーンリストのプレハブ
	/// </summary>
	[SerializeField] private GameObject option_campaign_list;

	/// <summary>
	/// キャンペーンアナウンスのプレハブ
	/// </summary>
	[SerializeField] private GameObject option_campaign_notice;

	/// <summary>
	/// シリアルコードイベントのリスト
	/// </summary>
    private List<option_campaign_list> serialCodeEventList;


    // ボタンの表示設定
    private void Awake()
    {
        // The back button built here returns through Menu.ChangeMenu, which also updates header
        // and footer, unlike OnClickBackButton further down.
        ButtonObject btn_up = this.gameObject.transform.Find("btn_back").GetComponent<ButtonObject>();
        btn_up.callBack= delegate(int num, int param){
					Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
				};
		btn_up.enableBack();
    }

    // 初期化
	void Start()
	{
    	// シリアルコードイベントを取りに行く
		SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.EVENT_LIST].OnSuccess = () =>
		{
			InitializeSerialCodeEvents();
		};
		SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.EVENT_LIST );
	}

    // リストの作成
	private void InitializeSerialCodeEvents()
	{
		serialCodeEventList = new List<option_campaign_list>();

		// 表示するイベントのみにして、orderby で並び変え
		foreach ( var data in from datas in SCAPI_EventList.Data.SERIAL_CODE_EVENTS where datas.display_flag == 1 orderby datas.orderby_no select datas )
		{
			var list = NGUITools.AddChild( scrollView.gameObject, option_campaign_list ).GetComponent<option_campaign_list>();

			// Null or empty input never reaches the server; it opens the input error popup
			// instead.
			list.Initialize( data, (ServerClientAPI.ResponseData.SerialCodeEvents selectEvent, string inputString) =>
				{
					if ( string.IsNullOrEmpty( inputString ) == false )
					{
						SendSerialCode( selectEvent, inputString );
					}
					else
					{
						// 何も入力されていないとき
						OpenPopup( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "cr_error" ), SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "cr_error_input" ) );
					}
				} );

			// フォーカスされているシリアルコード入力以外を閉じる
			list.onFocus = ( ServerClientAPI.ResponseData.SerialCodeEvents focusData ) =>
				{
					// The list is read when focus happens, not when the handler is made, so it
					// includes rows added after this one. Rows with the same serial_master_id as
					// the focused one stay open.
					foreach ( var serialData in serialCodeEventList )
					{
						if ( serialData.Data.serial_master_id != focusData.serial_master_id )
						{
							serialData.CloseInput();
						}
					}
				};

			serialCodeEventList.Add( list );
		}

		// アナウンスを表示
		var notice = NGUITools.AddChild( scrollView.gameObject, this.option_campaign_notice).GetComponent<option_campaign_notice>();
		notice.Initialize( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "cr_present_notice_title" ), SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "cr_present_notice" ) );

        // The scroll position is reset and the grid repositioned only once, after every child has
        // been added.
        scrollView.ResetPosition();
        grid.Reposition();
	}

	// シリアルコードを送信
	private void SendSerialCode( ServerClientAPI.ResponseData.SerialCodeEvents selectEvent, string inputString )
	{
        int serialCodeId = selectEvent.serial_master_id;
        // The typed text goes through ServerClient.RequestString and is then URL-escaped before
        // sending.
        string code = WWW.EscapeURL( ServerClient.RequestString( inputString ) );

		var api = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.EVENT_REGIST];

		// The lambda reads RESULT when the error fires, so it sees the code from this request's
		// response.
		api.OnError = () => SendSerialCodeOnError( SCAPI_EventRegist.Data.RESULT );
		api.OnSuccess = () => SendSerialCodeOnSuccess();

		SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.EVENT_REGIST,
                                                  serialCodeId,
                                                  code);
	}

	// シリアルコードの送信に成功したとき
	private void SendSerialCodeOnSuccess()
	{
		OpenPopup( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "cr_ok" ), SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "cr_ok_info" ) );
	}

	// シリアルコードの送信に失敗したとき
	private void SendSerialCodeOnError( int errorCode )
	{
		// Only these four codes produce a popup; any other error code shows nothing from here.
		switch ( errorCode )
		{
		// コードが正しくない
		case -7001:
		case -9112:
			OpenPopup( string.Empty, SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "cr_error_code" ) );
			break;

		// 受け取り済み
		case -7004:
		case -7003:
			OpenPopup( string.Empty, SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "cr_error_regist" ) );
			break;
		}
	}

	/// <summary>
	/// ポップアップを開く
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="description">Description.</param>
	private void OpenPopup( string title, string description )
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

		var popupViewer = Menu.MenuSubRoot.OpenPopup( 4, null, false ); 
		popupViewer.m_title.text = title;
		popupViewer.m_description.text = description;

		// Button 0 closes the popup through MenuSubRoot with the OK sound.
		popupViewer.SetButtonCallback( 0, () => { 
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			Menu.MenuSubRoot.ClosePopup();
		} );

		popupViewer.m_button1.enableBack();
	}


	/// <summary>
	/// Switches the sub-menu directly, without the header and footer updates that Menu.ChangeMenu
	/// performs.
	/// </summary>
	public void OnClickBackButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.MENU_SELECT );
	}
}
