/*
 * Shows an element icon sprite; both setters store the same id and differ only in picking the 128
 * or 48 sprite set, then resize it to native size.
 */
using UnityEngine;

public class ElementObject : MonoBehaviour {

	[SerializeField]private UISprite elementIcon;
	private ELEMENT id = ELEMENT.NONE;

	public ELEMENT ElementIDNormal{
		get{ return this.id; }
		set {
			this.id = value;
			this.elementIcon.spriteName = "atb_icon_128_"+ElementUtil.Suffix(id);
			this.elementIcon.MakePixelPerfect();
		}
	}
	public ELEMENT ElementIDSmall{
		get{ return this.id; }
		set {
			this.id = value;
			this.elementIcon.spriteName = "atb_icon_48_"+ElementUtil.Suffix(id);
			this.elementIcon.MakePixelPerfect();
		}
	}
}
