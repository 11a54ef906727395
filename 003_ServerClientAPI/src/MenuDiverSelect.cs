/*
 * Controls the diver selection screen's header and controls. It sets the page title sprite, shows
 * the total cost of a party against the player's cost limit, shows the current sort name, wires
 * callbacks to the back and sort buttons, and fills the side profile scroll list. The scroll
 * getters read from _menudiverScroll and return null while it is unset.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuDiverSelect : MonoBehaviour
{
	/// <summary>
	/// The title is scaled after MakePixelPerfect. A native size of 200x40, for example, becomes
	/// 250x50.
	/// </summary>
	private const float TITLE_LOGO_SCALE = 1.25f;
	
	public GameObject menuDiverScrollPrefab;
	
	private MenuDiverScroll _menudiverScroll;
	
    [SerializeField]
    private ButtonObject _backButton;
    [SerializeField]
	private ButtonObject _sortButton;
	[SerializeField]
	private GameObject _scrollOffset;
	[SerializeField]
	private GameObject _costObject;
	[SerializeField]
	private GameObject _sortInfoNone;

	[SerializeField]
	private UISprite _titleSprite;
    [SerializeField]
    private UILabel _costValueLabel;
	[SerializeField]
	private UILabel _sortTitleLabel;
	
	private Color _overColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);

	public void setPageTitle(MenuDiverType type)
	{
		if (null != _titleSprite)
		{
			_titleSprite.spriteName = type.GetAlias();
			_titleSprite.MakePixelPerfect();

			_titleSprite.width = (int)(_titleSprite.width * TITLE_LOGO_SCALE);
			_titleSprite.height = (int)(_titleSprite.height * TITLE_LOGO_SCALE);

			// For Leader, the scaled size is replaced by a fixed 498x104.
			if (type == MenuDiverType.Leader)
			{
				_titleSprite.width = 498;
				_titleSprite.height = 104;
			}
		}
	}
	
    private void Awake()
	{
	}
	
	private void Start()
	{
		// Shows the item resources bar at y -365 once the screen starts.
		Menu.MenuSubRoot.showItemResources(-365.0f, ItemResources.ViewType.Default);
	}
	
	public GameObject getScrollViewObject()
	{
		if (null == _menudiverScroll) return null;
		return _menudiverScroll.scrollViewObject;
	}
	
	public UIScrollView getScrollView()
	{
		if (null == _menudiverScroll) return null;
		return _menudiverScroll.scrollView;
	}
	
	public GameObject getScrollBarObject()
	{
		if (null == _menudiverScroll) return null;
		return _menudiverScroll.scrollBarObject;
	}
	
	public GameObject getScrollGridObject()
	{
		if (null == _menudiverScroll) return null;
		return _menudiverScroll.gridObject;
	}
	
	public UIWidget getWidget()
	{
		if (null == _menudiverScroll) return null;
		return _menudiverScroll.widget;
	}
	
	/// <summary>
	/// The index selects a saved party set, and the method adds up the cost of its members.
	/// </summary>
	public void setCostValues(int index)
	{
		if (null != _costObject)
		{
			_costObject.SetActive(true);
		}
		
		if (null != _costValueLabel)
		{
			int count = 0;
			
			// A party has four slots. A partyIndex of 0 or less is an empty slot and is skipped.
			for (int i = 0; i < 4; i++)
			{
				int partyIndex = SaveData.GetPartySetsIndex(index, i);
				if (partyIndex > 0)
				{
					SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(partyIndex);
					DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];
					count += data.cost;
				}
			}
			
			_costValueLabel.text = count.ToString();
			
			// A total above the cost limit turns the label red. For example, costs of 10+12+15+8 =
			// 45 against a limit of 40 would be shown in red.
			bool flag = count > SaveData.Data.partyCost;
			if (flag)
			{
				_costValueLabel.color = _overColor;
			}
		}
	}

	
	public void setSortTitle()
	{
		if (null != _sortTitleLabel)
		{
			// The sort name comes from the sort type currently set on the MenuDiverInventory
			// singleton.
			_sortTitleLabel.text = MenuDiverSort.SortName(SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType);
		}
	}
	
	public void hideSortButton()
	{
		if (null != _sortButton)
		{
			// With a duration of 0, the button's y scale collapses to 0 at once. This hides the
			// button without deactivating its object.
			TweenScale.Begin(_sortButton.gameObject, 0, new Vector3(1, 0, 1));
		}
	}
	
	public void setBackButton(ButtonObject.callbackButton callback, int param)
	{
		if (null != _backButton)
		{
			// The parameter and callback are set before enableBack is called.
			_backButton.callBackParam = param;
			_backButton.callBack = callback;
			_backButton.enableBack();
		}
	}
	
	public void setSortButton(ButtonObject.callbackButton callback, int param)
	{
		if (null != _sortButton)
		{
			_sortButton.callBackParam = param;
			_sortButton.callBack = callback;
		}
	}
	
	public void setProfileScroll(List<int> list)
	{
		// The scroller is found by its scene path. If the object is missing, nothing happens.
		GameObject self = GameObject.Find("menu_sub_root/scroll_side");
		
		if (self != null)
		{
			DiverProfileScroller script = self.GetComponent<DiverProfileScroller>();
			
			script.CreateList(list, null);
		}
	}
	
	public void showSortNoneMessage(bool flag)
	{
		_sortInfoNone.SetActive(flag);
	}
}
