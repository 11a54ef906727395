/*
 * Base component for NGUI popups. It fetches the required UIPanel on first use and exposes that
 * panel's sorting order and depth. It opens and closes by scaling windowRoot vertically. Close
 * destroys the object after ANIMATION_TIME, which is the length of its shrink animation.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ポップアップの親クラス
/// ポップアップ本体にアタッチする
/// </summary>
[RequireComponent(typeof(UIPanel))]
[DisallowMultipleComponent]
public class Popup : MonoBehaviour {

    [SerializeField, Tooltip("ポップアップのウィンドウ本体のルートオブジェクトを指定してください。ポップアップを開く際のアニメーションで使います")]
    Transform windowRoot;
    protected const float ANIMATION_TIME = 0.1f;
    UIPanel panel;

    protected UIPanel Panel
    {
        get {
            if (panel == null) {
                panel = GetComponent<UIPanel>();
            }
            return panel;
        }
    }

    public int SortOrder
    {
        set { Panel.sortingOrder = value; }
        get { return Panel.sortingOrder; }
    }

    public int Depth
    {
        get { return Panel.depth; }
        set { Panel.depth = value; }
    }

    public virtual void Open()
    {
        StartCoroutine(VerticalScaleAnimation(0, 1f, ANIMATION_TIME));
    }

    public virtual void Close()
    {
        StartCoroutine(VerticalScaleAnimation(1f, 0, ANIMATION_TIME));
        Destroy(gameObject, ANIMATION_TIME);
    }

    /// <summary>
    /// speed is a duration in seconds, because t gains deltaTime/speed each frame. For example, 0.1
    /// at 60 fps reaches 1 in six frames. WaitWhile runs the lambda every frame, so the lambda
    /// itself drives the animation and ends it once t hits 1.
    /// </summary>
    protected IEnumerator VerticalScaleAnimation(float from, float to, float speed)
    {
        float t = 0;
        yield return new WaitWhile(() => {
            t = Mathf.Clamp01(t + Time.deltaTime / speed);
            var s = Mathf.Lerp(from, to, t);
            Vector3 scale = windowRoot.localScale;
            scale.y = s;
            windowRoot.localScale = scale;
            return t < 1;
        });
    }
}
