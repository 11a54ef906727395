using UnityEngine;

/// <summary>
/// The option menu's options screen: the sound volumes and the ATB switch of MenuSystem, as the
/// pause screen's options show them, kept in the save data as they change and saved when the screen
/// is left.
/// </summary>
public class MenuOption : MonoBehaviour
{
	UISlider[] slider = new UISlider[(int)MenuSystem.TYPE_SLIDER.COUNT];
	GameObject optionFlickObj;
	FlickButtonObject flick;

	void Start()
	{
		MenuSystem menuSystem = SingletonMonoBehaviour<MenuSystem>.Instance;
		menuSystem.InitOptionButton( ref slider, ref optionFlickObj, ref flick, this.gameObject, "option_parts" );
		if( flick != null )
		{
			flick.callBack = ( dir, param, time ) => menuSystem.Check( dir, time, optionFlickObj );
		}

		ButtonObject backObject = this.gameObject.transform.Find( "btn_back" ).GetComponent<ButtonObject>();
		backObject.callBack = ( i, p ) =>
		{
			SaveData.Save();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			Menu.Instance.ChangeMenu( Menu.MENU_ID.MENU );
		};
		backObject.enableBack();
	}

	void Update()
	{
		SingletonMonoBehaviour<MenuSystem>.Instance.UpdateOptionButton( slider, optionFlickObj, flick );
	}
}
