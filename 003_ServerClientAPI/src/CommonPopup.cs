/*
 * Base popup that exposes its title and body labels as string properties. A caller can set both
 * texts after the popup is created, for example in the onOpen callback of PopupManager.Open, which
 * runs before the popup's own Open.
 */
using UnityEngine;

public class CommonPopup : Popup
{
    //タイトル用ラベル
    [SerializeField, Tooltip("ポップアップのタイトルテキストに用いるラベル")]
    protected UILabel title = null;

    //テキスト用ラベル
    [SerializeField, Tooltip("ポップアップのコンテンツとして表示するラベル")]
    protected UILabel text = null;

    /**
     * ポップアップのタイトルをCallerで設定できるようにする
     */
    public string Title
    {
        get
        {
            // Reads and writes go straight to the serialized labels, so both must be assigned in
            // the inspector.
            return title.text;
        }
        set
        {
            title.text = value;
        }
    }

    /**
     * ポップアップのテキストをCallerで設定できるようにする
     */
    public string Text
    {
        get
        {
            return text.text;
        }
        set
        {
            text.text = value;
        }
    }
}
