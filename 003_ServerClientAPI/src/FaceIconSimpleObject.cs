/*
 * Drives one face-icon widget: it builds sprite names by appending an element or rarity suffix to
 * fixed prefixes and loads the portrait texture asynchronously onto this GameObject.
 * SetSubAttribute adds a second element icon next to the main one. MakeCustomSkillItem and
 * SetNoDiver reuse the same widget with most frames hidden.
 */
using UnityEngine;

public class FaceIconSimpleObject : MonoBehaviour
{
	[SerializeField]
	private GameObject m_attributeSubObject;

	[SerializeField]
	private UISprite m_attribute;

	[SerializeField]
	private UISprite m_attributeSub;

	[SerializeField]
	private UISprite m_frame;

	[SerializeField]
	private UISprite m_rareFrame;

	[SerializeField]
	private UISprite m_attributeBg;

	public void SetAttribute(ELEMENT attribution)
	{
		string text = ElementUtil.Suffix(attribution);
		// Only this method null-checks its sprites, so a prefab may leave these three unassigned.
		// The other methods use their fields directly.
		if ((bool)m_attribute)
		{
			m_attribute.spriteName = "atb_icon_48_" + text;
		}
		if ((bool)m_frame)
		{
			m_frame.spriteName = "atb_frame_" + text;
		}
		if ((bool)m_attributeBg)
		{
			m_attributeBg.spriteName = "party_faceicon_frame_" + text;
		}
	}

	public void SetSubAttribute(ELEMENT subAttribution)
	{
		// With NONE nothing is changed, so the sub-attribute object and the main icon's fill keep
		// whatever state they already had.
		if (subAttribution != ELEMENT.NONE)
		{
			m_attributeSubObject.SetActive(true);
			m_attributeSub.spriteName = "atb_icon_48_" + ElementUtil.Suffix(subAttribution);
			// Shows only half of the main attribute icon while the sub-attribute icon is active.
			m_attribute.fillAmount = 0.5f;
		}
	}

	public void SetRarity(int rarity)
	{
		m_rareFrame.spriteName = "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(rarity);
	}

	public void SetFaceIcon(int imageId)
	{
		// D4 pads the id to at least four digits, for example 7 becomes "chF_0007".
		MenuUtil.TextureASync(base.gameObject, "faceicon", $"chF_{imageId:D4}", null, ".png");
	}

	public void SetFaceIcon(string iconName)
	{
		MenuUtil.TextureASync(base.gameObject, "faceicon", iconName, null, ".png");
	}

	public void HideFrames()
	{
		m_attribute.gameObject.SetActive(false);
		m_attributeSub.gameObject.SetActive(false);
		m_frame.gameObject.SetActive(false);
		m_rareFrame.gameObject.SetActive(false);
		m_attributeBg.gameObject.SetActive(false);
	}

	public void MakeCustomSkillItem(int sid)
	{
		RootController rootController = SingletonMonoBehaviour<RootController>.Instance;
		// An unknown sid leaves the widget untouched. A known sid hides the frames even when its
		// icon name is empty and no texture is loaded.
		if (rootController.overDiveSkillDictionary.ContainsKey(sid))
		{
			if (!string.IsNullOrEmpty(rootController.overDiveSkillDictionary[sid].skill_icon))
			{
				MenuUtil.TextureASync(base.gameObject, "faceicon", rootController.overDiveSkillDictionary[sid].skill_icon, null, ".png");
			}
			HideFrames();
		}
	}

	public void SetNoDiver()
	{
		// Loads id 0 ("chF_0000") and keeps the frame visible using the "x" frame sprite.
		SetFaceIcon(0);
		m_attribute.gameObject.SetActive(false);
		m_attributeSub.gameObject.SetActive(false);
		m_frame.spriteName = "atb_frame_x";
		m_rareFrame.gameObject.SetActive(false);
		m_attributeBg.gameObject.SetActive(false);
	}
}
