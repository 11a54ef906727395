/// <summary>
/// The button values (callBackParam) and popups of the evolve screens.
/// </summary>
public static class MenuDefine
{
	// 共通ポップアップ(MenuScript.ANCHOR)
	public enum CommonPopupType
	{
		ERROR		= (int)MenuScript.ANCHOR.POPUP_NORMAL_1BTN,
		TYPE_2BTN	= (int)MenuScript.ANCHOR.POPUP_NORMAL_2BTN,
	}

	// 共通ポップアップのボタン(画面のボタンと重ならない値)
	public enum CommonPopupResult
	{
		BUTTON0 = 100,
		BUTTON1,
		BUTTON_MAX,
	}

	public enum DiverSelectButtonVal
	{
		RETURN = 0,
	}

	public enum EvolveSelectButton
	{
		SORT = 1,
	}

	// A screen's buttons start at its MenuEvolveRoot.EVOLVE_SEQ value: selectCallback takes a
	// button's value as the screen it belongs to.
	public enum EvolveCheckButton
	{
		BACK = (int)MenuEvolveRoot.EVOLVE_SEQ.BASE_CHECK,
		OK,
		SKILL_DETAIL,
		SKILL_DETAIL_BEFORE,
	}

	public enum EvolveDetailButton
	{
		BACK = (int)MenuEvolveRoot.EVOLVE_SEQ.DETAIL,
	}

	public enum EvolveEventButton
	{
		TOUCH = (int)MenuEvolveRoot.EVOLVE_SEQ.EVENT,
		PROFILE,
	}

	public enum EvolveResultButton
	{
		BACK = (int)MenuEvolveRoot.EVOLVE_SEQ.RESULT,
	}
}
