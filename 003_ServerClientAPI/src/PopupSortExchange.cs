/*
 * Filters the saved exchange items for the list screen. The filter buttons only choose _curFilter
 * and animate the chosen button. Sorting happens in sortItem, which runs on confirm, from
 * initFilter, or by SendMessage from the list screen. sortItem refills one shared list with the
 * items that pass checkItem and gives it to the callBackSortBack delegate together with the
 * filter.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupSortExchange : MonoBehaviour
{
    [HideInInspector] public callbackSort callBackSortBack;

    [SerializeField] ButtonsObject _exchangeButtons;
    [SerializeField] List<GameObject> _exchangeList;
    
    GameObject _curObject;
    List<ExchangeItemInfo> _itemList;
    FILTER_EXCHANGE _curFilter;

    const int _iconDiver = 4;


    const string StrFilterAll = "1";
    const string StrFilterOn = "ON";
    const string StrFilterOff = "off";

    [HideInInspector]
    public delegate void callbackSort(List<ExchangeItemInfo> list, FILTER_EXCHANGE filter);



    void Awake()
    {
        _exchangeButtons.callBack = this.onFilterExchange;
    }

    public void initFilter()
    {
        _itemList = new List<ExchangeItemInfo>();

        this.setFilterAll();
        this.sortItem();
    }


    void setFilterAll()
    {
        _curFilter = FILTER_EXCHANGE.ALL;
        _curObject = _exchangeList[0];

        this.toggleAnimationFilter(_exchangeList[0], true);

        for (int i = 1; i < _exchangeList.Count; i++)
        {
            this.toggleAnimationFilter(_exchangeList[i], false);
        }
    }

    void setFilter(int index)
    {
        // Button idx n (other than 1) gives index n - 1, so the filter value becomes n and
        // _exchangeList[n - 1] is highlighted.
        _curFilter = (FILTER_EXCHANGE)(index + 1);
        this.toggleAnimationFilter(_exchangeList[index], true);
        _curObject = _exchangeList[index];
    }


    /// <summary>
    /// idx 1 selects ALL; other buttons first dim the one picked before.
    /// </summary>
    void onFilterExchange(int idx, int param)
    {
        if (idx == 1)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
            this.setFilterAll();
        }
        else
        {
            if (null != _curObject)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
                this.toggleAnimationFilter(_curObject, false);
            }

            this.setFilter(idx - 1);
        }
    }

    public void OnConfirm()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
        this.sortItem();
        MenuUtil.SetBool(this.gameObject, null, "switch", false);
    }

    public void ClosePopup()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
        MenuUtil.SetBool(this.gameObject, null, "switch", false);
    }


    public void sortItem()
    {
        // The same list instance is cleared and refilled each time and handed to the callback, so
        // the receiver holds this live list.
        _itemList.Clear();
        for (int i = 0; i < SaveData.Data.ExchangeItemList.Count; i++)
        {
            if (this.checkItem(SaveData.Data.ExchangeItemList[i]))
            {
                _itemList.Add(SaveData.Data.ExchangeItemList[i]);
            }
        }
        if (null != callBackSortBack)
        {
            callBackSortBack(_itemList, _curFilter);
        }
    }


    bool checkItem(ExchangeItemInfo info)
    {
        // Limited items (maximum above zero) with none remaining are hidden under every filter.
        if (0 < info.maximum && info.remain == 0)
        {
            return false;
        }

        if (_curFilter == FILTER_EXCHANGE.ALL)
        {
            return true;
        }

        if (_curFilter == FILTER_EXCHANGE.LIKE)
        {
            // LIKE keeps items on sale or with stock above zero; an unset remain of -1 does not
            // count.
            return (0 < info.bSale || 0 < info.remain) ? true : false;
        }

        // The category filters apply only to diver items: RAINFORCE keeps category_id 1, EVOLVE 2,
        // SKILL 3 and PARAM 4. Other items are dropped.
        if (info.itemType == _iconDiver)
        {
            var diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.diverID];
            switch (_curFilter)
            {
                case FILTER_EXCHANGE.RAINFORCE:
                    return (diver.category_id + 1 == 2) ? true : false;
                case FILTER_EXCHANGE.EVOLVE:
                    return (diver.category_id + 1 == 3) ? true : false;
                case FILTER_EXCHANGE.SKILL:
                    return (diver.category_id + 1 == 4) ? true : false;
                case FILTER_EXCHANGE.PARAM:
                    return (diver.category_id + 1 == 5) ? true : false;
                default:
                    return true;
            }
        }

        return false;
    }


    void toggleAnimationFilter(GameObject g, bool on)
    {
        if (null != g)
        {
            if (on)
            {
                // The selected button fades in and grows to 1.1; unselected buttons fade to half
                // alpha and shrink to 0.9.
                TweenAlpha.Begin(g, 0.15f, 1f);
                TweenScale.Begin(g, 0.15f, new Vector3(1.1f, 1.1f, 1.1f));
            }
            else
            {
                TweenAlpha.Begin(g, 0.15f, 0.5f);
                TweenScale.Begin(g, 0.15f, new Vector3(0.9f, 0.9f, 0.9f));
            }
        }
    }
}
