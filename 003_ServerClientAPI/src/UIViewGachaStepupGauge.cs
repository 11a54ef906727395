using UnityEngine;

/// <summary>
/// The step-up gacha's gauge: the current step out of the steps, or nothing when the gacha has none.
/// </summary>
public class UIViewGachaStepupGauge : MonoBehaviour
{
	[SerializeField] private UISlider gauge;
	[SerializeField] private UILabel stepLabel;

	public void Setup(bool show, int current, int max)
	{
		gameObject.SetActive(show);
		if (!show)
		{
			return;
		}
		if (gauge != null)
		{
			gauge.value = max > 0 ? Mathf.Clamp01((float)current / max) : 0f;
		}
		if (stepLabel != null)
		{
			stepLabel.text = string.Format("{0}/{1}", current, max);
		}
	}
}
