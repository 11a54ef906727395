/*
 * Singleton registry of open popups keyed by a string id. Open instantiates a prefab under the
 * NGUICamera object, records it, raises it above every other registered popup and then calls its
 * Open. Close and CloseAll call Close on entries and then drop them. Entries whose objects Unity
 * has destroyed compare equal to null and are pruned before lookups through OpendPopupList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * ポップアップ管理クラス
 */
public class PopupManager : SingletonMonoBehaviour<PopupManager>
{
    /// <summary>
    /// Maps each id to its popup instance. Read it through OpendPopupList so that destroyed entries
    /// are removed first.
    /// </summary>
    private Dictionary<string, Popup> popups = new Dictionary<string, Popup>();

    //表示中のポップアップリスト取得用プロパティ
    private Dictionary<string, Popup> OpendPopupList
    {
        get
        {
            RemoveDestroyedPopup();
            return popups;
        }
    }

    /**
     * ポップアップが1つでも開いているか
     */
    public bool IsOpen()
    {
        return OpendPopupList.Count > 0;
    }

    /**
     * ポップアップを開く
     * @param popupID ポップアップのID
     * @param popupPrefab ポップアッププレハブ
     * @param onOpen ポップアップを開くタイミングで呼ばれたいコールバック
     * @return 生成したPopupクラスのインスタンス
     */
    public Popup Open(string popupID, GameObject popupPrefab, Action<Popup> onOpen = null)
    {
        //まず破棄されたポップアップがないかチェック
        RemoveDestroyedPopup();

        // Opening an id that is already present creates no second copy. It brings the existing
        // popup to the front and returns it, ignoring the new prefab and onOpen.
        if (ExistPopup(popupID))
        {
            SetForward(OpendPopupList[popupID]);
            return OpendPopupList[popupID];
        }

        //popupPrefabにPopupコンポーネントを持っているかチェック
        Popup popupComponent = popupPrefab.GetComponent<Popup>();
        // A prefab without a Popup component returns null, and nothing is instantiated or
        // registered.
        if (popupComponent == null)
        {
            return null;
        }

        int layer = popupPrefab.layer;
        GameObject child = NGUITools.AddChild(GameObject.Find("NGUICamera"), popupPrefab);
        // The prefab's layer is copied onto the clone explicitly so the clone renders on that
        // layer.
        child.layer = layer;
        Popup instance = child.GetComponent<Popup>();
        // The instance is registered before SetForward, so the max search includes it. That search
        // still places it above every other popup.
        OpendPopupList[popupID] = instance;

        // For example, with registered popups at SortOrder 10 and 12 and a new one at 0, the max
        // is 12, so the new popup gets 13.
        SetForward(instance);
        if (onOpen != null)
        {
            // onOpen runs before instance.Open, so it can set texts or data that the popup reads
            // while opening.
            onOpen(instance);
        }

        instance.Open();
        return instance;
    }

    /**
     * ポップアップを閉じる
     * @param popupID ポップアップのID
     * @param onClose ポップアップを閉じるタイミングで呼ばれたいコールバック
     */
    public void Close(string popupID, Action<Popup> onClose = null)
    {
        //まず破棄されたポップアップがないかチェック
        RemoveDestroyedPopup();

        //ポップアップ情報が無かったら以下の処理を行う必要ない
        if (!OpendPopupList.ContainsKey(popupID))
        {
            return;
        }

        if (ExistPopup(popupID))
        {
            // onClose receives the popup before the popup's own Close runs.
            if (onClose != null)
            {
                onClose(OpendPopupList[popupID]);
            }
            OpendPopupList[popupID].Close();
        }
        // The entry is removed whether or not Close ran.
        OpendPopupList.Remove(popupID);
    }

    /**
     * オープンされたすべてのポップアップを閉じる
     */
    public void CloseAll()
    {
        // Keys are copied to a list first because Close removes entries during the loop.
        foreach (string key in OpendPopupList.Keys.ToList())
        {
            Close(key);
        }
    }

    /**
     * 指定したポップアップが開かれているかチェック
     * @return 開かれているなら true
     */
    public bool ExistPopup(string popupID)
    {
        if (GetInstance(popupID) != null)
        {
            return true;
        }
        return false;
    }

    /**
     * Popupクラスのインスタンスを取得
     * @param popupID ポップアップのID
     * @return Popupクラスのインスタンス
     */
    public Popup GetInstance(string popupID)
    {
        if (OpendPopupList.ContainsKey(popupID))
        {
            return OpendPopupList[popupID];
        }
        return null;
    }

    /**
     * 表示しているポップアップのうち、(order+1)番目に大きいポップアップを返す
     * GetInstanceByDisplayOrder(0) で最も大きいポップアップを取得 (⇔ SetForward(前面への移動)と逆のアナロジー)
     * @param order インデックス
     * @return Popupクラスのインスタンス orderが範囲外の場合はnull
     */
    public Popup GetInstanceByDisplayOrder(int order)
    {

        // Popups are ordered by SortOrder, highest first, so order 0 is the front popup. With
        // orders 13, 12 and 10, order 1 returns the popup at 12, and order 3 or more returns null.
        return OpendPopupList.Select(kv => kv.Value)
            .OrderByDescending(s => s.SortOrder)
            .ElementAtOrDefault(order);
    }

    /**
     * 渡されたポップアップを最前面に移動させる
     * @param popup 対象となるPopupクラスのインスタンス
     */
    public void SetForward(Popup popup)
    {
        Popup maxPopup = OpendPopupList.Select(kv => kv.Value).OrderByDescending(s => s.SortOrder).FirstOrDefault();

        if (maxPopup != null)
        {
            popup.SortOrder = maxPopup.SortOrder + 1;
            // Depth is taken from the popup with the highest SortOrder plus one, not from the
            // largest Depth among popups.
            popup.Depth = maxPopup.Depth + 1;
        }
    }

    /**
     * Destroyされているポップアップを削除
     */
    void RemoveDestroyedPopup()
    {
        //Destroyされてるキーを収集
        List<string> RemoveKeyList = popups.Where(kv => kv.Value == null).Select(kv => kv.Key).ToList();

        //Destroyされたrキーを削除
        foreach (string RemoveKey in RemoveKeyList)
        {
            popups.Remove(RemoveKey);
        }
    }
}
