/*
 * Runs the purchase dialog for one exchange item: initData works out the unit price and the
 * highest count allowed from the player's points for the current tab, and the plus and minus
 * buttons change the count within those limits. On confirm, the dialog closes and sends a purchase
 * request whose kind depends on the item's exchange type. It then waits for the server, and when
 * ErrorCode is above zero it shows a message popup whose OK button refreshes the parent list.
 */
using System.Collections;
using UnityEngine;

public class PopupExchange : MonoBehaviour
{
    const int _iconDiver = 4;
    const int _iconCustomSkill = 6;
    const int _min = 1;
    const int _max = 10;

    [SerializeField] GameObject _faceIconObject;
    [SerializeField] GameObject _simpleIconObject;
    [SerializeField] UILabel _lblTitle;
    [SerializeField] GameObject _iconObject;
    [SerializeField] UILabel _lblCount;
    [SerializeField] UILabel _lblNeed;
    [SerializeField] UILabel _lblCurrent;
    [SerializeField] UILabel _lblContent;

    int _count;
    int _maxcnt;
    int _price;
    int _sum;
    GameObject _diverObject;
    ExchangeItemInfo _mInfo;
    MenuExchangeItems _parent;
    
    /// <summary>
    /// go must carry a MenuExchangeItems; purchaseItemEnd later calls resetItemList on it.
    /// </summary>
    public void Show(GameObject go, ExchangeItemInfo info)
    {
        _parent = go.GetComponent<MenuExchangeItems>();
        this.initData(info);
        MenuUtil.SetBool(this.gameObject, null, "switch", true);
    }

    public void Hide()
    {
        // initData adds a fresh icon on each Show, so clearing it here keeps icons from stacking
        // up.
        NGUITools.DestroyChildren(_iconObject.transform);
        MenuUtil.SetBool(this.gameObject, null, "switch", false);
    }

    public void OnConfirm()
    {
        this.Hide();
        StartCoroutine(this.purchaseItemStart());
    }

    public void purchaseItem()
    {
        StartCoroutine(this.purchaseItemStart());
        this.Hide();
    }

    IEnumerator purchaseItemStart()
    {
        var sc = ServerClient.Instance;
        // The request parameter is "itemID/count/price", for example "12/3/50".
        string param = string.Format("{0}/{1}/{2}", _mInfo.itemID, _count, _price);
        // Turns the item's exchangeType back into the tab value by adding one; only ExchangePoint
        // and DCPoint send a purchase request.
        MenuExchangeItems.ExchangeType curType = (MenuExchangeItems.ExchangeType)(_mInfo.exchangeType + 1);
        switch (curType)
        {
            case MenuExchangeItems.ExchangeType.ExchangePoint:
                sc.Request(ServerClient.SEQ.EXCHANGE_ITEM_PURCHASE, param);
                break;
            case MenuExchangeItems.ExchangeType.DCPoint:
                sc.Request(ServerClient.SEQ.EXCHANGE_ITEM_PURCHASE_DC, param);
                break;
        }
        sc.Request(ServerClient.SEQ.USER_SUMMARY_INFOMATION, param);
        while (ServerClient.Instance.IsBusy())
        {
            yield return new WaitForSeconds(0.01f);
        }

        if (0 < sc.ErrorCode)
        {
            yield return StartCoroutine(this.purchaseItemEnd());
        }

        yield return null;
    }

    IEnumerator purchaseItemEnd()
    {
        // ポップアップ起動
        Menu.MenuSubRoot.OpenPopup(4, null, false);
        // Finds the popup that OpenPopup created by its clone name, two levels up from this
        // dialog.
        GameObject obj = this.gameObject.transform.Find("../../common_popup_1btn(Clone)").gameObject;
        ButtonObject btn = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
        if (btn != null)
        {
            btn.callBack = (int idx, int param) =>
            {
                Menu.MenuSubRoot.ClosePopup();
                // Rebuilds the exchange list after the popup closes.
                _parent.resetItemList();
            };
        }
        MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "exshop_pop_title"), false);
        MenuUtil.LabelText(obj, "pos/txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "exshop_pop_desc"), _mInfo.title), false);

        yield return null;
    }

    public void onButtonMinus()
    {
        // The count never drops below 1.
        if (_min < _count)
        {
            _count = _count - 1;
        }

        this.updateItem();

        return;
    }

    public void onButtonPlus()
    {
        // The count never goes above _maxcnt, which was fixed in initData.
        if (_maxcnt > _count)
        {
            _count = _count + 1;
            this.updateItem();
        }
        return;
    }

    void updateItem()
    {
        this._lblCount.text = string.Format("{0}個", _count.ToString());
        // The total cost is the unit price times the count.
        _sum = _price * _count;
        this._lblNeed.text = _sum.ToString();
        this._lblCurrent.text = GetCurrentTypePoint().ToString();
        return;
    }

    public void initData(ExchangeItemInfo info)
    {
        _mInfo = info;

        this._lblTitle.text = info.title;

        _count = 1;

        // A sale price above zero replaces the normal price.
        _price = info.sale > 0 ? info.sale : info.price;

        // Caps the count at 10 when the player has more points than 10 units cost; otherwise the
        // cap is the number of units the points can pay for. With 350 points and a price of 50,
        // 350 is not above 500, so the cap is 350 / 50 = 7.
        _maxcnt = GetCurrentTypePoint() > _price * _max ? _max : (GetCurrentTypePoint() / _price);

        // A remain above zero lowers the cap further: in the example above, a remain of 3 gives a
        // cap of 3.
        if (_maxcnt > info.remain && info.remain > 0)
        {
            _maxcnt = info.remain;
        }

        updateItem();

        var obj = NGUITools.AddChild(this._iconObject, this._simpleIconObject);
        SimpleItemForMenu sim = obj.GetComponent<SimpleItemForMenu>();
        sim.initItemWithExchangeItemInfo(_mInfo);

        // Only diver items get a tap handler that opens the item's profile.
        if (info.itemType == _iconDiver)
        {
            ButtonObject objBtn = obj.GetComponent<ButtonObject>();
            if(null != objBtn)
            {
                objBtn.callBackParam = info.diverID;
                objBtn.callBackTap = selectCallbackTap;
            }
        }
    }

    void selectCallbackTap(int idx, int param)
    {
        // Ignores taps while the menu is moving or another popup is open.
        if (Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive())
        {
            return;
        }

        Menu.MenuSubRoot.OpenProfileExchangeItem(_mInfo, null);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    int GetCurrentTypePoint()
    {
        // Reads the point balance for the exchange list screen's current tab.
        return SaveData.GetCurrentTypeExchangePoint(GameObject.FindObjectOfType<MenuExchangeItems>().CurrentExchangeType);
    }

}
