using UnityEngine;

public class RailmapGoddessSymbol : MonoBehaviour
{
    /// <summary>
    /// 基地に配置する女神の立ち絵
    /// </summary>
    [SerializeField]
    private UITexture goddessTexture;

    /// <summary>
    /// animator
    /// </summary>
    [SerializeField]
    private Animator animator;

    /// <summary>
    /// 女神のイメージからロードしてくる
    /// </summary>
    /// <param name="goddessData"></param>
    public void Initialize(AreaData.GoddessData goddessData)
    {
        // The texture is assigned asynchronously when loading completes; until then the previous
        // texture stays.
        Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadTexture(
            goddessData.image,
            () => {
                this.goddessTexture.mainTexture = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(goddessData.image);
            }
        );
    }

    /// <summary>
    /// 女神が解放された時、配置された時のイベント
    /// </summary>
    public void StartUnLockEvent()
    {
        // Trigger for the unlock animation, separate from the persistent state set by
        // SetUnLockedState.
        this.animator.SetTrigger("cl");
    }

    /// <summary>
    /// 女神が解放されているか変更する
    /// </summary>
    /// <param name="b"></param>
    public void SetUnLockedState(bool b)
    {
        this.animator.SetBool("state_cl", b);
    }

    /// <summary>
    /// 女神のピースが集まっているか変更する
    /// </summary>
    /// <param name="index"></param>
    /// <param name="state"></param>
    public void SetPieceState(int index, bool state)
    {
        // Parameter names are zero-padded to two digits, e.g. index 3 sets switch_03; an index
        // with no matching parameter has no effect.
        this.animator.SetBool("switch_" + index.ToString("D2"), state);
    }
    
    /// <summary>
    /// 女神をクリックした時
    /// </summary>
    public void OnClick()
    {
        
    }
}
