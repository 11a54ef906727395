/*
 * Shows one friend's diver icon on the map and reports that friend's data through OnClickCallback
 * when clicked. The icon texture loads asynchronously, and its collider starts disabled until the
 * owning base enables it.
 */
using System;
using UnityEngine;

public class RailmapFriendSymbol : MonoBehaviour
{
    public System.Action<SCAPI_FriendList._FRIEND_LIST> OnClickCallback { get; set; }

    /// <summary>
    /// アイコンのテクスチャを表示
    /// </summary>
    [SerializeField]
    private UITexture diverTexture;

    /// <summary>
    /// クリック時の当たり判定
    /// </summary>
    [SerializeField]
    private BoxCollider boxCollider;

    /// <summary>
    /// 友達のデータ
    /// </summary>
    private SCAPI_FriendList._FRIEND_LIST friendData;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="friend"></param>
    public void Initialize(SCAPI_FriendList._FRIEND_LIST friend)
    {
        this.friendData = friend;

        // The friend's diver_id selects the diver entry whose image_id names the texture.
        var diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[this.friendData.diver_id];

        // The name is zero-padded to four digits; image_id 7 becomes "chF_0007".
        Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadTexture(
            string.Format("chF_{0:D4}", diverData.image_id),
            () => {
                this.diverTexture.mainTexture = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(string.Format("chF_{0:D4}", diverData.image_id));
                // The symbol is activated only after its texture has loaded.
                this.gameObject.SetActive(true);
            }
        );
    }


    /// <summary>
    /// 当たり判定を変更
    /// </summary>
    public void EnableBoxCollider()
    {
        this.boxCollider.enabled = true;
    }

    /// <summary>
    /// クリック時のイベント
    /// </summary>
    public void OnClick()
    {
        OnClickCallback.Call(this.friendData);
    }
}
