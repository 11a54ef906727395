using UnityEngine;
using System;

/// <summary>
/// マップのドラッグ状態を通知します
/// </summary>
public class RailmapAreaChangeDragEvent : MonoBehaviour
{
    /// <summary>
    /// マップのドラッグ通知
    /// </summary>
    public System.Action<Vector2> OnDragArea { get; set; }

    /// <summary>
    /// マップのドラッグ時に、スクロールバーチェックのため、スクロールバーを入れる
    /// </summary>
    [SerializeField]
    private UIScrollBar scrollBar;

    /// <summary>
    /// マップのドラッグ終了通知
    /// </summary>
    public System.Action OnDragEndArea { get; set; }
    
    /// <summary>
    /// ドラッグ中
    /// </summary>
    /// <param name="delta"></param>
    void OnDrag(Vector2 delta)
    {
        // Call is used so that no listener being set is not an error.
        OnDragArea.Call(delta);
    }

    /// <summary>
    /// ドラッグしが終了した時
    /// </summary>
    private void OnDragEnd()
    {
        // Sent once when the drag ends, separate from the per-frame delta notifications.
        OnDragEndArea.Call();
    }
}
