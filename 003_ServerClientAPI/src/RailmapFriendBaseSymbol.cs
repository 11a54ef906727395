/*
 * Acts as a friends' base on the map, filling a fixed pool of friend symbols with up to five
 * friends and relaying their clicks through OnClickCallback. Clicking the base plays its open
 * animation, turns off its own collider and turns on the friends' colliders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class RailmapFriendBaseSymbol : MonoBehaviour
{
    public System.Action<SCAPI_FriendList._FRIEND_LIST> OnClickCallback { get; set; }

    /// <summary>
    /// animator
    /// </summary>
    [SerializeField]
    Animator animator;

    /// <summary>
    /// 基地をクリックした時の当たり判定
    /// </summary>
    [SerializeField]
    private BoxCollider boxCollider;

    /// <summary>
    /// 基地に配置する友達リスト
    /// </summary>
    [SerializeField]
    private List<RailmapFriendSymbol> friendSymbolList = new List<RailmapFriendSymbol>();

    /// <summary>
    /// Marks the next unused pool slot; nothing here resets it, so a later Initialize continues
    /// from where the previous one stopped.
    /// </summary>
    private int friendSymbolIndex;

    /// <summary>
    /// 友達リストの設定
    /// </summary>
    /// <param name="friendList"></param>
    public void Initialize(List<SCAPI_FriendList._FRIEND_LIST> friendList)
    {
        // The friend count is capped at five and by the pool size, whichever is smaller; with 8
        // friends and a pool of 3, three are set up.
        foreach (var friendData in friendList.Take(5))
        {
            var friendSymbol = this.GetFriendSymbol();

            if (friendSymbol == null)
            {
                break;
            }

            friendSymbol.Initialize(friendData);
            friendSymbol.OnClickCallback += OnClickFriendIcon;
        }
    }


    /// <summary>
    /// 友達コントローラを取得する
    /// </summary>
    /// <returns></returns>
    private RailmapFriendSymbol GetFriendSymbol()
    {
        // Returns null once the pool is used up, which ends the loop in Initialize.
        if (this.friendSymbolIndex >= this.friendSymbolList.Count)
        {
            return null;
        }

        var result = this.friendSymbolList[this.friendSymbolIndex];
        this.friendSymbolIndex++;

        return result;
    }


    /// <summary>
    /// 基地をクリックしたときのイベント
    /// </summary>
    public void OnClick()
    {
        // Colliders are enabled on every pool symbol, including any that received no friend.
        this.animator.SetTrigger("open");

        // 当たり判定オフ
        this.boxCollider.enabled = false;

        // 友達の当たり判定オンにする
        foreach (var datum in this.friendSymbolList) {
            datum.EnableBoxCollider();
        }
    }


    /// <summary>
    /// 友達のアイコンをクリックした時
    /// </summary>
    /// <param name="friendData"></param>
    public void OnClickFriendIcon(SCAPI_FriendList._FRIEND_LIST friendData)
    {
        OnClickCallback.Call(friendData);
    }
}
