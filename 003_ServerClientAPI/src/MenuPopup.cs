/*
 * MenuPopup shows one menu popup at a time. CreatePopup picks a prefab from Resources by popID,
 * makes it a child of the given parent and starts an opening phase. Update moves a small sequence
 * forward on each call: 0 idle, 1 opening countdown, 2 shown, 3 closing countdown, after which the
 * popup object is destroyed. ClosePopup is accepted only while the popup is shown and turns step 2
 * into step 3. Web view popups also build a URL from param, send request headers and route the
 * view's close event back into ClosePopup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuPopup
{
	//=========================================================================
	//常駐
	//=========================================================================
	public GameObject Object;											//オブジェクト

	/// <summary>
	/// Sequence step used by Update: 0 idle, 1 opening, 2 shown, 3 closing.
	/// </summary>
	private int Seq;
	/// <summary>
	/// Countdown in Update calls; set to 20 when opening or closing starts and lowered by one per
	/// Update in steps 1 and 3.
	/// </summary>
	private int Wait;
	/// <summary>
	/// True while an opening or closing countdown runs; ClosePopup refuses to act while it is set.
	/// </summary>
	public bool bPopMove;												//ポップ移動中か
	/// <summary>
	/// True from a successful CreatePopup until Update finishes the closing countdown; Update and
	/// IsActive return it, and PopupCloseWait waits on it.
	/// </summary>
	public bool bPopActive;

	/// <summary>
	/// Set only by the web view branch of CreatePopup; ClosePopup hides the view and clears this
	/// reference.
	/// </summary>
	private WebViewController webview;
		
	//コンストラクタ
	public MenuPopup()
	{
		Object = null;

		Seq = 0;
		Wait = 0;
		bPopMove = false;
		bPopActive = false;
	}

	//デストラクタ
	~MenuPopup()
	{
	}


	/// <summary>
	/// ポップアップの処理
	/// </summary>
	public bool Update()
	{
		//シーケンス
		switch(Seq)
		{
		// Idle: no popup is open.
		case 0:
			{
				bPopMove = false;
			}
			break;
			
		// Opening: with Wait at 20, the 20th Update call brings it to 0, clears bPopMove and moves
		// to step 2, and ClosePopup is accepted from then on.
		case 1:
			{
				if(--Wait <= 0)
				{
					bPopMove = false;
					Wait = 0;
					Seq++;
				}
			}
			break;

		// Shown: the popup stays in this step until ClosePopup moves Seq to 3.
		case 2:
			{
				bPopMove = false;
			}
			break;

		// Closing: after 20 more calls the popup is destroyed and bPopActive is cleared, so Update
		// returns false and PopupCloseWait can end.
		case 3:
			{
				if(--Wait <= 0)
				{
					bPopMove = false;
					Wait = 0;
					Seq = 0;
					bPopActive = false;

					//ポップ削除
					if(Object != null)
					{
						UnityEngine.Object.Destroy(Object);
						Object = null;
					}
				}
			}
			break;

		}

		// Stays true through the whole life of the popup, closing countdown included.
		return bPopActive;
	}

	/// <summary>
	/// ポップアップのOPEN
	/// </summary>
	public bool CreatePopup(GameObject parent, int popID, bool bScrollSide = true, string param = null)
	{
		// Stays false if popID matches no case or the instance was not created; Seq, Wait and the
		// flags are then left as they were.
		bool isOpen = false;

		switch (popID)
		{
			//チェックボックス付きダイアログ
		case (int)MenuScript.ANCHOR.POPUP_NORMAL_CHECK:
			{
				// Most branches follow this pattern: load the prefab, add an instance under
				// parent, give it the prefab's layer, set the "switch" bool to true and enter step
				// 1 with a 20-call wait.
				GameObject obj = Resources.Load("normal_check_popup") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					// Because bPopMove is set here, a ClosePopup call during these 20 Update calls
					// returns false and does nothing.
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;
			//ダイバーソートポップアップ
		case (int)MenuScript.ANCHOR.POPUP_DIVER_SORT:
			{
				//ダイバーとかのソート用のポップ
				GameObject obj = Resources.Load("popup_diver_sort") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;


		// Unlike the other branches, this one does not set "switch", uses the SetLayer overload
		// that takes the prefab, and passes the prefab and instance to the parent's scroller
		// before the null check.
		case (int)MenuScript.ANCHOR.POPUP_SCROLL:
			{
				GameObject obj = Resources.Load("diver_profile_window") as GameObject;
				Object = NGUITools.AddChild(parent, obj);

				// bScrollSide defaults to true, so the scroller is told about the instance unless
				// the caller opts out.
				if (bScrollSide)
				{
					DiverProfileScroller scroll = parent.GetComponent<DiverProfileScroller>();
					if (scroll != null)
					{
						scroll.SetChildObject(obj, Object);
					}
				}
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;

		case (int)MenuScript.ANCHOR.POPUP_GREADUP:
			{
				GameObject obj = Resources.Load("menu/menu_login_bonus/login_greadup") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;
		case (int)MenuScript.ANCHOR.LOGIN_SEASON_CHANGE:
			{
				GameObject obj = Resources.Load("menu/menu_login_bonus/login_season_change") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;
		case (int)MenuScript.ANCHOR.MISSION_DETAIL:
			{
				GameObject obj = Resources.Load("mission_detail") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;

		case (int)MenuScript.ANCHOR.POPUP_NORMAL_1BTN:
			{
				GameObject obj = Resources.Load("menu/menu_common/common_popup_1btn") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;

		case (int)MenuScript.ANCHOR.POPUP_NORMAL_2BTN:
			{
				GameObject obj = Resources.Load("menu/menu_common/common_popup_2btn") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;
		case (int)MenuScript.ANCHOR.POPUP_NORMAL_3BTN:
			{
				GameObject obj = Resources.Load("menu/menu_common/common_popup_3btn") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;
		case (int)MenuScript.ANCHOR.POPUP_PLAYER_INFO:
			{
				//プレイヤー情報ポップアップ
				GameObject obj = Resources.Load("player_info_root") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;
		case (int)MenuScript.ANCHOR.POPUP_FRIEND_SORT:
			{
				//友達ソート用のポップ
				GameObject obj = Resources.Load("friend_sort_popup") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;
		case (int)MenuScript.ANCHOR.POPUP_COOPERATOR_SORT:
			{
				//協力者ソート用のポップアップ
				GameObject obj = Resources.Load("cooperator_sort_popup") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;
		case (int)MenuScript.ANCHOR.POPUP_NORMAL_1BTN_SMALL:
			{
				GameObject obj = Resources.Load("menu/menu_common/common_popup_1btn_small") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;

		case (int)MenuScript.ANCHOR.POPUP_NORMAL_2BTN_SMALL:
			{
				GameObject obj = Resources.Load("menu/menu_common/common_popup_2btn_small") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;

		case (int)MenuScript.ANCHOR.POPUP_NORMAL_1BTN_VARIABLE:
			{
				GameObject obj = Resources.Load("menu/menu_common/common_popup_1btn_variable") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;

		case (int)MenuScript.ANCHOR.POPUP_NORMAL_2BTN_VARIABLE:
			{
				GameObject obj = Resources.Load("menu/menu_common/common_popup_2btn_variable") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;
		case (int)MenuScript.ANCHOR.POPUP_PUZZLEDETAIL:
			{
				//詳細情報ポップアップ
				GameObject obj = Resources.Load("menu/menu_common/puzzle_score_detail_popup") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;
		case (int)MenuScript.ANCHOR.POPUP_GET_OVER_DIVESKILL:
			{
				//ダイバースキル取得ポップアップ
				GameObject obj = Resources.Load("menu/menu_common/get_over_dive_skill_popup") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;
		case (int)MenuScript.ANCHOR.POPUP_EVOLUTION:
			{
				//進化ポップアップ
				GameObject obj = Resources.Load("EvolutionPopup") as GameObject;
				Object = NGUITools.AddChild(parent, obj);
				if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;

		// All three web view ids share this block; only the 2BTN id uses the webview_2btn prefab.
		case (int)MenuScript.ANCHOR.POPUP_WEBVIEW:
		case (int)MenuScript.ANCHOR.POPUP_WEBVIEW_IOS:
		case (int)MenuScript.ANCHOR.POPUP_WEBVIEW_2BTN:
			{
				GameObject obj;
				if (popID == (int)MenuScript.ANCHOR.POPUP_WEBVIEW_2BTN)
				{
					obj = Resources.Load("menu/menu_common/webview_2btn") as GameObject;
				}
				else
			{
				obj = Resources.Load("menu/menu_common/webview") as GameObject;
			}

			Object = NGUITools.AddChild(parent, obj);
			// WEBページ表示するアドレスを作成
			Dictionary<string, string> replaces = new Dictionary<string, string>{
							{"inviteCode", SaveData.Data.INVITE_CODE },
							{"sessionId", SingletonMonoBehaviour<ServerClient>.Instance.SESSION_ID},
			};
			// param is the URL template, filled in from a map holding the saved invite code under
			// inviteCode and the server session ID under sessionId.
			var webUrl = URLReplace.ForceChange(param, replaces);

			if (Object != null)
				{
					MenuUtil.SetLayer(Object, obj.layer);

					Object.transform.localPosition = new Vector3(0.0f, 0.0f, -1000.0f);
					webview = Object.GetComponentInChildren<WebViewController>();
					if (webview != null)
					{
						// The UniWebView flag is true for the IOS and 2BTN ids and false for the
						// plain WEBVIEW id.
						webview.useUniWebview = popID == (int)MenuScript.ANCHOR.POPUP_WEBVIEW_IOS || ( popID == (int)MenuScript.ANCHOR.POPUP_WEBVIEW_2BTN);
						// Headers are cleared first, then four are added before loading: app
						// version, invite code as user ID, OS description and detail ID.
						webview.ClearHeader();
						webview.AddHeader("X-APP-VERSION", ServerClient.AppVersion.ToString());
						webview.AddHeader("X-USER-ID", SaveData.Data.INVITE_CODE);
						webview.AddHeader("X-OS-VERSION", SystemInfo.operatingSystem);
						webview.AddHeader("X-DETAIL-ID", SCAPI_CustomerSupport.GetDetailID());
						webview.LoadUrl(webUrl);
						// An existing callback is kept; only an empty one gets
						// MenuHomeRoot.webViewCallback. The close event is then tied to
						// ClosePopup, so closing from the view runs the same close path and
						// countdown.
						if (webview.callback == null)
						{	// コールバック通知用に登録
							webview.callback = MenuHomeRoot.webViewCallback;
						}
						//閉じるのコールバック登録♥
						webview.OnClose += ClosePopup;
					}


					// "switch" is set only after the web view is set up, as in the other branches
					// once the instance exists.
					MenuUtil.SetBool(Object, null, "switch", true);

					bPopActive = true;
					Wait = 20;
					bPopMove = true;
					Seq = 1;

					isOpen = true;
				}
			}
			break;
		}

		return isOpen;
	}

	/// <summary>
	/// ポップアップのCLOSE
	/// </summary>
	public bool ClosePopup()
	{
		// With no popup open there is nothing to close.
		if(!bPopActive)
		{
			return false;
		}

		// Refused while opening or closing, so repeated calls cannot restart Wait; when both
		// checks pass, Seq is 2.
		if (bPopMove)
		{
			return false;
		}

		// isClose is never set to true, so every path returns false; callers follow the close
		// through IsActive or Update.
		bool isClose = false;
		if (Object != null)
		{
			//プロフィールウィンドウの場合はこれを消す
			if (Object.GetComponent<DiverProfileWindow>() != null)
			{
				// Unity's Destroy takes effect after the current frame, so the SetBool below still
				// reaches the object; Object keeps its reference until step 3 clears it.
				UnityEngine.Object.Destroy(Object);
			}
			MenuUtil.SetBool(Object, null, "switch", false);

			Wait = 20;
			bPopMove = true;
			isClose = false;
			// Moves from step 2 to step 3, and Update then runs the 20-call closing countdown.
			Seq++;
		}

		// Runs even when Object is null; the view is hidden at once rather than when the object is
		// destroyed later.
		if (webview != null)
		{
			webview.SetVisibility(false);
			webview = null;
		}
		//スクロール側の方を閉じる処理もする
		GameObject scroll_obj = GameObject.Find("menu_sub_root/scroll_side");
		if (scroll_obj != null)
		{
			DiverProfileScroller scroll = scroll_obj.GetComponent<DiverProfileScroller>();
			if (scroll != null)
			{
				scroll.Close();
			}
		}

		return isClose;
	}


	/// <summary>
	/// ポップアップが出ているか
	/// </summary>
	public bool IsActive()
	{
		return bPopActive;
	}

	/// <summary>
	/// ポップアップが移動中か
	/// </summary>
	public bool IsMove()
	{
		// True during the opening and closing countdowns; ClosePopup is ignored while this is
		// true.
		return bPopMove;
	}

	/// <summary>
	/// ポップアップが消えるまま待つ
	/// </summary>
	public IEnumerator PopupCloseWait()
	{
		// Checks once per frame at end of frame; it ends only after Update has been called enough
		// times to finish the closing countdown.
		while (IsActive())
		{
			yield return new WaitForEndOfFrame();
		}
		// Yields one more frame after the popup is gone before the coroutine ends.
		yield return null;
	}
}
