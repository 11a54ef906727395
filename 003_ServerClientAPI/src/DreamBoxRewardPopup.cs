/*
 * Shows the item won from a dream box. Open fills the message from a localized format string using
 * the item title and wires up the close button. PlayRewardAnimation adds the item icon and
 * triggers the box opening animation, and Close sends the menu back to home. ItemInfo must be set
 * before Open is called.
 */
using UnityEngine;

public class DreamBoxRewardPopup : Popup
{
    [SerializeField] 
    private GameObject itemIconPrefab;

    [SerializeField]
    private Transform itemIconParent;


    [SerializeField]
    private UILabel message;

    [SerializeField]
    private Animator boxAnimator;

    [SerializeField]
    private ButtonObject closeButton;

    [SerializeField]
    private GameObject bg;

    public ExchangeItemInfo ItemInfo { get; set; }

    public override void Open()
    {
        base.Open();

        message.text = string.Format(
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dream_box_reward_item"),
            ItemInfo.title
        );

        //戻るボタン有効化
        closeButton.callBack = (_1, _2) => { Close(); };
        closeButton.enableBack();
    }

    public void PlayRewardAnimation()
    {
        // A new icon child is created on every call, so calling this twice adds two icons.
        var icon = NGUITools.AddChild(itemIconParent.gameObject, itemIconPrefab);
        icon.GetComponent<SimpleItemForMenu>().initItemWithExchangeItemInfo(ItemInfo);

        boxAnimator.enabled = true;
        boxAnimator.SetTrigger("box_open");
        bg.SetActive(false);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 11);
    }

    public override void Close()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
        // Closing always switches the menu to home, and this happens before the base close.
        Menu.Instance.ChangeMenu(Menu.MENU_ID.HOME);
        base.Close();
    }
}
