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

	public enum EvolveCheckButton
	{
		BACK = 0,
		OK,
		SKILL_DETAIL,
		SKILL_DETAIL_BEFORE,
	}

	public enum EvolveDetailButton
	{
		BACK = 0,
	}

	public enum EvolveEventButton
	{
		TOUCH = 0,
		PROFILE,
	}

	public enum EvolveResultButton
	{
		BACK = 0,
	}
}
