/*
 * A popup whose scroll parts PopupFactory fills in. Any buttonobject callback closes it, whatever
 * its type or value.
 */
using UnityEngine;

public class ScrollViewPopup : Popup {
    public UILabel title = null;
    public UIScrollView scrollView = null;
    public ScrollViewController scrollViewController = null;
    public GameObject item = null;
    public UIGrid itemGrid = null;

    public ButtonObject buttonobject;

    private void Start()
    {
        buttonobject.callBack += delegate (int btn_type, int value)
        {
            Close();
        };
        buttonobject.enableBack();
    }
}
