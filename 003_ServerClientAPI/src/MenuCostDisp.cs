/*
 * Shows a cost label and a "/max" label, the max being the saved party cost, both drawn in white.
 * Init must run first, as it stores the two labels in static fields that Update uses.
 */
using UnityEngine;

public class MenuCostDisp {
	private static GameObject value;
	private static GameObject value_max;
	private static string tagName;

	private static GameObject parent = null;
	public static void Init( GameObject obj, string tag, int cost ) {
		parent = obj;
		tagName = tag;
		// With a null tag the labels are direct children of obj; otherwise they are found under
		// the child of obj named by tag.
		if( tagName == null ) {
			value		 	= parent.transform.Find( "cost_value"		).gameObject;
			value_max		= parent.transform.Find( "cost_value_max"	).gameObject;
		} else {
			GameObject Work = parent.transform.Find( tag ).gameObject;
			value		 	= Work.transform.Find( "cost_value"		).gameObject;
			value_max		= Work.transform.Find( "cost_value_max"	).gameObject;
		}
		Update( cost );
	}
	
	public static void Update( int cost ) {
		int num = SaveData.Data.partyCost;
		Color mycolor = new Color( 1,1,1,1 );
		MenuUtil.LabelTextColor( value,		null, cost.ToString(),			mycolor	);
		MenuUtil.LabelTextColor( value_max,	null, "/"+num,					mycolor	);
		set_max_potion( cost );
	}
	// 最大数の表示位置を調整
	private static void set_max_potion( int num ) {
		UILabel work = value.GetComponent<UILabel>();
		if( work ) {
			// Moves the max label to start where the value label ends, e.g. value at x 10 with
			// width 30 puts it at x 40.
			float posx = value.transform.localPosition.x+work.width;
			Vector2 pos = value_max.transform.localPosition;
			pos.x = posx;
			value_max.transform.localPosition = pos;
		}
	}
}
