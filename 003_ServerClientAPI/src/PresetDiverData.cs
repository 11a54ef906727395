/*
 * Holds the display data for one diver cell. The two filled constructors resolve the diver's
 * master record through `RootController`'s `DiverSets`, then copy per-instance data (level, lock,
 * new) from a `SaveData.DiverInfo`. `sellId` is 0 when the diver is unselected;
 * `MenuDiverSellController` otherwise sets it to the diver's 1-based position in the sell list.
 */
using System;

public class PresetDiverData
{
	public delegate void callbackSelect(int iid);

	public delegate void callbackProfile(int iid);

	private int m_Index;

	public Constant.MENU_DIVER_SCROLL curPage;

	public PresetDiverData.callbackSelect Callback;

	public PresetDiverData.callbackProfile CallbackProfile;

	public int diverId;

	public int inventoryId;

	public int faceId;

	public int rarity;

	public int attrMain;

	public int level;

	public bool isNew;

	public bool isLock;

	public int sellId;

	public bool isBonus;

	public bool isBlack;

	/// <summary>
	/// Starts as an empty record, so it is never null even when the lookup in a constructor fails.
	/// </summary>
	public DiversData.DiverData diverData = new DiversData.DiverData();

	public int Index
	{
		get
		{
			return this.m_Index;
		}
		set
		{
			this.m_Index = value;
		}
	}

	public PresetDiverData()
	{
		this.inventoryId = 0;
		this.faceId = 0;
		this.isNew = false;
		this.isLock = false;
		this.isBonus = false;
		this.isBlack = false;
	}

	/// <summary>
	/// Resolves save data by cell index. If the diver ID is missing from `DiverSets`, every field
	/// keeps its default, including `inventoryId` 0.
	/// </summary>
	public PresetDiverData(int cellIndex)
	{
		SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(cellIndex);
		if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfoIndex.DiverID))
		{
			this.diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfoIndex.DiverID];
			this.diverId = diverInfoIndex.DiverID;
			this.inventoryId = diverInfoIndex.InventoryDID;
			this.faceId = this.diverData.image_id;
			this.rarity = this.diverData.rarity;
			this.attrMain = this.diverData.attribution;
			this.level = diverInfoIndex.Level;
			this.isLock = diverInfoIndex.bLock;
			this.isNew = diverInfoIndex.bNew;
			this.sellId = 0;
			this.isBonus = false;
			this.isBlack = false;
		}
	}

	/// <summary>
	/// Same mapping as the cell-index constructor, but starting from an already fetched
	/// `DiverInfo`. `isBonus` and `isBlack` are always false here.
	/// </summary>
	public PresetDiverData(SaveData.DiverInfo info)
	{
		if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(info.DiverID))
		{
			this.diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];
			this.diverId = info.DiverID;
			this.inventoryId = info.InventoryDID;
			this.faceId = this.diverData.image_id;
			this.rarity = this.diverData.rarity;
			this.attrMain = this.diverData.attribution;
			this.level = info.Level;
			this.isLock = info.bLock;
			this.isNew = info.bNew;
			this.sellId = 0;
			this.isBonus = false;
			this.isBlack = false;
		}
	}
}
