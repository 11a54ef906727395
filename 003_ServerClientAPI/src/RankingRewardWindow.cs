/*
 * Holds the scroll, scrollbar, container and sizing widget references that RankingReward fills and
 * resizes.
 */
using UnityEngine;

public class RankingRewardWindow : MonoBehaviour {
	public ScrollViewController m_scrollviewcontroller;
	public UIScrollView m_scrollview;
	public GameObject m_scrollbarObj;
	public GameObject m_Container;
	public UIWidget	m_widget;
}
