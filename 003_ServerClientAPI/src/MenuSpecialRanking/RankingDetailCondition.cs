/*
 * Shows a window listing ranking entry conditions. Callers add conditions, and each one is a clone
 * of a hidden template row placed in a table. On Start the window measures the table from a head
 * marker to a tail marker and sizes itself from that distance, capped by the root's manual height.
 * When there are no conditions it shows a body text instead of the list. Closing clears the
 * back-button callback, turns the "switch" flag off and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MenuSpecialRanking
{
    /// <summary>ランキング詳細にある「ランキング参加条件」。</summary>
    public class RankingDetailCondition : MonoBehaviour
    {
        [SerializeField]
        UILabel m_LabelTitle;

        [SerializeField]
        UILabel m_LabelBody;

        [SerializeField]
        UITable m_TableConditions;

        [SerializeField]
        UIScrollView m_ScrollViewConditions;

        [SerializeField]
        RankingDetailConditionParts m_Parts;

        [SerializeField]
        UIWidget m_WidgetListHead;

        [SerializeField]
        UIWidget m_WidgetListTail;

        [SerializeField]
        UIWidget m_WidgetWindow;

        [SerializeField]
        UIPanel m_BasePanel;

        [SerializeField]
        ButtonObject m_ButtonObject;

        [SerializeField]
        UIButton m_Button;


        const Int32 WINDOW_ADJUST_SIZE = 176;


        //
        // Unity event
        //

        void Start()
        {

            // Routes the back button through the same onClick handlers as the close button, so
            // both paths close the window the same way.
            m_ButtonObject.callBack = (Int32 _dummy1, Int32 _dummy2) =>
            {
                EventDelegate.Execute(m_Button.onClick);
            };

            m_ButtonObject.gameObject.layer = 19;
            m_ButtonObject.enableBack();

            // The template row stays hidden; AddCondition clones it and activates only the clone.
            m_Parts.gameObject.SetActive(false);

            // Detaching and reattaching the tail marker moves it to the end of the table's
            // children, after any rows added before Start, so it still marks the bottom once the
            // table is repositioned.
            m_WidgetListTail.gameObject.transform.parent = null;
            m_WidgetListTail.gameObject.transform.parent = m_TableConditions.gameObject.transform;

            m_TableConditions.Reposition();

            if (GetCount() > 0)
            {
                // Height of the list from head marker to tail marker. For example, a head at y 0
                // and a tail at y -300 give 300, so the window becomes 476 if that is below the
                // root's manual height; otherwise it keeps its current height.
                Int32 length_y = (Int32)Mathf.Abs(m_WidgetListTail.gameObject.transform.localPosition.y -
                                     m_WidgetListHead.gameObject.transform.localPosition.y);

                if (length_y + WINDOW_ADJUST_SIZE < m_BasePanel.root.manualHeight)
                {
                    m_WidgetWindow.height = length_y + WINDOW_ADJUST_SIZE;
                }
                m_LabelBody.gameObject.SetActive(false);
            }
            else
            {
                // With no conditions the window uses a fixed height and shows the body text in
                // place of the list.
                m_WidgetWindow.height = 376;
                m_LabelBody.gameObject.SetActive(true);
            }
            StartCoroutine(Coroutine_ResetScrollView());

            MenuUtil.SetBool(gameObject, null, "switch", true);
        }



        IEnumerator Coroutine_ResetScrollView()
        {
            // Waits three frames so the table and window size changes have been applied before the
            // scroll view is reset to its start.
            yield return null;
            yield return null;
            yield return null;

            m_ScrollViewConditions.ResetPosition();
        }

        void Update()
        {

        }


        //
        // public
        //

        public void SetTitle(String Text)
        {
            if (m_LabelTitle != null)
            {
                m_LabelTitle.text = Text;
            }
        }



        public void SetBody(String Text)
        {
            if (m_LabelBody != null)
            {
                m_LabelBody.text = Text;
            }
        }



        public void AddCondition(String Title = "",
                                 String Body = "",
                                 List<int> DiverList = null, List<int> ElementList = null, String Element = "")
        {
            GameObject g = MenuUtil.AddChild(m_TableConditions.gameObject, m_Parts.gameObject, false);
            RankingDetailConditionParts Parts = g.GetComponent<RankingDetailConditionParts>();
            Parts.SetText(Title, Body,Element);
            Parts.gameObject.SetActive(true);

            if (DiverList != null)
            {
                foreach (int DiverId in DiverList)
                {
                    Parts.SetDiver(DiverId);
                }
            }

            if(ElementList != null)
            {
                foreach (int ElementId in ElementList)
                {
                    Parts.SetElement((ELEMENT)ElementId);
                }
            }

        }



        /// <summary>
        /// Counts every entry of the table's child list except 2, clamped at 0: 5 entries give 3,
        /// and 1 entry gives 0. Start uses this to choose between the list and the body text.
        /// </summary>
        public int GetCount()
        {
            return Mathf.Max(0, m_TableConditions.GetChildList().Count - 2);
        }


        public void OnClick_Close()
        {
            // Replacing the callback with a no-op keeps further back presses from re-running the
            // close handlers while the window is being removed.
            m_ButtonObject.callBack = (Int32 _dummy1, Int32 _dummy2) => { };

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

            MenuUtil.SetBool(gameObject, null, "switch", false);
            MenuUtil.DestroyObject(gameObject, 10);
        }

    }
}
