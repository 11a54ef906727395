/*
 * Drives a name-entry dialog as a small state machine. In INPUT the OK button runs ButtonCallback,
 * which checks the typed name, stores it in SaveData, sends a USER_NAME request and moves to WAIT.
 * Update then polls ServerClient each frame until it is no longer busy and branches on the result.
 * Result 1 closes the dialog and fires this object's EventObject callback, two error codes open a
 * popup (POPUP) that ButtonCallbackError closes back to INPUT, and any other result clears the
 * stored name and returns to INPUT.
 */
using UnityEngine;

public class UserName : MonoBehaviour {
	/// <summary>
	/// Placeholder shown in the label whenever the input is empty or reset.
	/// </summary>
	static readonly string default_name = "名前を入力してください";
	
	enum SEQ {
		INPUT = 0,
		WAIT,
		POPUP,
	};
	/// <summary>
	/// Starts at INPUT, the enum's zero value. ButtonCallback moves it to WAIT, Update leaves WAIT
	/// for POPUP or INPUT, and ButtonCallbackError returns POPUP to INPUT.
	/// </summary>
	SEQ Seq;
	
	InputObject iobj;
	
	UILabel label;
	
	GameObject popup;
	
	// Use this for initialization
	void Awake () {
	}
	
	void Start () {
		ButtonObject button;
		button = transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		button.callBack = ButtonCallback;
		button.callBackParam = 0;
		
		MenuUtil.SetBool(gameObject, null, "switch", true);
		
		Transform trans = transform.Find("pos/input/input_txt");
		iobj = trans.GetComponent<InputObject>();
		iobj.TouchEraseString = true;
		// Input is capped at eight characters, and touching the field erases the current text.
		iobj.MaxText = 8;
		iobj.InputString = string.Empty;
		
		label = trans.GetComponent<UILabel>();
		if(label != null) {
			label.text = default_name;
		}
		// 名前未設定とする
		SaveData.Data.UserName = string.Empty;
	}
	
	// Update is called once per frame
	void Update () {
		switch(Seq) {
		case SEQ.INPUT:
			break;
			
		case SEQ.WAIT:
			// The server result is only read once ServerClient reports it is no longer busy.
			if( !ServerClient.Instance.IsBusy() ) {
				switch(SCAPI_UserName.Data.RESULT) {
				case 1:
					// On success the dialog is switched off and the owner is notified through the
					// EventObject on this same GameObject.
					MenuUtil.SetBool(gameObject, null, "switch", false);
					EventObject eobj = GetComponent<EventObject>();
					if(eobj.callBack != null) {
						eobj.callBack(eobj.callBackParam);
					}
					break;
				
				case -9112:
				case -9005:
					// 禁止文字が入ってる
					Object prefab;
					prefab = Resources.Load("menu/menu_common/common_popup_1btn") as GameObject;
					// The popup is parented under the object named Panel_Center_Center and takes
					// the prefab's layer on the next line.
					GameObject popup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), (GameObject)prefab);
					MenuUtil.SetLayer(popup, ((GameObject)prefab).layer);
					
					ButtonObject popup_button;
					popup_button = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					if(popup_button != null ) {
						popup_button.callBackParam = 0;
						popup_button.callBack = ButtonCallbackError;
					}
					MenuUtil.LabelText(popup, "pos/title_txt", 
					                   SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "uncr_error_title"),
					                   false
					                   );
					
					MenuUtil.LabelText(popup, "pos/txt", 
					                   SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "uncr_error_taboo_txt"),
					                   false
					                   );
					// POPUP keeps both Update and ButtonCallback idle until ButtonCallbackError
					// closes the popup. The field keeps a reference so the popup can be destroyed
					// later.
					Seq = SEQ.POPUP;
					this.popup = popup;
					
					MenuUtil.SetBool(this.popup, null, "switch", true);
					break;
				
				default:
					// 名前を確定されなかったとする
					SaveData.Data.UserName = string.Empty;
					Seq = SEQ.INPUT;
					// On any other result the typed text is discarded as well as the saved name.
					iobj.InputString = string.Empty;
					if(label != null) {
						label.text = default_name;
					}
					break;
				}
			}
			break;
			
		case SEQ.POPUP:
			break;
		}
	}
	
	/// <summary>
	/// Buttons the callback error.
	/// </summary>
	/// <param name='idx'>
	/// Idx.
	/// </param>
	void ButtonCallbackError(int idx, int param) {
		// Acts only while the error popup is open, so extra presses after it closes do nothing.
		if(Seq == SEQ.POPUP && popup != null) {
			MenuUtil.SetBool(popup, null, "switch", false);
			MenuUtil.DestroyObject(popup, 10);	// 10[frame]後に削除
			popup = null;
			Seq = SEQ.INPUT;
		}
	}
	/// <summary>
	/// Buttons the callback.
	/// </summary>
	/// <param name='idx'>
	/// Idx.
	/// </param>
	void ButtonCallback(int idx, int param) {
		if(iobj == null) {
			return;
		}
		// Presses are ignored while the on-screen keyboard is up or a request is pending, so a
		// second request cannot be sent while one is waiting.
		if(iobj.IsShowKeyboard()) {
			return;
		}
		if(Seq != SEQ.INPUT) {
			return;
		}
		// Input that ServerClient.EnableUserName rejects is ignored with no feedback. An empty
		// name resets the label to the placeholder.
		if( !ServerClient.EnableUserName(iobj.InputString) ) {
			return;
		}
		if(string.IsNullOrEmpty(iobj.InputString)) {
			// 名前未設定とする
			iobj.InputString = string.Empty;
			if(label != null) {
				label.text = default_name;
			}
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		
		// 確定した名前を保存
		SaveData.Data.UserName = string.Copy(iobj.InputString);
		// The name is saved before the request is sent, and Update clears it again if the server
		// does not return 1.
		ServerClient.Instance.Request(ServerClient.SEQ.USER_NAME);
		
		Seq = SEQ.WAIT;
	}
}
