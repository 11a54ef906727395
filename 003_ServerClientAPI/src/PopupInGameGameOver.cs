/*
 * Reuses the two-button popup but hides the yes button, then has the grid reposition the remaining
 * buttons.
 */
using UnityEngine;

public class PopupInGameGameOver : PopupInGame2Btn
{
	#region Serialize
	[SerializeField]
	private UIGrid gridButtons = null;
	#endregion

	protected override void Start()
	{
		base.Start();

		var gameSystem = GameSystem.Instance;

		buttonYes.gameObject.SetActive(false);
		gridButtons.repositionNow = true;
	}
}
