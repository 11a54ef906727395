/*
 * An area variant that scales the background textures already under bgPanel and widens the panel
 * clips, instead of building content from area data, and registers the tween reset again.
 */
using UnityEngine;
using ServerClientAPI;

public class Railmap_Ep2_End : Railmap_Ep2
{
    /// <summary>
    /// Declared with new, so it runs only when called through a Railmap_Ep2_End reference.
    /// </summary>
    public new void Initialize(AreaData _areaData, float _scale)
    {
        scale = _scale;

        var textures = bgPanel.GetComponentsInChildren<UITexture>();
        foreach (var texture in textures)
        {
            float width = texture.width * scale;
            float height = texture.height * scale;
            texture.SetDimensions((int)width, (int)height);
        }
        SetScale(scale);

        // 戻り終了
        tweenPosition.AddOnFinished(() =>
        {
            isAreaChangeing = false;
        });
    }
}
