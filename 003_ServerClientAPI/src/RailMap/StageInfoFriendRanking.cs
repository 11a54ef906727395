/*
 * Holds references for the friend ranking part of stage info: callers toggle the two arrows and
 * get the scroll controller from GetScrollViewController to drive the scrolling themselves.
 */
using UnityEngine;

namespace RailMap
{
    public class StageInfoFriendRanking : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_leftArrow; //左矢印
        [SerializeField]
        private GameObject m_rightArrow; //右矢印
        [SerializeField]
        private ScrollViewController m_scrollView; //スクロールをコントロールしているコンポーネント

        public void LeftArrowEnable(bool isEnable)
        {
            m_leftArrow.SetActive(isEnable);
        }
        public void RightArrowEnable(bool isEnable)
        {
            m_rightArrow.SetActive(isEnable);
        }

        public ScrollViewController GetScrollViewController()
        {
            return m_scrollView;
        }
    }
}
