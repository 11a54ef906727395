/*
 * Drives the ranking detail panel. It fills labels for the title, tips, the player's rank and
 * group, and adds list items to a container whose height is set from each new item's position. It
 * also switches between an overall and a group ranking, shown on two panels whose depths are
 * swapped; whichever has the higher depth decides whether the left one counts as active. Tab
 * presses write PanelKind flags into a composite toggle's bit mask, swap the panels and ask the
 * RankingDetail given through SetDetail to rebuild its list. Start records the widget's size so
 * ScrollViewAreaReset can restore it later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MenuSpecialRanking
{
    /// <summary>
    /// 比較詳細パネル
    /// </summary>
    public class RankingDetailPanel : MonoBehaviour
    {
        #region serialize filed
        [SerializeField]
        UILabel title;

        [SerializeField]
        UILabel myRank;	// 自分の順位

        [SerializeField]
        UILabel tips;

        [SerializeField]
        GameObject prefabDiverInfo;

        [SerializeField]
        UIWidget listItemContainer;

        public UIScrollView ScrollView;
        #endregion
        public ButtonObject ButtonPastRanking;

        private ScrollViewController scrollViewController;
        public ScrollViewController ScrollViewController
        {
            get
            {
                // Looks up the ScrollViewController on the scroll view once and reuses the cached
                // component after that.
                return scrollViewController ?? (scrollViewController = ScrollView.gameObject.GetComponent<ScrollViewController>());
            }
        }
        /// <summary>
        /// Items added through AddList, in the order added; the indexer reads from here.
        /// </summary>
        private List<GameObject> list = new List<GameObject>();


        #region from editor
        [SerializeField]
        UICompositeToggle m_toggle;
        [SerializeField]
        UICompositeToggle m_rightFrameToggle;
        [SerializeField]
        UIWidget m_leftFrameWidget;
        [SerializeField]
        UIPanel[] m_panels;
        [SerializeField]
        UILabel m_tabLabel;
        [SerializeField]
        UIWidget m_widget;
        [SerializeField]
        GameObject m_groupName;
        [SerializeField]
        UILabel m_groupLabel;
        [SerializeField]
        GameObject m_groupEntryFinishedTxt;
        #endregion

        #region 原因不明のボタン座標消滅対策
        /// <summary>
        /// Set by SetDetail. SwitchRanking calls RebuildList on it, so it must be set before a tab
        /// is pressed.
        /// </summary>
        private RankingDetail m_detail;
        #endregion


        #region from editor
        [SerializeField]
        private UISprite m_rightBaseSprite;
        [SerializeField]
        private UISprite m_rightFrameSprite;
        [SerializeField]
        private UILabel m_rightCategoryText;
        [SerializeField]
        private UISprite m_rightSymbolSprite;
        #endregion

        int m_width;
        int m_height;

        public void Start()
        {
            // Height is the absolute bottom edge and width is twice the absolute left edge, which
            // matches the full size when the widget is centred horizontally with its top edge at
            // 0. For example, x -320.7 and y -480 give width 640 (x is truncated before doubling)
            // and height 480.
            var rect = m_widget.drawingDimensions;
            m_height = System.Math.Abs((int)rect.y);
            m_width = System.Math.Abs((int)rect.x * 2);
        }


        public void SetTitle(string title)
        {
            this.title.text = title;
        }

        public void SetMyRank(int rank,bool isClear)
        {
            myRank.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "your_ranking");
            // A rank is shown only when it is positive and the ranking was cleared; otherwise the
            // not-joined text follows the prefix.
            if (rank > 0 && isClear)
            {
                myRank.text += string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank"), rank);
            }
            else
            {
                myRank.text += SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "not_joined");
            }
        }

        public void SetMyGroupRank(int rank, bool isEntry,bool isUnlocked)
        {
			myRank.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "your_ranking_group");
			// The cases are checked in order. An unlocked positive rank is shown first, then an
			// entered but unranked player gets the calculating text, and anyone else gets
			// not-joined.
			if (isUnlocked && 0 < rank)
            {
                myRank.text += string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank"), rank);
            }
			else if (isEntry)
            {
                myRank.text += SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "group_ranking_calculate");
            }
            else
            {
                myRank.text += SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "not_joined");
            }
        }

        public void SetDiverID(int inventoryID)
        {
            // The inventory id is converted to a save-data index before the diver info is read.
            int diverId = SaveData.DiverInventoryIDToIndex(inventoryID);
            SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoIndex(diverId);

            GameObject diverPos = transform.Find("list/your_rank/faceicon_pos").gameObject;
            GameObject obj = NGUITools.AddChild(diverPos, prefabDiverInfo);
            // The new icon is initialised with the diver info and then switched to its mini mode,
            // in that order.
            obj.SendMessage("initWithDiverInfo", diverInfo);
            obj.SendMessage("setMiniMode");
        }
        
        public void SetTips(string tips)
        {
            this.tips.text = tips;
        }
        
        public GameObject AddList(GameObject prefab, int bias, Vector3 pos = new Vector3())
        {
            var obj = NGUITools.AddChild(listItemContainer.gameObject, prefab);
            obj.transform.localPosition = pos;
            list.Add(obj);
            // The container keeps width 500, and its height is set to the item's distance below
            // the origin plus bias. For example, pos.y -600 and bias 120 give height 720, after
            // which the scrollbars are refreshed.
            var length = Mathf.Abs((int)pos.y);
            listItemContainer.SetDimensions(500, length + bias);
            ScrollView.UpdateScrollbars(true);

            return obj;
        }
        public GameObject this[int index]
        {
            get { return list[index]; }
        }
        public void SetDetail(RankingDetail detail)
        {
            m_detail = detail;
        }

        void SwitchPanel()
        {
            // Swapping the two depths brings the other panel to the front; IsPanelActiveLeft reads
            // the result.
            var tmp = m_panels[0].depth;
            m_panels[0].depth = m_panels[1].depth;
            m_panels[1].depth = tmp;
        }
        public bool IsPanelActiveLeft
        {
            get
            {
                return m_panels[0].depth > m_panels[1].depth;
            }
        }
        public bool IsPanelActiveRight
        {
            get
            {
                return !IsPanelActiveLeft;
            }
        }
        
        /// <summary>
        /// Bit flags. GroupRankingOff and the tab handlers write combinations of them into the
        /// composite toggle's bitMaskValue.
        /// </summary>
        public enum PanelKind
        {
            NONE = 0x0000,
            WINDOW_LEFT = 0x0001,
            PANEL_RIGHT = 0x0002,
            FRAME_LEFT = 0x0004,
            FRAME_RIGHT = 0x0008,
            TAB_SYMBOL = 0x0010
        }
        
        public void GroupRankingOff()
        {
            // Turns on the left window, right panel, left frame and tab symbol parts together, and
            // gives the left frame the colour of the right frame toggle's second entry.
            m_toggle.bitMaskValue = (int)PanelKind.WINDOW_LEFT | (int)PanelKind.PANEL_RIGHT | (int)PanelKind.FRAME_LEFT | (int)PanelKind.TAB_SYMBOL;
            m_leftFrameWidget.color = m_rightFrameToggle.toggleList[1].color;
        }
        #region 合同ランキング
        public void SetRightPanelGroupCompetitionRanking()
        {
            var co = new Color(0.08f, 0.67f, 0.45f);
            m_rightBaseSprite.color = co;
            m_rightFrameSprite.color = co;
            m_rightFrameToggle.toggleList[1].color = co;
            m_rightSymbolSprite.spriteName = "ranking_vs_group_btn";
            // The localization component's message id is set alongside the text so both refer to
            // the group competition message.
            m_rightCategoryText.GetComponent<SYVERIOLocalization>().MessageId = "ranking_group_competition";
            m_rightCategoryText.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_group_competition");
        }
        #endregion
        public void SwitchRankingTabLabel(bool isOverall)
        {
            m_tabLabel.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", isOverall ? "ranking_overall" : "ranking_group");
        }

        #region ボタン
        /// <summary>
        /// 総合ランキングのタブ
        /// </summary>
        public void OnClick_Overall()
        {
            // Ignored while a menu transition is running; OnClick_Overall_Force runs the same
            // steps without this check.
            if (Menu.MenuSubRoot.IsMoveMenu())
            {
                return;
            }
            m_toggle.bitMaskValue = (int)PanelKind.FRAME_RIGHT;
            SwitchRanking(true);
        }
        /// <summary>
        /// 総合ランキングのタブを強制的に走る
        /// </summary>
        public void OnClick_Overall_Force()
        {
            m_toggle.bitMaskValue = (int)PanelKind.FRAME_RIGHT;
            SwitchRanking(true);
        }
        /// <summary>
        /// グループ順位
        /// </summary>
        public void OnClick_Group()
        {
            if (Menu.MenuSubRoot.IsMoveMenu())
            {
                return;
            }
            m_toggle.bitMaskValue = (int)PanelKind.FRAME_LEFT;
            SwitchRanking(false);
        }
        /// <summary>
        /// Plays the OK sound, swaps the panel depths and rebuilds the list through the
        /// RankingDetail set by SetDetail.
        /// </summary>
        void SwitchRanking(bool isOverall)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

            SwitchPanel();
            m_detail.RebuildList();
        }

        public void SetGroupNameEnable(bool isEnable)
        {
            m_groupName.SetActive(isEnable);
        }
        public void SetGroupName(string name)
        {
            m_groupLabel.text = name;
        }

        public void SetGroupEntryFinishedTxtEnable(bool isEnable)
        {
            m_groupEntryFinishedTxt.SetActive(isEnable);
        }
        #endregion
        /// <summary>
        /// 疑似的にScrollView領域をリセット
        /// </summary>
        public void ScrollViewAreaReset()
        {
            // Restores the widget size recorded in Start and moves the scroll view back to its
            // start.
            m_widget.SetDimensions(m_width, m_height);
            ScrollView.ResetPosition();
        }
    }
}
