/*
 * A buff pane whose turn label reads current/max, e.g. "2/5", and whose name for lookup is its
 * GameObject's name.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class FieldBuffPanePartsBase : MonoBehaviour
{
	[SerializeField]
	private UILabel turnLabel;

	public void SetTurn(int current, int max)
	{
		turnLabel.text = current + "/" + max;
	}

	public virtual string Name()
	{
		return this.gameObject.name;
	}
}
