/*
 * Controls an icon built from four serialized UISprite layers: item, frame, bg and mat. SetIcon
 * changes the sprite names of item, frame and bg and tints only item, leaving mat untouched.
 * SetDepth and SetDimensions reach all four layers. The one-argument SetDepth gives each layer the
 * same depth.
 */
using UnityEngine;

public class ItemIcon : MonoBehaviour {
    [SerializeField]
    private UISprite item;
    [SerializeField]
    private UISprite frame;
    [SerializeField]
    private UISprite bg;
    [SerializeField]
    private UISprite mat;

    void Start () {

    }

    void Update () {

    }

    public void SetIcon(string itemName,string frameName,string bgName,Color color) {
        item.spriteName = itemName;
        frame.spriteName = frameName;
        bg.spriteName = bgName;
        item.color = color;
    }

    public void SetDepth(int depth) {
        SetDepth(depth, depth, depth, depth);
    }
    public void SetDepth(int itemDepth,int frameDepth, int bgDepth,int matDepth) {
        item.depth = itemDepth;
        frame.depth = frameDepth;
        bg.depth = bgDepth;
        mat.depth = matDepth;
    }

    public void SetDimensions(int w,int h) {
        item.SetDimensions(w, h);
        frame.SetDimensions(w, h);
        bg.SetDimensions(w, h);
        mat.SetDimensions(w, h);
    }
}
