/*
 * Holds inspector-set references that RankingDetail fills: the scroll list parts, the parent for
 * the own diver icon, and the rank label.
 */
using UnityEngine;

public class RankingDetailWindow : MonoBehaviour {
    public GameObject prefabDiverInfo;		//ダイバー
    public ScrollViewController m_scrollviewcontroller;
    public UIScrollView m_scrollview;
    public GameObject m_scrollBarObj;
    public GameObject m_Container;
    public UIWidget m_widget;


    public GameObject m_faceicon;
    public UILabel m_rankvalue;
}
