/*
 * Updates the overlays of one footer button: a count badge, an optional text label, an exclamation
 * marker, and an image swap from sprite to texture.
 */
using UnityEngine;

public class FooterParts : MonoBehaviour
{
	[SerializeField]
	private UILabel badgeLabel;

	[SerializeField]
	private UILabel animLabel;

	[SerializeField]
	private GameObject exclamationObj;

	[SerializeField]
	private UISprite sprite;

	[SerializeField]
	private UITexture texture;

	public void SetBadge(int value)
	{
		// Counts above 99 are capped, so 150 shows "99". A zero or negative count hides the badge.
		int num = ((value <= 99) ? value : 99);
		if (0 < num)
		{
			badgeLabel.gameObject.SetActive(true);
			badgeLabel.text = num.ToString();
		}
		else
		{
			badgeLabel.gameObject.SetActive(false);
		}
	}

	public void SetAnimLabel(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			animLabel.gameObject.SetActive(false);
		}
		else
		{
			animLabel.gameObject.SetActive(true);
			animLabel.text = str;
		}
	}

	public void ActiveExclamation(bool flag)
	{
		exclamationObj.SetActive(flag);
	}

	public void OverrideImage(Texture texture)
	{
		// No method here turns the sprite back on, so after an override the button keeps showing
		// the texture.
		sprite.enabled = false;
		this.texture.enabled = true;
		this.texture.mainTexture = texture;
	}
}
