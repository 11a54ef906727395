/*
 * Builds a leader-select screen of five element slots, each filled from the saved leader for that
 * element or from that element's default. Start validates each saved leader against the diver
 * catalogue and clears any that no longer fit. Clicking a slot sets the inventory's element filter
 * and passes the slot index to the formation root.
 */
using UnityEngine;

public class MenuLeaderSelect : MonoBehaviour {

	/// <summary>
	/// Saved-data marker for a slot with no leader; it is also written back when a saved leader
	/// fails validation.
	/// </summary>
	public const int INVALID_LEADER_ID = -1;

	[SerializeField]
	private GameObject m_diverInfo = null;
	[SerializeField]
	private GameObject m_diverPearent = null;

	private MenuFormationRoot menuFomationRoot = null;

	// Use this for initialization
	void Start ()
	{
        Menu.MenuSubRoot.showItemResources (-425, ItemResources.ViewType.Default);

		menuFomationRoot = transform.parent.GetComponentInChildren<MenuFormationRoot> ();

		ButtonObject button = GetComponentInChildren<ButtonObject> ();
		if (button) {
			button.enableBack ();
			button.callBack = delegate(int index, int param) {
				OnClick_BackButton();
			};
		}

		// pos, onClickCallback and element are parallel arrays indexed by slot, so reordering one
		// alone mismatches a slot's position, element and handler.
		float[,] pos = new float[,] {
			{0.0f, -180.0f},
			{-90.0f, 111.0f},
			{90.0f, 111.0f},
			{-180.0f, -180.0f},
			{180.0f, -180.0f},
		};

		EventDelegate.Callback[] onClickCallback = new EventDelegate.Callback[] {
			OnClick_DiverSelect_White,
			OnClick_DiverSelect_Red,
			OnClick_DiverSelect_Blue,
			OnClick_DiverSelect_Green,
			OnClick_DiverSelect_Purple
		};

		ELEMENT[] element = new ELEMENT[] {
			ELEMENT.WHITE,
			ELEMENT.RED,
			ELEMENT.BLUE,
			ELEMENT.GREEN,
			ELEMENT.PURPLE
		};

		// The count of 5 must match the length of each parallel array.
		for (int i = 0; i < 5; i++) {
			GameObject tmp = NGUITools.AddChild (m_diverPearent, m_diverInfo);
			tmp.transform.localPosition = new Vector3 (pos [i, 0], pos [i, 1], 1.0f);

			MenuDiverInfo info = tmp.GetComponent<MenuDiverInfo> ();

			int diverInventoryId = SaveData.GetElementLeader (i);
			if (diverInventoryId == INVALID_LEADER_ID) {
				// 属性リーダーが未設定の場合

				info.initWithDiverElementDefaultInfo (element [i]);

			} else {
				// 属性リーダーが設定済みの場合
				SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoIndex (SaveData.DiverInventoryIDToIndex( diverInventoryId));
				DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets [diverInfo.DiverID]; 

				// For example, if slot 1 (RED) holds a diver whose attribution is not (int)RED,
				// the saved leader is reset and the slot shows the red default.
				if (diverData == null || diverData.attribution != ( int )element [i]) {
					// 未所持、もしくは属性が変わっている場合
					SaveData.UpdateElementLeader (i, INVALID_LEADER_ID);

					info.initWithDiverElementDefaultInfo (element [i]);
				} else {
					info.initWithDiverInfo (diverInfo);
				}

			}

			UIEventTrigger trigger = tmp.GetComponent<UIEventTrigger> ();
			EventDelegate.Add (trigger.onClick, onClickCallback [i]);
		}
	}

	void OnClick_BackButton()
	{
		// menuFomationRoot comes from the parent's children in Start; if none was found, clicks do
		// nothing.
		if (menuFomationRoot) {
			menuFomationRoot.BackToRoot ();
		}
	}

	void OnClick_DiverSelect_White()
	{
		MenuDiverInventory.Instance.ElementLeaderFilter = ((int)ELEMENT.WHITE).ToString ();
		OnClick_DiverSelect (0);
	}

	void OnClick_DiverSelect_Red()
	{
		MenuDiverInventory.Instance.ElementLeaderFilter = ((int)ELEMENT.RED).ToString ();
		OnClick_DiverSelect (1);
	}

	void OnClick_DiverSelect_Blue()
	{
		MenuDiverInventory.Instance.ElementLeaderFilter = ((int)ELEMENT.BLUE).ToString ();
		OnClick_DiverSelect (2);
	}

	void OnClick_DiverSelect_Green()
	{
		MenuDiverInventory.Instance.ElementLeaderFilter = ((int)ELEMENT.GREEN).ToString ();
		OnClick_DiverSelect (3);
	}

	void OnClick_DiverSelect_Purple()
	{
		MenuDiverInventory.Instance.ElementLeaderFilter = ((int)ELEMENT.PURPLE).ToString ();
		OnClick_DiverSelect (4);
	}

	/// <summary>
	/// element is the slot index 0 to 4, not an ELEMENT value; the element itself travels through
	/// ElementLeaderFilter.
	/// </summary>
	void OnClick_DiverSelect( int element )
	{
		if (menuFomationRoot) {
			menuFomationRoot.GoToDiverList (element);
		}
	}

}
