/*
 * Yes/no popup that also shows a cost with thousands separators.
 */
using UnityEngine;

public class PopupOpenSlot : CommonPopupYesNo {

    /// <summary>
    /// 費用テキスト.
    /// </summary>
    [SerializeField]
    protected UILabel	money;
    public int Money { set { money.text = value.ToString( "#,0" ); } }
    
}
