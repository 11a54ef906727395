/*
 * Shows a scrolling list of unequipped custom skill cards for one slot of a diver and reports the
 * choice through callBack. InitWithID stores the diver and slot inventory IDs and shows either the
 * equipped card or the none title. MakeItemList then sorts the inventory and builds rows through
 * ScrollViewController. Picking a row opens a PopupConfirm whose result reaches CallbackSetItem,
 * the leading remove row reports 0, and cancel closes without reporting. callBackParam must be set
 * before InitWithID, because MakeItemList uses it as an index into the slot list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ServerClientAPI;

public class SelectCustomSkill : MonoBehaviour
{
	/// <summary>
	/// Vertical pitch of each row; getItemPosition multiplies the row index by it, so row 3 sits at
	/// y = -255.
	/// </summary>
	private const int cell_size = 85;

    //----------------------------------------------
    // serialize
    //----------------------------------------------
	public delegate void callbackSelect(int cid, int idx);
	/// <summary>
	/// Slot index passed back as the second callBack argument; MakeItemList also uses it to read
	/// this slot's entry from _inventoryIDList.
	/// </summary>
	[HideInInspector][SerializeField]
	public int callBackParam;
	/// <summary>
	/// Called with (skill ID, callBackParam) when a card is confirmed, or (0, callBackParam) when
	/// the remove row is tapped.
	/// </summary>
	[HideInInspector][SerializeField]
	public callbackSelect callBack;
    /// <summary>
    /// 選択中アイテムコンポーネント
    /// </summary>
    [SerializeField]
    private CustomSkillItem _curItem;
    /// <summary>
    /// 選択肢なしテキスト
    /// </summary>
    [SerializeField]
    private GameObject _titleNone;
	[SerializeField]
	UIScrollView _scrollView;
	[SerializeField]
	UIWidget widget;
	[SerializeField]
	GameObject _prefabItem;
	[SerializeField]
	GameObject _prefabConfirm;
    [SerializeField]
    private ButtonObject _cancelButton;
    /// <summary>
    /// リストスクロールビュー
    /// </summary>
    [SerializeField]
    private ScrollViewController scrollViewController;

    //----------------------------------------------
    // member val
    //----------------------------------------------
    /// <summary>
    /// キャラクタのinventory_id
    /// </summary>
    int _diverInventoryID;
    /// <summary>
    /// 現在選択しているスキルカードのスキルID
    /// </summary>
    int _curItemID;
    /// <summary>
    /// 選択しているスキルカードのinventory_idリスト
    /// </summary>
    List<int> _inventoryIDList = new List<int>();

    //----------------------------------------------
    // unity function
    //----------------------------------------------
	void Start()
	{
		_scrollView.ResetPosition();
        _cancelButton.callBack = OnClickCancel;
        _cancelButton.enableBack();
	}

    //----------------------------------------------
    // main function
    //----------------------------------------------
    /// <summary>
    /// ダイバーinventoryIDとスキルinventoryIDから初期化する
    /// </summary>
    /// <param name="did">ダイバーinventoryID</param>
    /// <param name="iid">選択中スキルカードinventoryID</param>
    public void InitWithID(int did, int iid, List<int> ilist)
    {
        _diverInventoryID = did;
        _inventoryIDList = ilist;
		// A skill ID of 0 is treated as an empty slot and shows the none title instead of the
		// current card.
		int skillID = SCAPI_CustomSkillList.GetSkillIDWithInventoryID(iid);
		if(0 == skillID)
		{
			_titleNone.SetActive(true);
            _curItem.gameObject.SetActive(false);
		}
		else
		{
			_curItemID = skillID;
			_titleNone.SetActive(false);
            _curItem.gameObject.SetActive(true);
			_curItem.InitWithInventoryID(iid);
		}
		MakeItemList();
    }

    private Vector3 getItemPosition(int idx)
    {
		return new Vector3(0.0f, -(float)(idx * cell_size), 0.0f);
    }
    /// <summary>
    /// 所持スキルカードリスト化
    /// </summary>
    private void MakeItemList()
    {
        List<ServerClientAPI.ResponseData.CustomSkillInventory> curlist = SCAPI_CustomSkillList.Data.CUSTOM_SKILL_INVENTORY;
		// targetOD stays 0 when the diver is not found, so any grade with a positive release_od
		// then counts as above it.
		int targetOD = 0;
		SaveData.DiverInfo di = SaveData.GetDiverInfoDiverInventoryId(_diverInventoryID);
		if(null != di)
		{
			targetOD = di.overlap_count;
		}
        Dictionary<int, ServerClientAPI.ResponseData.CustomSkillGrade> gradeDic =
            SingletonMonoBehaviour<RootController>.Instance.overDiveSkillGradeDictionary;
        // An empty inventory builds no rows, not even the remove row.
        if (0 < curlist.Count)
		{
			// Category of the card now in this slot; skills of this category are excluded from the
			// other-slot checks below.
			int currentCategory = 0;
			if(!_inventoryIDList.IsNullOrEmpty())
			{
				OverDiveSkillData skillData = 
					SCAPI_CustomSkillList.GetCustomSkillDataWithInventoryID(_inventoryIDList[callBackParam]);
				if(null != skillData)
				{
					currentCategory = skillData.skill_category;
				}
			}

            // Skill data for each occupied slot, after zero inventory IDs (empty slots) are
            // dropped. In the sort below, only entries with diver_inventory_id 0 are kept. Each
            // OrderBy re-sorts the whole sequence, and LINQ sorting is stable, so the last key is
            // the primary one. Cards sharing a category with a skill in another slot go after the
            // rest. Within each group, cards whose grade's release_od exceeds targetOD go last.
            // Ties keep grade-descending order.
            List<OverDiveSkillData> itemList =
                    SCAPI_CustomSkillList.GetCustomSkillListWithInventoryIDs
                        (_inventoryIDList.Where(x => 0 != x).ToList()
                            );

            // item sort
            /**
             * 1. grade降順
             * 2. custom skill category別ソート
             * 3. 装備できない物を最下位へ
             */ 
            List<ServerClientAPI.ResponseData.CustomSkillInventory> sortedList =
                curlist
                // 装備可能なスキルを抜き出し
                .Where(x => x.diver_inventory_id == 0)
                // gradeで降順
                .OrderByDescending(x =>
                    SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary[x.skill_id].skill_grade
                )
                // 解放ODに届かない物を後ろへ
                .OrderBy(x =>
                    gradeDic[SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary[x.skill_id].skill_grade].
                    release_od > targetOD
                    )
                // 他に装備するスキル候補がある時
                .OrderBy(x =>
                    !itemList.IsNullOrEmpty() ?
                        itemList.Where(y => currentCategory != y.skill_category).Any(z => SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary[x.skill_id].skill_category == z.skill_category) 
                        : false
                    )
                .ToList()
                ;

			// 装備中スキルが有れば先頭に新規アイテム登録（現在の装備を解除するボタン）
			if(0 < _curItemID)
			{
				// The null placeholder keeps row indices aligned with sortedList; the row builder
				// turns index 0 into the remove row and never reads this entry.
				sortedList.Insert(0, null);
			}

			scrollViewController.ResetScroll();
			scrollViewController.CreateListStart(scrollViewController.gameObject, sortedList.Count, 
				delegate(GameObject g, int index) 
			{
				GameObject item = NGUITools.AddChild(widget.gameObject, _prefabItem);
				item.transform.localPosition = getItemPosition(index);
				// 0番目の要素は"なし"を表示
				if(0 == index && 0 < _curItemID)
				{
					MakeRemoveButton(item);
				}
				else
				{
					ServerClientAPI.ResponseData.CustomSkillInventory cs = sortedList[index];
				    CustomSkillItem comp = item.GetComponent<CustomSkillItem>();
				    comp.InitWithInventoryID(cs.id);
					// 装備するスキル候補
                    if (!itemList.IsNullOrEmpty())
                    {

                        // Same category test as the sort key, used here to mark the row rather
                        // than reorder it.
                        int targetcategory = SCAPI_CustomSkillList.GetCustomSkillDataWithInventoryID(cs.id).skill_category;
                        if(itemList.Where(x => currentCategory != x.skill_category).
                             Any(x => targetcategory == x.skill_category))
                        {
                            comp.SetItemInfoCategory();
                        }
                    }
					OverDiveSkillData skillData = 
						SCAPI_CustomSkillList.GetCustomSkillDataWithSkillID(cs.skill_id);
					// A card whose grade unlocks above the diver's overlap_count is still listed,
					// but is marked with its grade and required release_od; grades missing from
					// gradeDic are not checked.
					if(null != skillData && gradeDic.ContainsKey(skillData.skill_grade) &&
                       gradeDic[skillData.skill_grade].release_od > targetOD)
					{
						comp.SetItemInfoGrade(skillData.skill_grade, gradeDic[skillData.skill_grade].release_od);
					}
				    ButtonObject bo = item.GetComponent<ButtonObject>();
				    bo.callBack = CallBackSelectItem;
				    // The parameter is the card's position in the unsorted curlist, found by
				    // matching inventory id; FirstOrDefault yields 0 when nothing matches.
				    bo.callBackParam = curlist.Select((x, i) => new { Content = x, Index = i })
				                          .Where(x => x.Content.id == cs.id)
				                          .Select(x => x.Index)
				                          .FirstOrDefault();
				}

				// Grows the widget to cover the newest row: for index 3, y is 255 and the height
				// becomes 297. The first row also resets the scroll position.
				int y = Mathf.Abs((int)item.transform.localPosition.y);
				int height = 42;
				widget.SetDimensions(600, y + height);
				_scrollView.UpdateScrollbars(true);
				if (0 == index)
				{
					_scrollView.ResetPosition();
				}

				return item;
			}, null);
		}
    }

    void MakeRemoveButton(GameObject g)
    {
        // CallBackRemoveItem ignores its arguments, so no button parameter is set.
        g.GetComponent<CustomSkillItem>().SetRemoveItem();
        ButtonObject bo = g.GetComponent<ButtonObject>();
        bo.callBack = CallBackRemoveItem;
    }

	public void CallBackSelectItem(int idx, int param)
	{
		// Confirm生成（スキルevo確認）
		GameObject obj = NGUITools.AddChild(base.transform.parent.gameObject, _prefabConfirm);
		MenuUtil.SetLayer(obj, _prefabConfirm);
		PopupConfirm pc = obj.GetComponent<PopupConfirm>();
		pc.initWithID(_curItemID, param);// param = list's index value, _curItemId = skill_id
		pc.callBack = CallbackSetItem;
		pc.callBackParam = param;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

    public void CallBackRemoveItem(int idx, int param)
    {
		if(null != callBack)callBack(0, callBackParam);
		NGUITools.Destroy(base.gameObject);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

	public void CallbackSetItem(int sid)
	{
		// Reports the confirmed skill ID with this slot's callBackParam, then closes the list.
		if(null != callBack)callBack(sid, callBackParam);
		NGUITools.Destroy(base.gameObject);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	public void OnClickCancel(int idx, int param)
	{
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		// Cancel destroys the list without invoking callBack.
		NGUITools.Destroy(base.gameObject);
	}
}
