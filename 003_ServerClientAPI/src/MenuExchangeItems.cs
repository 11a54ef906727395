/*
 * Shows the exchange-shop list screen: it asks the server for the exchange item list, then has a
 * sort popup filter the saved items and hand the result back through sortCallBack. makeItemList
 * then keeps only the items of the current tab and builds the rows one by one through the scroll
 * view controller's callback. Switching tabs or calling resetItemList runs the sort popup's
 * sortItem again, which repeats the same path. The sort and purchase popups are created once as
 * children and reused, and the purchase popup is passed to every row.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the data for one exchange entry as the list rows, the purchase popup and the sort filter
/// read it; exchangeType is the menu tab index minus one.
/// </summary>
public class ExchangeItemInfo
{
    public string title;
    public string content;
    public int price;
    public int sale;
    public int maximum;
    public int remain;
    public int itemType;
    public int itemIcon;
    public int diverID;
    public int itemID;
    public int exchangeType;
    public int diverLevel;
    public int diverOverdiveCount;
    public int diverSkillLevel;
    public int diverParamPromoteAtk;
    public int diverParamPromoteLife;
    public int diverParamPromoteHeal;
    public int custom_od_skill_release_count;
    public List<DiversData.JSON_OverDiveSkill> overdiveSkill = new List<DiversData.JSON_OverDiveSkill>();
    public List<DiversData.JSON_CustomOverDiveSkill> customOverdiveSkill = new List<DiversData.JSON_CustomOverDiveSkill>();
    public int bSale;
    public System.DateTime endAt;

    /// <summary>
    /// A value of -1 marks sale, remain, bSale and the ids as unset: the purchase popup only uses
    /// sale when it is above zero, and only caps by remain when it is above zero.
    /// </summary>
    public ExchangeItemInfo()
    {
        this.title = null;
        this.price = 0;
        this.sale = -1;
        this.maximum = 0;
        this.remain = -1;
        this.content = null;
        this.itemType = 0;
        this.itemIcon = 0;
        this.diverID = -1;
        this.itemID = -1;
        this.bSale = -1;
        this.endAt = new System.DateTime();
    }
}

public class MenuExchangeItems : MonoBehaviour
{
    [SerializeField] private ButtonObject _backButton;
    [SerializeField] private UIScrollView _scrollView;
    [SerializeField] private UIGrid _gridView;
    [SerializeField] private GameObject _exItemObject;
    [SerializeField] private GameObject _prefabPopup;
    [SerializeField] private UICompositeToggle toggleExchangeType;
    [SerializeField] private ScrollViewController _scrollviewController;
    [SerializeField] private UIWidget _widget;
    [SerializeField] private GameObject _prefabSort;
    [SerializeField] private UILabel _lblSort;
    [SerializeField] private GameObject _noListObj;
    [SerializeField] private GameObject _scrollBarObj;

    public ExchangeType CurrentExchangeType => exchangeType;

    /// <summary>
    /// Replaced in Start by the tab stored in GlobalParamObject, so this default only lasts until
    /// then.
    /// </summary>
    private ExchangeType exchangeType = ExchangeType.ExchangePoint;
    private GameObject _sortObject;
    private GameObject _popobj;

    /// <summary>
    /// Holds the filtered list handed back by the sort popup, across all tabs.
    /// </summary>
    private List<ExchangeItemInfo> itemsList;
    /// <summary>
    /// Holds the subset for the current tab; the row callback reads it by row index, so it must not
    /// change while rows are being built.
    /// </summary>
    private List<ExchangeItemInfo> showItemList;

    /// <summary>
    /// Values match the toggle indices; index 0 (Shop) sends the player to the shop menu instead of
    /// filtering.
    /// </summary>
    public enum ExchangeType
    {
        Shop = 0,   // SHOP
        ExchangePoint = 1,   // 交換ポイント
        DCPoint = 2,    // DCポイント
        EventPoint = 3,   // イベントポイント
    }

    void Awake()
    {
        this.itemsList = new List<ExchangeItemInfo>();
        this.showItemList = new List<ExchangeItemInfo>();

        _lblSort.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_filter_diver");
    }

    void Start()
    {
        Menu.MenuSubRoot.showItemResources(-425f, ItemResources.ViewType.Exchange);

        if (null != _backButton)
        {
            _backButton.callBack = OnBackButton;
            _backButton.enableBack();
        }

        SetCurrentTab(SingletonMonoBehaviour<GlobalParamObject>.Instance.shopHeaderTab);
        StartCoroutine(this.getItemList());
    }

    private void SetCurrentTab(int type)
    {
        toggleExchangeType.SetIndexValue(type);
        exchangeType = (ExchangeType)type;
    }

    /// <summary>
    /// Waits for the list request to finish by polling IsBusy before it sets up the sort popup, so
    /// that sorting runs after the request.
    /// </summary>
    IEnumerator getItemList()
    {
        ServerClient.Instance.PopupConnectShow(false);

        yield return new WaitForSeconds(0.01f);
        ServerClient.Instance.Request(ServerClient.SEQ.EXCHANGE_ITEM_LIST);

        while (ServerClient.Instance.IsBusy())
        {
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(0.01f);

        // The sort popup is created only once, so later runs reuse it and keep its callback.
        if (!_sortObject)
        {
            _sortObject = NGUITools.AddChild(this.gameObject, this._prefabSort);
        }

        PopupSortExchange pse = _sortObject.GetComponent<PopupSortExchange>();
        pse.callBackSortBack = this.sortCallBack;
        // initFilter resets the filter to ALL and calls sortItem, which calls sortCallBack at once
        // and starts the first list build.
        pse.initFilter();

        yield return new WaitForSeconds(0.01f);

        if (!_popobj)
        {
            _popobj = NGUITools.AddChild(this.gameObject, this._prefabPopup);
        }

        yield return null;
    }

    public void resetItemList()
    {
        if (_sortObject)
        {
            _sortObject.SendMessage("sortItem");
        }
    }

    /// <summary>
    /// The short wait gives the sort popup time to close before the rows are rebuilt.
    /// </summary>
    IEnumerator makeItemList()
    {
        yield return new WaitForSeconds(0.1f);
        //全リストを見た後なので、まずはクリア
        NGUITools.DestroyChildren(_gridView.gameObject.transform);

        ServerClient.Instance.PopupConnectShow(false);

        // Maps the tab to the item's exchangeType: the ExchangePoint tab (1) keeps items with
        // exchangeType 0, and DCPoint (2) keeps those with 1.
        showItemList = itemsList.Where(i => i.exchangeType == ((int)this.exchangeType - 1)).ToList();

        if (0 < showItemList.Count)
        {
            _noListObj.SetActive(false);
            _scrollBarObj.SetActive(true);
            _scrollviewController.CreateListStart(_widget.gameObject, showItemList.Count, callbackCreateItemList, ListPositionCalculate);
        }
        else
        {
            _noListObj.SetActive(true);
            _scrollBarObj.SetActive(false);
        }

        ServerClient.Instance.PopupConnectHide();

        yield return null;
    }

    //順番に出し入れする場所を一元化。
    private Vector3 ListPositionCalculate(int index)
    {
        // Rows are spaced 140 units apart going down: index 3 sits at y = -420.
        return new Vector3(0, -140 * index, 0);
    }

    //パネル情報をセット
    private GameObject callbackCreateItemList(GameObject parent, int index)
    {
        if (showItemList.Count <= index)
        {
            return null;
        }
        var obj = NGUITools.AddChild(parent, this._exItemObject);
        var eitem = obj.GetComponent<ExchangeItem>();
        if (null != eitem)
        {
            eitem.initWithItemInfo(this.showItemList[index], this.gameObject, this._popobj);
        }

        obj.transform.localPosition = ListPositionCalculate(index);

        // Grows the widget to cover the newest row: for index 3 with a size of 120, y is 420 and
        // pad is 10 + 60 = 70, so the height becomes 490.
        int y = Mathf.Abs((int)obj.transform.localPosition.y);
        int pad = 10 + Mathf.Abs(eitem.size) / 2;

        _widget.SetDimensions(600, y + pad);

        _scrollView.UpdateScrollbars(true);

        if (index == 0)
        {
            // Scrolls back to the top when the first row is built, so a rebuilt list does not keep
            // the old scroll offset.
            _scrollView.ResetPosition();
        }

        return obj;
    }

    //ソートされたリストを格納
    private void sortCallBack(List<ExchangeItemInfo> list, FILTER_EXCHANGE filter)
    {
        // The popup's list object is stored as it is, and sortItem clears and refills it on the
        // next sort.
        this.itemsList = list;
        _lblSort.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", filter.GetAlias());
        StartCoroutine(this.makeItemList());
    }

    /********************************/
    /**       ボタン起動           **/
    /********************************/
    #region button action
    public void OnBackButton(int idx, int param)
    {
        Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.HOME_ROOT, false, 20, null);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
    }

    // ソートボタン起動
    public void OnSortButton()
    {
        MenuUtil.SetBool(_sortObject, null, "switch", true);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
    }

    public void OnChangeExchangeType(GameObject tapObject)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        // Works out the tapped tab by matching the tapped object against the toggle list.
        this.toggleExchangeType.indexValue = this.toggleExchangeType.toggleList
            .FindIndex(t => t.toggle.gameObject == tapObject);
        if (this.toggleExchangeType.indexValue == 0)
        {
            Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.SHOP_ROOT, false, 20, null);
            return;
        }
        // Sets the new tab before the re-sort, because makeItemList reads exchangeType to choose
        // the rows.
        exchangeType = (ExchangeType)toggleExchangeType.indexValue;
        this.resetItemList();
    }

    #endregion
}
