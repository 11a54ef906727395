/*
 * Shows one over-dive skill as an icon and a description. Setup with null hides both parts.
 * Otherwise Apply shows them, loads the icon texture asynchronously by name, and formats the
 * description with the attack value looked up by the skill's inventory id.
 */
using UnityEngine;

public class UIViewOverDiveSkill : MonoBehaviour
{
	[SerializeField]
	public UITexture icon;
	[SerializeField]
	public UILabel description;

	public OverDiveSkillData data;

	public virtual void Setup(OverDiveSkillData data)
	{
		this.data = data;

		if (data == null)
		{
			if(icon)icon.gameObject.SetActive(false);
			if(description)description.gameObject.SetActive(false);

			return;
		}

		Apply();
	}

	[ContextMenu("Apply")]
	void Apply()
	{
		if(icon)
		{
			icon.gameObject.SetActive(true);
			var iconName = data.skill_icon;

			if(!string.IsNullOrEmpty(iconName))
			{
				// The texture is assigned in the load callback. An empty icon name leaves the
				// previous texture in place.
				Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadTexture(iconName, () =>
				                                                                           {
					icon.mainTexture = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(iconName);
				} );
			}
		}
		if(description)
		{
			description.gameObject.SetActive(true);

			description.text = data.ToString(SCAPI_CustomSkillList.GetSkillAtkWithInventoryID(data.inventory_id));
		}
	}
}
