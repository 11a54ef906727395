/*
 * Sets up one character face icon on the stage info screen. SetDiverImage loads the face picture
 * asynchronously. The attribute, sub-attribute and rarity setters build sprite names by adding a
 * suffix, taken from the element or the rarity, to fixed prefixes.
 */
using UnityEngine;

namespace RailMap
{
    public class StageInfoFaceIcon : MonoBehaviour
    {
        [SerializeField]
        private UISprite m_iconMaterial; //アイコン土台
        [SerializeField]
        private UISprite m_attributeIcon; // 属性アイコン
        [SerializeField]
        private UISprite m_attributeFrame; // 属性フレーム
        [SerializeField]
        private UISprite m_rareFrame; //レアフレーム
        [SerializeField]
        private UISprite m_attributeSubIcon; // サブ属性アイコン

        /// <summary>
        /// アイコンを設定する
        /// </summary>
        public void SetDiverImage(int imageId)
        {
            // {0:D4} pads the id to at least four digits, so 7 gives chF_0007, while an id of
            // 12345 prints in full.
            MenuUtil.TextureASync(gameObject, "faceicon", string.Format("chF_{0:D4}", imageId), null, ".png");
            return;
        }
        public void SetAttribute(ELEMENT attribute)
        {
            // One suffix feeds all three sprites, so the base, the icon and the frame always share
            // the same element.
            string attributeSuffix = ElementUtil.Suffix(attribute);
            m_iconMaterial.spriteName = "party_faceicon_frame_" + attributeSuffix;
            m_attributeIcon.spriteName = "atb_icon_48_" + attributeSuffix;
            m_attributeFrame.spriteName = "atb_frame_" + attributeSuffix;
        }
        public void SetAttributeSub(ELEMENT attributeSub)
        {
            // With NONE the sub icon is left untouched, keeping whatever active state and sprite
            // it already had; this setter only ever shows it.
            if (attributeSub != ELEMENT.NONE)
            {
                m_attributeSubIcon.gameObject.SetActive(true);
                string attributeSuffix = ElementUtil.Suffix(attributeSub);
                m_attributeSubIcon.spriteName = "atb_icon_48_" + attributeSuffix;
            }
        }
        public void SetRarity(int rarity)
        {
            m_rareFrame.spriteName = "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(rarity);
        }
    }
}
