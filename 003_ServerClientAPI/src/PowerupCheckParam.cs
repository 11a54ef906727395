/*
 * Runs the parameter-reset flow for one diver. A reset button shows how many promotions remain,
 * and tapping it opens a confirm popup that compares gift plus bought points with the reset cost.
 * With enough points it sends a reset request, shows a done popup, and then calls CallBackReset.
 * Otherwise it shows a not-enough popup whose yes button switches to the shop. initResetButton
 * must supply the diver before OnButtonReset, because the popup coroutines read _dInfo.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Powerup check parameter.
/// </summary>
public class PowerupCheckParam : MonoBehaviour {
    /// <summary>
    /// リセット完了時のコールバック.
    /// </summary>
    public delegate void callbackReset ();
    /// <summary>
    /// Invoked only after the done popup's OK button is tapped, and only when set.
    /// </summary>
    [HideInInspector][SerializeField] public callbackReset CallBackReset;
	[SerializeField] private GameObject _resetObj;
	[SerializeField] private UILabel _lblResetCnt;
	[SerializeField] private UIButton _btnReset;
	//Database info
	private SaveData.DiverInfo _dInfo;

	public void ShowResetButton(){
		_resetObj.SetActive(true);
	}

	public void HideResetButton(){
		_resetObj.SetActive(false);
	}

    /// <summary>
    /// Inits the reset button.
    /// </summary>
    /// <param name="info">Info.</param>
	public void initResetButton(SaveData.DiverInfo info){
		if(info == null){
			return;
		}
		_dInfo = info;
		// Remaining count is the limit minus promotions used, e.g. 5 and 2 show 3; a null info
		// leaves both the label and _dInfo unchanged.
		_lblResetCnt.text = (info.param_promote_limit_count - info.diver_param_promote_count).ToString();
	}
    /// <summary>
    /// Raises the button reset event.
    /// </summary>
    public void OnButtonReset(){
		// Popup 11 is opened first, and the coroutine fills it in once the instance exists.
		Menu.MenuSubRoot.OpenPopup(11, null, false);
        StartCoroutine(InitPopupReset());
	}

	IEnumerator InitPopupReset()
	{
		// Polls every frame, with no timeout, until the popup instance appears as a sibling; Unity
		// names instances with the (Clone) suffix.
		while (null == transform.Find("../common_popup_2btn_small(Clone)"))
		{
			yield return null;
		}

		GameObject obj = transform.Find("../common_popup_2btn_small(Clone)").gameObject;

		//Title
		MenuUtil.LabelText(obj, "pos/title_txt",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","diver_param_reset_title")), false);

		// diver_param_promote_reset_count is both shown in the text and compared with the points
		// on yes.
		MenuUtil.LabelText(obj, "pos/txt",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","diver_param_reset_txt"),_dInfo.diver_param_promote_reset_count), false);

		ButtonObject bo = obj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if (null != bo)
		{
			// Yes compares gift plus bought points with the reset cost: enough starts the reset,
			// and too few leads to the not-enough popup.
			bo.callBack = ((int button_no, int hold_no) =>
			{
				//Check point
				if((SaveData.Data.GiftPoint + SaveData.Data.BuyPoint) >= _dInfo.diver_param_promote_reset_count){
					GameObject.Find("menu_sub_root/scroll_side").GetComponent<DiverProfileScroller>().EnableScroll();
					StartCoroutine(resetParamPromoteCount());
				} else {
					//popup direct to shop
					StartCoroutine(notEnoughPoint());
				}

			});
		}
		bo = obj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if (null != bo)
		{
			bo.callBack += ((int button_no, int hold_no) =>
			{
				GameObject.Find("menu_sub_root/scroll_side").GetComponent<DiverProfileScroller>().EnableScroll();
				Menu.MenuSubRoot.ClosePopup();
			});
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	IEnumerator resetParamPromoteCount(){
		//Request API for Reset
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_PARAMETER_RESET,_dInfo.InventoryDID);
        SCAPI_Base api = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.DIVER_PARAMETER_RESET];
        api.OnSuccess = () =>
        {
            Menu.MenuSubRoot.OpenPopup(10, null, false);
            StartCoroutine(InitPopupDone());
        };
		// The confirm popup closes right after the request is issued; the done popup opens from
		// the success handler.
		Menu.MenuSubRoot.ClosePopup();
		yield return null;
	}

	IEnumerator InitPopupDone()
	{
		while (null == transform.Find("../common_popup_1btn_small(Clone)"))
		{
			yield return null;
		}
		GameObject obj = transform.Find("../common_popup_1btn_small(Clone)").gameObject;
		//Title
		MenuUtil.LabelText(obj, "pos/title_txt",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","diver_param_reset_title")), false);
		MenuUtil.LabelText(obj, "pos/txt",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","diver_param_reset_done")), false);
		ButtonObject bo = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if (null != bo)
		{
			bo.callBack = ((int button_no, int hold_no) =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				Menu.MenuSubRoot.ClosePopup();
				if(this.CallBackReset != null){
					this.CallBackReset();
				}
			});
		}
	}

	IEnumerator notEnoughPoint()
	{
		Menu.MenuSubRoot.ClosePopup();
		// Waits until the confirm popup has finished closing before opening popup 11 again for the
		// not-enough message.
		while (Menu.MenuSubRoot.IsPopupActive())
		{
			yield return null;
		}
		Menu.MenuSubRoot.OpenPopup(11, null, false);
		yield return null;

		while (null == transform.Find("../common_popup_2btn_small(Clone)"))
		{
			yield return null;
		}

		GameObject obj = transform.Find("../common_popup_2btn_small(Clone)").gameObject;

		//Title
		MenuUtil.LabelText(obj, "pos/title_txt",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","diver_param_reset_title")), false);

		MenuUtil.LabelText(obj, "pos/txt",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","diver_param_reset_no_point")), false);

		ButtonObject bo = obj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if (null != bo)
		{
			bo.callBack = ((int button_no, int hold_no) =>
						   {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				StartCoroutine(goToShop());
			});
		}
		bo = obj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if (null != bo)
		{
			bo.callBack += ((int button_no, int hold_no) =>
                            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				Menu.MenuSubRoot.ClosePopup();
			});
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	IEnumerator goToShop()
	{
		Menu.MenuSubRoot.ClosePopup();
        // A short pause after closing the popup before switching to the shop menu; bShopDCMode is
        // set after the switch.
        yield return new WaitForSeconds(0.2f);
		//go to shop menu
		Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.SHOP_ROOT,false,20, null);
		//chage dc mode
		Menu.Instance.bShopDCMode = true;
		yield return null;
	}
}
