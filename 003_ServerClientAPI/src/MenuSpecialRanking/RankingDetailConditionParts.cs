/*
 * Fills in one condition row. SetText sets its title, condition and element labels, while SetDiver
 * and SetElement each append one icon to their own table and reposition it. Each diver icon looks
 * up its data in the global diver set by id and opens that diver's profile when clicked.
 */
using System;
using UnityEngine;

namespace MenuSpecialRanking
{
    /// <summary>ランキング詳細にある「ランキング参加条件」の表示内容。</summary>
    public class RankingDetailConditionParts : MonoBehaviour
    {
        [SerializeField]
        UILabel m_LabelTitle;

        [SerializeField]
        UILabel m_LabelCondition;

        [SerializeField]
        UITable m_TableDiverIcons;

        [SerializeField]
        UITable m_TableElementIcons;

        [SerializeField]
        UILabel m_LabelElement;

        public void SetText(String Title, String Body,String Element = "")
        {
            m_LabelTitle.text = Title;
            m_LabelCondition.text = Body;
            m_LabelElement.text = Element;
        }



        public void SetDiver(Int32 DiverId)
        {
            // The id indexes DiverSets directly; the icon is built from that entry's image, main
            // and sub attribute, and rarity.
            DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[DiverId];

            GameObject obj =
                NGUITools.AddChild(m_TableDiverIcons.gameObject,
                                   Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);

            if (obj)
            {
                FaceIconSimpleObject faceicon = obj.GetComponent<FaceIconSimpleObject>();
                faceicon.SetFaceIcon(data.image_id);
                faceicon.SetAttribute((ELEMENT)data.attribution);
                faceicon.SetSubAttribute((ELEMENT)data.attribution_sub);
                faceicon.SetRarity(data.rarity);
                // The lambda captures this call's DiverId, so each icon opens the profile of the
                // diver it shows.
                EventDelegate.Add(obj.GetComponent<UIButton>().onClick,
                                  new EventDelegate(new EventDelegate.Callback(() =>
                                                                               {
                                                                                   this.OnClick_Icon(DiverId);
                                                                               })));
                // Lets drags that start on an icon scroll the surrounding scroll view instead of
                // being taken by the icon.
                obj.AddComponent<UIDragScrollView>();
            }

            m_TableDiverIcons.Reposition();
        }
        public void OnClick_Icon(int DiverId)
        {
            Menu.MenuSubRoot.OpenProfileDiverID(DiverId, false, null, true);
        }
        public void SetElement(ELEMENT elementID)
        {
            // The element table is turned on by the first element added; rows without elements
            // leave it as it is.
            m_TableElementIcons.gameObject.SetActive(true);

            GameObject obj =
                NGUITools.AddChild(m_TableElementIcons.gameObject,
                                   Resources.Load("ElementObject") as GameObject);

            if (obj)
            {
                ElementObject element = obj.GetComponent<ElementObject>();
                element.ElementIDSmall = elementID;
                // Element icons are shrunk to 70% of the prefab size.
                obj.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                obj.AddComponent<UIDragScrollView>();
            }

            m_TableElementIcons.Reposition();
        }

    }
}
