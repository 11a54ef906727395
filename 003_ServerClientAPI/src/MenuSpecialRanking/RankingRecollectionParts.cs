/*
 * Holds inspector-assigned references for one recollection entry: a button, five widget slots, a
 * symbol, title, description and point labels, and a frame. It contains no logic of its own.
 */
using UnityEngine;

namespace MenuSpecialRanking
{
    public class RankingRecollectionParts : MonoBehaviour
{
	public const int BOTTOM_WIDGET_INDEX = 2;
	
	public ButtonObject		 m_button;
	public UIWidget[]		 m_sprites = new UIWidget[5];
	public UISprite			 m_symbol;
	public UILabel			 m_title;
	public UILabel			 m_description;
	public UILabel			 m_point;
	public GameObject		 m_frame;
}
}
