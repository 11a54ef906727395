/*
 * Builds the goddess list screen: one icon per owned goddess, sorted by goddess ID, split into
 * episode tabs, with the active party's goddess highlighted. InitGoddessList runs setup in a fixed
 * order. The ID list decides whether a second episode exists, which picks the layout holding the
 * grid and scroll view, and only then are icons created. Choosing a team in the popup, switching
 * tabs or building the list all end in updateGoddessList. It shows icons of the current episode,
 * then restores or resets the scroll position through the root's stored value.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class GoddessListController : MonoBehaviour
{
	const float _animationSpeed = 0.25f;
	
	private List<GoddessListIcon> _goddesslist = new List<GoddessListIcon>();
	// ▼女神図鑑表示問題対処▼
	/// <summary>
	/// 持っている女神図鑑
	/// </summary>
	private List<int> _goddessIdList = new List<int>();
	/// <summary>
	/// Holds the goddess ID read from setGoddess before any icon's Update can overwrite it. Setup
	/// marks the icon matching it, and 0 marks none.
	/// </summary>
	int baseGoddess;
	// /▲女神図鑑表示問題対処▲
	
    [SerializeField]
    GameObject _prefabGoddessItem;
    [SerializeField]
    GameObject _prefabSort;
	
    [SerializeField]
    MegamiTeamPopup _popupTeam;
    [SerializeField]
    ButtonObject _btnBack;
    [SerializeField]
    ButtonObject _btnSort;
    [SerializeField]
    List<GameObject> _posList;
	
	private UIScrollView    _scrollView;
	private UIGrid          _grid;
	[SerializeField]
	private UIScrollBar _scrollbar;
    [SerializeField]
    List<GameObject> _tabs;
    [SerializeField]
    GameObject _tabObject;
    
	/// <summary>
	/// The episode currently shown, 1-based. Only icons whose episode equals it stay active.
	/// </summary>
	private int _curEpisode = 1;
	private bool _haveEpisodeTwo;

    private GODDESS_TEAM _curTeam;
    private MenuGoddessRoot _root;

    public void InitGoddessList (MenuGoddessRoot root, GODDESS_TEAM team) {
        _root = root;
		// ▼女神図鑑表示問題対処▼
		baseGoddess = SaveData.Data.setGoddess;
		// /▲女神図鑑表示問題対処▲
		_curTeam = team;
		// Order matters here. initGoddessIdList sets _haveEpisodeTwo, which initTab needs to pick
		// the grid, and setGoddessList needs that grid.
		initBackButton();
        initGoddessPopupButton();
		initGoddessIdList();
		initTab();
        setSortMsg();
		setGoddessList();
	}
	
    void initBackButton(){
        if(_btnBack != null){
            _btnBack.callBack = (x,y) => {
                _root.ChangeScreen("back_to_party", false);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            };
            _btnBack.enableBack();
        }
    }

    void initGoddessPopupButton(){
        GameObject popObj = NGUITools.AddChild(gameObject, _popupTeam.gameObject);
        // The popup is cloned hidden, and the sort button only switches it on.
        popObj.SetBool(null, "switch", false);
        initGoddessPopup(popObj);
        
        if(_btnSort != null){
            _btnSort.callBack = (x,y) => {
                popObj.SetBool(null, "switch", true);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            };
        }
    }

    void initGoddessPopup(GameObject popObj){
        ButtonObject btnClose = popObj.transform.Find("btn_close").GetComponent<ButtonObject>();
        if(btnClose != null){
            btnClose.callBack = (x, y) => {
                popObj.SetBool(null, "switch", false);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            };
        }
        
        ButtonsObject btnObjs = popObj.GetComponent<ButtonsObject>();
        if(btnObjs != null){
            btnObjs.callBack = (x, y) => {
                // Button values are 1-based. An x of 8 gives index 7, which means all teams, while
                // lower values pick partySets[index] and the matching team.
                int index = x-1;
                popObj.SetBool(null, "switch", false);
                if(index == 7){
                    _curTeam = GODDESS_TEAM.GTEAM_ALL;
                    // With all teams selected, the shared goddess is highlighted only if every
                    // party set uses the same one; otherwise 0 is passed.
                    if(checkAllGoddess()){
                        updateGoddessIcon(SaveData.Data.partySets[0].goddess_inventory_id);
                    }
                    else{
                        updateGoddessIcon(0);
                    }
                }
                else{
                    updateGoddessIcon(SaveData.Data.partySets[index].goddess_inventory_id);
                    _curTeam = (GODDESS_TEAM)index;
                    // The tab jumps to the episode of that party's goddess.
                    setTab(SaveData.GetGoddessEpisodeIDFromID(SaveData.Data.partySets[index].goddess_id));
                }
                updateGoddessList();
                setSortMsg();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            };
        }
    }
	
	private void initGoddessIdList()
	{
		for(int i = 0; i < SaveData.Data.goddessList.Count; i++)
		{
			_goddessIdList.Add(SaveData.Data.goddessList[i].GoddessID);
			// Any goddess with an EpisodeID above 1 turns on the second tab.
			if(1 < SaveData.Data.goddessList[i].EpisodeID)
			{
				_haveEpisodeTwo = true;
			}
		}
		_goddessIdList = _goddessIdList.OrderBy(x => x).ToList();
	}

	private void initTab()
	{
        _tabObject.SetActive(_haveEpisodeTwo);
        // The two-tab and one-tab layouts each carry their own scroll view and grid.
        GameObject seteObj = _haveEpisodeTwo ? _posList[1] : _posList[0];
		_scrollView = seteObj.GetComponentInChildren<UIScrollView>();
		_grid = seteObj.GetComponentInChildren<UIGrid>();
	}
	
	private void setGoddessList()
	{
		for(int i=0; i < _goddessIdList.Count; i++)
		{
			SaveData.GoddessInfo goddessData = SaveData.GetGoddessInfo(_goddessIdList[i]);
			// IDs without save info are skipped and get no icon.
			if(goddessData == null)
			{
				continue;
			}
			int index = goddessData.GoddessID;
			GameObject obj = NGUITools.AddChild( _grid.gameObject, _prefabGoddessItem );
			if (obj != null) {
				ButtonObject btn = obj.GetComponent<ButtonObject>();
				if (btn != null)
				{
					int touchIndex = i;
					btn.callBack = (x,y) =>
					{
						// The lambda captures a per-icon copy of i, so each icon reports its own
						// position.
						SingletonMonoBehaviour<EventManager>.Instance.Touch(touchIndex);
						_root.SetCurrentGoddess(goddessData.GoddessID, goddessData.InventoryGID);
                        _root.ChangeScreen("check", false);
                        // The scroll value saved here lets ResetPosition return to this place
                        // while the stored value stays above 0.
                        _root.currentScrollPosition = _scrollbar.value;
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                    };
				}
				
                // Setup marks the icon whose goddess ID equals baseGoddess. updateGoddessIcon
                // below then re-marks icons by inventory ID.
                GoddessListIcon icon = obj.GetComponent<GoddessListIcon>();
				// ▼女神図鑑表示問題対処▼
				icon.Setup(goddessData, ((baseGoddess != 0 && index == baseGoddess) ? true : false));
				// /▲女神図鑑表示問題対処▲
				_goddesslist.Add(icon);
			}
		}
		
		// All-teams mode opens on the tab for party 0's goddess episode.
		if(_curTeam == GODDESS_TEAM.GTEAM_ALL)
		{
			if(checkAllGoddess())
			{
				updateGoddessIcon(SaveData.Data.partySets[0].goddess_inventory_id);
			}
			else
			{
				updateGoddessIcon(0);
			}
			setTab(SaveData.GetGoddessEpisodeIDFromID(SaveData.Data.partySets[0].goddess_id));
		}
		else
		{
			updateGoddessIcon(SaveData.Data.partySets[(int)_curTeam].goddess_inventory_id);
			setTab(SaveData.GetGoddessEpisodeIDFromID(SaveData.Data.partySets[(int)_curTeam].goddess_id));
		}

		// ▼女神図鑑表示問題対処▼
		if (_root.baseGoddess > 0)
		{
			// A goddess set on the root overrides the team's tab with that goddess's episode.
			setTab(SaveData.GetGoddessEpisodeIDFromID(_root.baseGoddess));
		}
		// /▲女神図鑑表示問題対処▲
		updateGoddessList();
	}
	
	private void setTab(int index)
	{
		_curEpisode = index;
		for(int i=0; i < _tabs.Count; i++)
		{
			// Tabs are 0-based while episodes are 1-based, so episode 2 activates only _tabs[1].
			if(index == i+1)
			{
				_tabs[i].SetActive(true);
			}
			else
			{
				_tabs[i].SetActive(false);
			}
		}
	}
	
	public void updateGoddessList()
	{
		for(int i=0; i < _goddesslist.Count; i++)
		{
			GoddessListIcon goddess = _goddesslist[i];
			if(_curEpisode == goddess.GetEpisode())
			{
				goddess.gameObject.SetActive(true);
			}
			else
			{
				goddess.gameObject.SetActive(false);
			}
		}
		
		// ResetPosition runs after the visibility changes, so the grid lays out the new set of
		// icons.
		ResetPosition();
	}

	private bool checkAllGoddess()
	{
		long cid = SaveData.Data.partySets[0].goddess_inventory_id;
		// Returns true when every party set shares party 0's goddess inventory ID. For example,
		// IDs 5, 5, 5 give true and 5, 5, 9 give false.
		return SaveData.Data.partySets.All(x => x.goddess_inventory_id == cid);
	}
	
	private void updateGoddessIcon(long iid)
	{
		for(int i=0; i < _goddesslist.Count; i++)
		{
			GoddessListIcon goddess = _goddesslist[i];
			// The icon holding iid also writes its goddess into setGoddess.
			goddess.Update(iid);
		}
	}
	
    void setSortMsg(){
        // The label text comes from the popup button at the team's index, and GetBtnText returns
        // null past its list.
        MenuUtil.LabelText(_btnSort.gameObject, "sort_txt", _popupTeam.GetBtnText((int)_curTeam), false);
    }
	
	public GODDESS_TEAM GetCurrentTeam()
	{
		return _curTeam;
	}
	  
    public void OnButtonTabFirst(){
        StartCoroutine(animationTab(1));
    }
    
    public void OnButtonTabSecond(){
        StartCoroutine(animationTab(2));
    }
    
    IEnumerator animationTab(int index){
		// Tapping the tab already shown does nothing.
		if(index != _curEpisode)
		{
            // ▼女神図鑑表示問題対処▼
            _root.currentScrollPosition = 0f;
            // /▲女神図鑑表示問題対処▲    
            GameObject curobj = _posList[1];
            // Zeroing the stored scroll value first makes ResetPosition scroll the new episode
            // back to its start.
            setTab(index);
            TweenPosition.Begin(curobj, _animationSpeed, new Vector2(-750f, curobj.transform.localPosition.y));
			// The layout slides 750 units left over 0.25 s, and the icons swap after 0.30 s, once
			// that tween has ended. The layout then slides back to x 0.
			yield return new WaitForSeconds(0.30F);
            updateGoddessList();
            TweenPosition.Begin(curobj, _animationSpeed, new Vector2(0f, curobj.transform.localPosition.y));
		}
		
		yield return null;
    }
    
    public void ResetPosition()
	{
		// Repositioning comes before the scroll change, so the scroll applies to the new layout.
		_grid.Reposition();
        // ▼女神図鑑表示問題対処▼
        Debug.LogError("Reset Goddess" + _root.currentScrollPosition);
		// A stored value above 0 is restored onto the scrollbar, while 0 or less falls back to the
		// scroll view's own reset.
		if (_root.currentScrollPosition > 0f)
		{
	        _scrollbar.value = _root.currentScrollPosition;
		}
		// /▲女神図鑑表示問題対処▲
		else
		{
			_scrollView.ResetPosition();
		}
	}
}
