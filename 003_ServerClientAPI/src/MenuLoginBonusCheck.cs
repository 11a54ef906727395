/*
 * Decides, once per menu entry, whether to send a login request so that the server can grant a
 * day's login bonus. The decision uses the server's current time, the saved last access date and a
 * shared day-change flag. A caller creates the object and calls Update every frame until IsBusy
 * turns false. PREPARE either finishes at once or sends LOGIN and moves to EXECUTION. EXECUTION
 * reads the result and either completes or goes to SETUP_POPUP, which shows a one-button notice;
 * pressing OK changes to the login scene while IsBusy stays true.
 */
using UnityEngine;
using System;

/// <summary>
/// ログインボーナス チェック
/// </summary>
public class MenuLoginBonusCheck
{
	/// <summary>
	/// Current step; only Update and selectCallback change it, and the END case has no handling in
	/// Update, so it stays there.
	/// </summary>
	private Sequence Seq;
	/// <summary>
	/// Starts true so a caller polling IsBusy waits for PREPARE to decide; cleared only on the
	/// COMPLETE paths.
	/// </summary>
	private bool bBusy;

	/** ログインチェック開始時間 */
	private const int LOGIN_CHECK_HOUR = 4;  // 4時を過ぎたらボーナスチェックを開始

	/// <summary>
	/// Holds loginDayChange, which persists between checks, so one day change triggers only one
	/// request; also receives toMenuScreen before the scene change.
	/// </summary>
	private GlobalParamObject globalParamObject;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public MenuLoginBonusCheck()
	{
		this.Seq  = Sequence.PREPARE;
		this.bBusy = true;
		globalParamObject = SingletonMonoBehaviour<GlobalParamObject>.Instance;
	}
	
	/// <summary>
	/// デストラクタ
	/// </summary>
	~MenuLoginBonusCheck()
	{
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void Update()
	{
		// Cases set nextSeq and it is stored once after the switch, so each step runs on the next
		// Update at the earliest.
		MenuLoginBonusCheck.Sequence nextSeq = this.Seq;
		switch (this.Seq)
		{
			case Sequence.PREPARE:
				if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive == false)
				{
					// サーバー接続OFF
					this.bBusy = false;
					nextSeq = Sequence.COMPLETE;
				} else
				{
					// サーバー接続ON
					if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
					{
						// Waits while the ServerClient is busy; PREPARE repeats each frame until
						// it is free.
						long timeTick = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
						DateTime dtNow = SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(timeTick).ToLocalTime();
						DateTime dtLast = SaveData.GetLastAccessDate();
						long lastLoginTick = dtLast.Ticks;
						DateTime dtLastLocal = dtLast.ToLocalTime();
						bool bCheck = false;
						// Compares only the day of the month, e.g. last access at 23:00 on the 5th
						// and now 01:00 on the 6th gives different days, so a request is made.
						if (globalParamObject.loginDayChange != true && dtNow.Day != dtLastLocal.Day)
						{//前日アクセス有
							bCheck = true;
							globalParamObject.loginDayChange = true;
						} else if(globalParamObject.loginDayChange == true && dtNow.Hour > 1)
						{// 日付変更ログインチェックの間隔
							// Once the local hour passes 1 the flag clears, so the four o'clock
							// check below can fire later that same day.
							globalParamObject.loginDayChange = false;
						}
						
						// Hours alone are compared, e.g. last access at 03:30 and now 04:10
						// triggers a request.
						if (globalParamObject.loginDayChange != true
						    && dtNow.Hour >= LOGIN_CHECK_HOUR
					    && dtLastLocal.Hour < LOGIN_CHECK_HOUR)
							{//当日アクセス無し ４時以前
							bCheck = true;
							globalParamObject.loginDayChange = true;
						}

						// Also sends a request while the flag is still set, if the server time
						// value exceeds the saved access date's Ticks by more than 300000.
						if (bCheck == true || (globalParamObject.loginDayChange && (timeTick - lastLoginTick) > 300000))
						{
							SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.LOGIN);
							this.bBusy = true;
							nextSeq = Sequence.EXECUTION;
						} else
						{
							this.bBusy = false;
							nextSeq = Sequence.COMPLETE;
						}
					}
				}
				break;

			case Sequence.EXECUTION:
				if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
				{
					// If Data is null or RESULT is not 1, the check moves to COMPLETE.
					if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
					{
						nextSeq = Sequence.COMPLETE;	// serverclient error時はCOMPLETEに移動
					} else
					{
						if (SCAPI_Login.Data != null && SCAPI_Login.Data.RESULT == 1)		// null参照対策
						{
							// A count that differs from the saved one means a new bonus was
							// granted, so the notice is shown.
							if (SCAPI_Login.Data.LOGIN_COUNT.cons != SaveData.Data.LoginBonusCount)	// consで比較
							{
								nextSeq = Sequence.SETUP_POPUP;
								globalParamObject.loginDayChange = false;	// ポップアップが表示された時点でフラグを落とす（日跨ぎ時間短縮でポップアップが表示されない現象を防ぐ）
							}else
							{
								nextSeq = Sequence.COMPLETE;	// 通常時COMPLETEに移動
							}
						} else
						{
							nextSeq = Sequence.COMPLETE;
						}
					}
				}
				break;

			case Sequence.COMPLETE:
				this.bBusy = false;
				break;

			case Sequence.SETUP_POPUP:
				// Retries each frame until no other popup is open, so this notice never replaces
				// one.
				if (!Menu.MenuSubRoot.IsPopupActive())
				{
					Menu.MenuSubRoot.OpenPopup(Menu.POPUP_ID.CONFIRM, null, false);

					GameObject confirmPopup = GameObject.Find("menu_sub_root/common_popup_1btn(Clone)").gameObject;
					ButtonObject btnOk = confirmPopup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					if (btnOk != null)
					{
						btnOk.callBackParam = 0;
						btnOk.callBack = this.selectCallback;
						btnOk.enableBack();
					}

					MessageData messageData = SingletonMonoBehaviour<MessageData>.Instance;
					MenuUtil.LabelText(confirmPopup, "pos/title_txt", messageData.Get("menu", "login_day_change_title"), false);
					MenuUtil.LabelText(confirmPopup, "pos/txt", messageData.Get("menu", "login_day_change_message"), false);

					nextSeq = Sequence.WAIT;
				}
				break;

			case Sequence.WAIT:
				break;			
		}
		this.Seq = nextSeq;
	}

	/// <summary>
	/// OK button handler; the WAIT guard makes repeated presses do nothing after the first, because
	/// Seq becomes END.
	/// </summary>
	private void selectCallback(int idx, int param)
	{
		if(this.Seq == Sequence.WAIT)
		{
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpLogin", false);
			this.globalParamObject.toMenuScreen = (int)Constant.SUB_MENU.MENU_ROOT;
			this.Seq = Sequence.END;
		}
	}
	
	/// <summary>
	/// ビジー判定
	/// </summary>
	/// <returns>true=busy</returns>
	public bool IsBusy()
	{
		return this.bBusy;
	}

	// ------------------------------------------------------------
	// 内部定義

	/// <summary>
	/// シーケンス
	/// </summary>
	private enum Sequence
	{
		PREPARE = 0,
		EXECUTION,

		COMPLETE,

		SETUP_POPUP,
		WAIT,
		END
	}	
}
