/*
 * Popup that shows a current and a maximum value as formatted text and offers a close button and a
 * sell button. SetButtonClose records the popup ID and wires the close button. SetButtonSell
 * reuses that recorded ID, so it relies on SetButtonClose having run first.
 */
using UnityEngine;

public class PopupCustomSkillMax : CommonPopup {
    /// <summary>
    /// ボタンに表示するテキスト
    /// </summary>
    [SerializeField]
    [Tooltip( "ボタンに表示するテキスト" )]
    protected UILabel	current;
    public int		Current		{ set { current.text = string.Format( "{0:0,0} ", value ); } }

    /// <summary>
    /// ボタンに表示するテキスト
    /// </summary>
    [SerializeField]
    [Tooltip( "ボタンに表示するテキスト" )]
    protected UILabel	max;
    public int		Max			{ set { max.text = string.Format( "/ {0:0,0} ", value ); } }

    [SerializeField]
    ButtonObject btnClose;
    string thisPopupID;
    static System.Action<Popup> aps;

    public event System.Action<Popup> OnClickCloseButton;

    public void SetButtonSell() {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Menu", 2 );

        // The menu switch and the sell-mode flag are applied in the close callback, after the
        // popup closes.
        SingletonMonoBehaviour<PopupManager>.Instance.Close( thisPopupID, ( popup ) => {
			Menu.MenuSubRoot.ChangeMenu( Menu.MENU.MAGIC_STONE_EVOLUTION_MENU );
			Menu.Instance.bCustomSkillViewSellMode = true;
		} );
    }
    public void SetButtonClose(string popupID)
    {
        thisPopupID = popupID;

        if (null != btnClose)
        {
            btnClose.callBack = (a, b) =>
            {
                // With an empty ID the button does nothing; the event is raised only after the
                // close request.
                if (false == System.String.IsNullOrEmpty(popupID))
                {
                    SingletonMonoBehaviour<PopupManager>.Instance.Close(popupID);
                    if (this.OnClickCloseButton != null)
                        this.OnClickCloseButton(this);
                }
            };
            btnClose.enableBack();
        }
    }
}
