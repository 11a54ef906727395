/*
 * Decoration images on the rail map that drift across the screen without end. Initialize loads the
 * texture and applies size, scale and rotation, then calls the virtual Reset. Reset puts the
 * object at a random start, tweens it vertically, and registers itself as the tween's finish
 * handler, so each finished pass starts another. The subclasses change only the start and end
 * points, or add a randomised swinging rotation.
 */
using Gallerex.Sdk.Util;
using UnityEngine;

public class RailmapDecorationSymbol_Base : MonoBehaviour
{
    [SerializeField]
    private UITexture texture;

    /// <summary>
    /// テクスチャを初期設定する
    /// </summary>
    protected void SetupTexture(string textureName)
    {
        // The texture is assigned only inside the load callback, so the widget shows no image
        // until loading finishes.
        UnitySingleton<GameResourceManager>.Instance.LoadTexture(textureName, () =>
        {
            texture.mainTexture = UnitySingleton<GameResourceManager>.Instance.Texture(textureName);
        });
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(AreaData.Decoration decoration)
    {
        SetupTexture(decoration.image);
        // サイズ
        texture.SetDimensions(decoration.width, decoration.height);
        // 大きさ
        texture.transform.localScale = new Vector2(decoration.size, decoration.size);
        // 角度
        texture.transform.localRotation = Quaternion.AngleAxis((float)decoration.rotate, Vector3.forward);
        // リセット
        Reset();
    }

    /// <summary>
    /// リセット
    /// </summary>
    public virtual void Reset()
    {
        // Integer Random.Range excludes the maximum, so x falls in -320..319 and y in 600..4999.
        // The float ranges give a fall lasting 38 to 42 seconds, after a delay of 0.1 to 100
        // seconds.
        int fromX = Random.Range(-320, 320);
        int fromY = Random.Range(600, 5000);
        transform.localPosition = new Vector3(fromX, fromY);
        float t = Random.Range(38f, 42f);
        Vector3 to = new Vector3(fromX, -700);
        float d = Random.Range(0.1f, 100f);
        TweenPosition.Begin(gameObject, t, to).delay = d;
        // EventDelegate.Set replaces the tween's finish handlers instead of adding one, so each
        // loop leaves exactly one Reset registered.
        EventDelegate.Set(GetComponent<TweenPosition>().onFinished, new EventDelegate.Callback(Reset));
    }
}

/// <summary>
/// Uses the base Reset unchanged: it starts above the view and falls to y -700.
/// </summary>
public class RailmapDecorationSymbol_RandomFall : RailmapDecorationSymbol_Base
{
}

public class RailmapDecorationSymbol_RandomRise : RailmapDecorationSymbol_Base
{
    /// <summary>
    /// リセット
    /// </summary>
    public override void Reset()
    {
        int fromX = Random.Range(-320, 320);
        int fromY = Random.Range(-5000, -600);
        transform.localPosition = new Vector3(fromX, fromY);
        float t = Random.Range(38f, 42f);
        Vector3 to = new Vector3(fromX, 700);
        float d = Random.Range(0.1f, 100f);
        TweenPosition.Begin(gameObject, t, to).delay = d;
        EventDelegate.Set(GetComponent<TweenPosition>().onFinished, new EventDelegate.Callback(Reset));
    }
}

public class RailmapDecorationSymbol_RightFall : RailmapDecorationSymbol_Base
{
    /// <summary>
    /// リセット
    /// </summary>
    public override void Reset()
    {
        // The fixed x keeps these symbols in a single column at x 230.
        int fromX = 230;
        int fromY = Random.Range(5000, 600);
        transform.localPosition = new Vector3(fromX, fromY);
        float t = Random.Range(38f, 42f);
        Vector3 to = new Vector3(fromX, -700);
        float d = Random.Range(0.1f, 100f);
        TweenPosition.Begin(gameObject, t, to).delay = d;
        EventDelegate.Set(GetComponent<TweenPosition>().onFinished, new EventDelegate.Callback(Reset));
    }
}

public class RailmapDecorationSymbol_SwingRandomFall : RailmapDecorationSymbol_Base
{
    [SerializeField]
    private TweenRotation tweenRotation;

    void Start()
    {
        // A random delay and duration give each instance its own swing timing.
        tweenRotation.delay = Random.Range(0.1f, 1f);
        tweenRotation.duration = Random.Range(3f, 4f);
    }
}
