/*
 * Runs the password-based data transfer screen as a frame-driven state machine: Seq picks the
 * phase, SubSeq the step within it, and Update dispatches on Seq. SELECT builds the input form and
 * then idles at SubSeq 1 until button callbacks act. Confirming a non-empty input switches to
 * SEND, which stores the password on ServerClient, requests USER_TRANSFER_PASSWORD and polls until
 * the client is idle. Success shows a popup with the transfer code and password; confirming it
 * waits 20 frames, removes the popup and returns to SELECT step 1. Every failure goes through
 * callErrorPopup, which shows a one-button popup and then resumes at the Seq and SubSeq it saved.
 */
using UnityEngine;

public class MenuDataTransferRoot : MonoBehaviour {
	public enum SEQ
	{
		ERROR = -2,
		WAITE = -1,
		SELECT = 0,
		SEND = 10,
		END = 99999,
	};
	/// <summary>
	/// Where UpdateErrorPopup resumes after the popup closes; callErrorPopup always overwrites this
	/// before use.
	/// </summary>
	private int ErrorPopupNextSeq = (int)SEQ.ERROR;
	private int Seq;
	private int BackSeq;
	private int SubSeq;
	private int WaitCount;
	private InputObject inputObj;
	private GameObject popupObj;
	private int ErrorID;
	private int ErrorPopupNextSubSeq;
	enum ERROR_ID{
		NONE=0,
		NETWORK_ERROR=1,
		CODE_ERROR=2,
		CODE_ERROR_TERM=3,
		CODE_EMPTY=4,
	};


	/// <summary>
	/// Seq 0 is SELECT, so Start's assignment repeats the same state.
	/// </summary>
	void Awake() {
		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;
	}
	
	void Start ()
	{
		Seq = (int)SEQ.SELECT;
	}

	void Update ()
    {
		switch(Seq){
		case (int)SEQ.WAITE:
			// The countdown runs until WaitCount goes negative, so SetWait(x, 20) resumes at x on
			// the 21st Update (20→19…→0→-1).
			if((--WaitCount)<0){
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		case (int)SEQ.ERROR:
			UpdateErrorPopup();
			break;
		case (int)SEQ.SELECT:
			UpdateDataTransferSelect();
			break;
		case (int)SEQ.SEND:
			UpdateSend();
			break;
		}
	}
	
	void InitDataTransferSelect(){
		GameObject root = base.gameObject;
		// The callback parameter sets the action in selectCallback: 0 goes back, 1 confirms, and 2
		// is the input field's own parameter, which does nothing there.
		ButtonObject b = root.transform.Find("btn_back").GetComponent<ButtonObject>();
		if( b != null ){
			b.callBackParam = 0;
			b.callBack = this.selectCallback;
			b.enableBack();
		}
		b = root.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if( b != null ){
			b.callBackParam = 1;
			b.callBack = this.selectCallback;
		}
		// OK stays hidden until callbackInput reports input.
		MenuUtil.Active( root, "pos/btn_ok", false );
		GameObject obj = root.transform.Find("pos/input/input_txt").gameObject;
		InputObject inputObj = obj.GetComponent<InputObject>();
		inputObj.MaxText = 10;
		inputObj.keyboardType = TouchScreenKeyboardType.NumbersAndPunctuation;
		inputObj.InputString = "";
		inputObj.callBack = this.callbackInput;
		inputObj.callBackParam = 2;
		UILabel lob = obj.GetComponent<UILabel>();
		if( lob != null ){
			lob.text = inputObj.InputString;
		}
		// The local variable shadows the field until this line copies it over, and InitSend later
		// reads the field.
		this.inputObj = inputObj;
		// SubSeq 1 is an idle step, so the form is built only once.
		SubSeq ++;
	}
	void callbackInput( string str, int param )
	{
		// Any input callback shows OK; an input cleared back to empty is caught in selectCallback
		// as CODE_EMPTY.
		MenuUtil.Active( base.gameObject, "pos/btn_ok", true );
	}

	void UpdateDataTransferSelect(){
		switch(SubSeq){
		case 0:
			InitDataTransferSelect();
			break;
		case 1:
			break;
		}
	}

	void InitSend(){
		// The password must be on ServerClient before the request is sent.
		SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_PASSWORD = inputObj.InputString;
		// 引き継ぎ要求
		SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_TRANSFER_PASSWORD );
		SubSeq ++;
	}
	
	void InitPopup(){
		GameObject root = base.gameObject;
		GameObject parent = Resources.Load("menu/menu_option/option_transfer_popup") as GameObject;
		GameObject instance = NGUITools.AddChild(root,parent);
		MenuUtil.SetLayer(instance,parent.layer);
		ButtonObject b = instance.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if( b != null ){
			// Parameter 10 falls in selectCallback's popup range, which acts only at SubSeq 3.
			b.callBackParam = 10;
			b.callBack = this.selectCallback;
		}
		MenuUtil.LabelText( instance, "pos/code/input_txt", SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_CODE, false );
		MenuUtil.LabelText( instance, "pos/password/input_txt", SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_PASSWORD, false );
		MenuUtil.SetBool( instance, null, "switch", true );
		this.popupObj = instance;
		// Moves to SubSeq 3, which waits for the yes button.
		SubSeq ++;
	}

	void UpdateSend(){
		switch(SubSeq){
		case 0:
			InitSend();
			break;
		case 1:
			// Nothing happens until the client is no longer busy; each failure then returns to
			// SELECT at its idle step 1.
			if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()){
				if(SingletonMonoBehaviour<ServerClient>.Instance.IsError()){
					callErrorPopup(ERROR_ID.NETWORK_ERROR,(int)SEQ.SELECT,1);
				}else{
					// Result 1 moves on to the confirmation popup; codes not listed get the
					// network error text.
					switch (SCAPI_TransferCode.Data.RESULT) {
					case 1:
						SubSeq ++;
						break;
					case -9002:
					case -9001:
					case -9999:
					case -9112:
						// 入力されたコード・パスワードが不正
						callErrorPopup(ERROR_ID.CODE_ERROR,(int)SEQ.SELECT,1);
						break;
					case -1312:
						// 引継ぎ出来る期間を過ぎて80日間フォルダに移動されたコード
						callErrorPopup(ERROR_ID.CODE_ERROR_TERM,(int)SEQ.SELECT,1);
						break;
					default:
						callErrorPopup(ERROR_ID.NETWORK_ERROR,(int)SEQ.SELECT,1);
						break;
					}
				}
			}
			break;
		case 2:
			InitPopup();
			break;
		case 3:
			// 入力待ち
			break;

		// Reached after the yes button and the 20-frame wait; returning at SubSeq 1 keeps the
		// existing form instead of rebuilding it.
		case 4:
			// ポップアップ削除
			if( this.popupObj != null ){
				GameObject.Destroy( popupObj );
				this.popupObj = null;
			}
			Seq = (int)SEQ.SELECT;
			SubSeq = 1;
			break;
		}
	}

	private void InitErrorPopup(){
		GameObject root = base.gameObject;
		Menu.MenuSubRoot.OpenPopup(4, null, false);
		// The one-button popup is found by its clone name as a sibling of this object, so
		// OpenPopup must have placed it there.
		GameObject target = root.transform.Find("../common_popup_1btn(Clone)").gameObject;
		ButtonObject b = target.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if( b != null ){
			// Parameter -2 marks the error OK button in selectCallback.
			b.callBackParam = -2;
			b.callBack = this.selectCallback;
		}
		switch(ErrorID){
		case (int)ERROR_ID.CODE_EMPTY:
			MenuUtil.LabelText( target, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error"), false );
			MenuUtil.LabelText( target, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error_code"), false );
			break;
		case (int)ERROR_ID.CODE_ERROR:
			MenuUtil.LabelText( target, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error"), false );
			MenuUtil.LabelText( target, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error_code_illegal"), false );
			break;
		case (int)ERROR_ID.CODE_ERROR_TERM:
			MenuUtil.LabelText( target, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error"), false );
			MenuUtil.LabelText( target, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error_code_term"), false );
			break;
		case (int)ERROR_ID.NETWORK_ERROR:
		default:
			MenuUtil.LabelText( target, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error"), false );
			MenuUtil.LabelText( target, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error_net"), false );
			break;
		}
		SubSeq ++;
	}
	/// <summary>
	/// SubSeq 1 waits for OK, which selectCallback turns into step 2; step 2 then resumes the saved
	/// state.
	/// </summary>
	void UpdateErrorPopup(){
		switch(SubSeq){
		case 0:
			InitErrorPopup();
			break;
		case 1:
			break;
		case 2:
			Seq = ErrorPopupNextSeq;
			SubSeq = ErrorPopupNextSubSeq;
			break;
		}
	}
	/// <summary>
	/// Resetting SubSeq to 0 makes the next Update build the popup first.
	/// </summary>
	private void callErrorPopup(ERROR_ID error_id, int next_seq, int next_subseq){
		ErrorID = (int)error_id;
		ErrorPopupNextSeq = next_seq;
		ErrorPopupNextSubSeq = next_subseq;
		Seq = (int)SEQ.ERROR;
		SubSeq = 0;
	}

	private void selectCallback(int idx, int param){
		// All button input is ignored while waiting.
		if(Seq==(int)SEQ.WAITE){return;}
		// Closes the error popup only while it is at its waiting step.
		if( param == -2 && SubSeq == 1 ){
			Menu.MenuSubRoot.ClosePopup();
			SubSeq ++;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		if( 0<=param && param<10 ){
			if(Seq==(int)SEQ.SELECT && SubSeq==1){
				if(param==0){
					// 戻る
					ChangeScreen("back_to_menu");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}else if(param==1){
					// 決定
					if(!string.IsNullOrEmpty(inputObj.InputString)){
						ChangeScreen("send");
					}else{
						// An empty input opens CODE_EMPTY instead of sending; the OK sound plays
						// in both cases.
						callErrorPopup(ERROR_ID.CODE_EMPTY,(int)SEQ.SELECT,1);
					}
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}else if(param==2){
				}
			}
		}else if( 10<=param && param<99999 ){
			// pop up
			if(SubSeq == 3){
				MenuUtil.SetBool(popupObj, null, "switch", false);
				SetWait((int)SEQ.SEND,20);
				SubSeq ++;
			}
		}
	}

	private void SetWait(int nextSeq, int Count){
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)SEQ.WAITE;
	}

	private void ChangeScreen(string tag){
		if(Seq==(int)SEQ.WAITE){return;}
		if( tag == "back_to_menu" ){
			Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_SELECT);
			// Update has no END case, so this object stops doing anything after leaving.
			Seq = (int)SEQ.END;
			SubSeq = 0;
		}else if( tag == "send" ){
			Seq = (int)SEQ.SEND;
			SubSeq = 0;
		}
	}
}
