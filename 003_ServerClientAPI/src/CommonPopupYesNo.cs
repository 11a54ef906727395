/*
 * Extends the common popup with labelled Yes and No buttons. Their click handlers pass the popup
 * itself to events the caller subscribes to, and closing is left to the subscriber.
 */
using System;
using UnityEngine;

public class CommonPopupYesNo : CommonPopup
{
    //Yesボタンのテキスト用ラベル
    [SerializeField, Tooltip("Yesボタンに表示するテキスト")]
    protected UILabel yesText = null;

    //Noボタンのテキスト用ラベル
    [SerializeField, Tooltip("Noボタンに表示するテキスト")]
    protected UILabel noText = null;

    /**
     * Yesボタンをクリックしたとき呼ばれるコールバック
     */
    public event Action<Popup> OnClickYesButton;

    /**
     * Noボタンをクリックしたとき呼ばれるコールバック
     */
    public event Action<Popup> OnClickNoButton;

    /**
     * Yesボタンのテキストをセットできるようにする
     */
    public string YesText
    {
        get
        {
            return yesText.text;
        }
        set
        {
            yesText.text = value;
        }
    }

    /**
     * Noボタンのテキストをセットできるようにする
     */
    public string NoText
    {
        get
        {
            return noText.text;
        }
        set
        {
            noText.text = value;
        }
    }

    /**
     * Yesボタンをクリックしたときの処理
     */
    public void ClickYesButton()
    {
        // A handler must be subscribed before the button is clicked, because the event is invoked
        // without a null check. The handler receives this popup, so it can read the popup or close
        // it.
        OnClickYesButton(this);

        //ポップアップを閉じたい場合は、OnClickYesButton(this)を先に呼び出し、呼び出し元でPopupManager.CloseAll を使用してください。
    }

    /**
     * Noボタンをクリックしたときの処理
     */
    public void ClickNoButton()
    {
        // This follows the same contract as the Yes path: subscribe first, and close from the
        // handler if needed.
        OnClickNoButton(this);

        //ポップアップを閉じたい場合は、OnClickNoButton(this)を先に呼び出し、呼び出し元でPopupManager.CloseAll を使用してください。
    }
}
