/*
 * Shows the number of owned cards against the saved card maximum, in white, or in red once the
 * count goes over the maximum. Init must run first, storing the two labels in static fields that
 * Update reads.
 */
using UnityEngine;

public class MenuHaveCardDisp {
	private static GameObject value;
	private static GameObject value_max;
	private static string tagName;

	private static GameObject parent = null;
	public static void Init( GameObject obj, string tag ) {
		parent = obj;
		tagName = tag;
		if( tagName == null ) {
			value		 	= parent.transform.Find( "value"		).gameObject;
			value_max		= parent.transform.Find( "value_max"	).gameObject;
		} else {
			GameObject Work = parent.transform.Find( tag ).gameObject;
			value		 	= Work.transform.Find( "value"		).gameObject;
			value_max		= Work.transform.Find( "value_max"	).gameObject;
		}
		Update();
	}
	
	public static void Update() {
		// One entry of diverList is left out of the count, e.g. 21 entries against a max of 20
		// show 20/20 in white.
		int num = SaveData.Data.diverList.Count-1;
		int max = SaveData.Data.CardMax;
		Color mycolor = (num <= max) ? new Color( 1,1,1,1 ) : new Color( 1,0,0,1 );
		MenuUtil.LabelTextColor( value,		null, num.ToString(),			mycolor	);
		MenuUtil.LabelTextColor( value_max,	null, "/"+max,					mycolor	);
		set_max_potion( num );
	}
	// 最大数の表示位置を調整
	private static void set_max_potion( int num ) {
		UILabel work = value.GetComponent<UILabel>();
		if( work ) {
			// Keeps "/max" right after the count, whose label width changes with its number of
			// digits.
			float posx = value.transform.localPosition.x+work.width;
			Vector2 pos = value_max.transform.localPosition;
			pos.x = posx;
			value_max.transform.localPosition = pos;
		}
	}
}
