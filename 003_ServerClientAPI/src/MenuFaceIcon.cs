using UnityEngine;

/// <summary>
/// A diver's (or a custom skill's) face icon in the menus: the face, its rarity frame and element
/// mark, and the marks laid over it (lock, in use, not usable, new, picked, base, bonus, cost over).
/// The sub display under the icon shows what the list is sorted by.
/// </summary>
public class MenuFaceIcon : MonoBehaviour
{
	private const string PATH_FACE			= "face";
	private const string PATH_RARE_FRAME	= "rare_frame";
	private const string PATH_ATTRIBUTE		= "atb_icon";
	private const string PATH_SUBJECT		= "subject";
	private const string PATH_INVENTORY		= "inventory_info";
	private const string PATH_SUB_DISP		= "inventory_info/sub_disp";
	private const string PATH_TOUCH			= "touch";
	private const string PATH_LOCK			= "lock";
	private const string PATH_USE			= "use";
	private const string PATH_NOT_USE		= "not_use";
	private const string PATH_NEW			= "new";
	private const string PATH_SELECT_BADGE	= "select_badge";
	private const string PATH_SELECT_LABEL	= "select_badge/label";
	private const string PATH_BASE			= "base";
	private const string PATH_BONUS			= "bonus";
	private const string PATH_COST_OVER		= "cost_over";
	private const string PATH_MASTER		= "master";
	private const string PATH_GALLERY_NO	= "gallery_no";
	private const string PATH_CS_ATK		= "cs_atk";
	private const string PATH_CS_GRADE		= "cs_grade";

	private int diverIndex = -1;

	/// <summary>
	/// The index in SaveData.Data.diverList of the diver shown; -1 when it is not the player's.
	/// </summary>
	public int DiverFindIndex
	{
		get { return diverIndex; }
	}

	/// <summary>
	/// The suffix of the rarity's frame sprite ("party_faceicon_frame_" + suffix).
	/// </summary>
	public static string GetFaceIconRareSuffix(int rarity)
	{
		switch (rarity)
		{
		case 2:		return "re";
		case 3:
		case 4:		return "sr";
		case 5:		return "ur";
		case 6:		return "lr";
		default:	return "nm";
		}
	}

	public void SetFaceIcon(SaveData.DiverInfo dinfo, DiversData.DiverData dd)
	{
		gameObject.SetActive(true);
		MenuUtil.TextureASync(gameObject, PATH_FACE, string.Format("chF_{0:D4}", dd.image_id));
		MenuUtil.SpriteName(gameObject, PATH_RARE_FRAME, "party_faceicon_frame_" + GetFaceIconRareSuffix(dd.rarity));
		MenuUtil.SpriteName(gameObject, PATH_ATTRIBUTE, "b_marker_" + ElementUtil.Suffix((ELEMENT)dd.attribution));
		MenuUtil.Active(gameObject, PATH_ATTRIBUTE, true);
		MenuUtil.LabelText(gameObject, PATH_SUB_DISP, "Lv." + dinfo.Level);
	}

	public void SetFaceIconDiverID(int diverID)
	{
		diverIndex = -1;
		DiversData.DiverData dd;
		if (!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.TryGetValue(diverID, out dd))
		{
			SetFaceIconAbsence();
			return;
		}
		SaveData.DiverInfo info = new SaveData.DiverInfo();
		info.DiverID = diverID;
		info.Level = 1;
		SetFaceIcon(info, dd);
	}

	/// <summary>
	/// The player's diver at index; index 0 (no diver) shows the empty icon.
	/// </summary>
	public void SetFaceIconUserID(int index)
	{
		SaveData.DiverInfo info = index > 0 && index < SaveData.Data.diverList.Count ? SaveData.GetDiverInfoIndex(index) : null;
		DiversData.DiverData dd;
		if (info == null || !SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.TryGetValue(info.DiverID, out dd))
		{
			diverIndex = -1;
			SetFaceIconAbsence();
			return;
		}
		diverIndex = index;
		SetFaceIcon(info, dd);
	}

	public void SetFaceIconDiverInventoryID(int inventoryId)
	{
		SetFaceIconUserID(SaveData.DiverInventoryIDToIndex(inventoryId));
	}

	/// <summary>
	/// No diver: the empty frame, in the element's colour when one is given.
	/// </summary>
	public void SetFaceIconAbsence(int ele = -1)
	{
		MenuUtil.Texture(gameObject, PATH_FACE, (string)null);
		MenuUtil.SpriteName(gameObject, PATH_RARE_FRAME, "party_faceicon_frame_" + GetFaceIconRareSuffix(-1));
		MenuUtil.SpriteName(gameObject, PATH_ATTRIBUTE, "b_marker_" + ElementUtil.Suffix((ELEMENT)ele));
		MenuUtil.Active(gameObject, PATH_ATTRIBUTE, ele >= 0);
		MenuUtil.LabelText(gameObject, PATH_SUB_DISP, string.Empty);
	}

	/// <summary>
	/// A custom skill's icon in place of a face.
	/// </summary>
	public void SetCSIcon(string icon)
	{
		diverIndex = -1;
		MenuUtil.TextureASync(gameObject, PATH_FACE, icon);
		MenuUtil.Active(gameObject, PATH_ATTRIBUTE, false);
	}

	public void SetCustomSkillAtkInfo(int atk)
	{
		MenuUtil.LabelText(gameObject, PATH_CS_ATK, atk.ToString());
	}

	public void SetCustomSkillGrade(PresetCSItemData item)
	{
		MenuUtil.LabelText(gameObject, PATH_CS_GRADE, new string('★', Mathf.Max(0, item.skillGrade)));
	}

	/// <summary>
	/// The sub display follows the list's sort (a SORT_TYPE): the rarity's stars, or the level.
	/// </summary>
	public void ChangeSubDispSortID(int sortType)
	{
		SaveData.DiverInfo info = diverIndex > 0 ? SaveData.GetDiverInfoIndex(diverIndex) : null;
		if (info == null)
		{
			return;
		}
		DiversData.DiverData dd;
		if ((SORT_TYPE)sortType == SORT_TYPE.RARITY && SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.TryGetValue(info.DiverID, out dd))
		{
			MenuUtil.LabelText(gameObject, PATH_SUB_DISP, new string('★', dd.rarity + 1));
		}
		else
		{
			MenuUtil.LabelText(gameObject, PATH_SUB_DISP, "Lv." + info.Level);
		}
	}

	/// <summary>
	/// The master mark: 0 none, else the mark of that master rank.
	/// </summary>
	public void SetMasterImg(int master)
	{
		GameObject mark = MenuUtil.Active(gameObject, PATH_MASTER, master > 0);
		if (mark != null && master > 0)
		{
			MenuUtil.SpriteName(gameObject, PATH_MASTER, string.Format("master_icon_{0:D2}", master));
		}
	}

	public void SetGalleryNumber(int number)
	{
		MenuUtil.LabelText(gameObject, PATH_GALLERY_NO, string.Format("No.{0:D3}", number));
	}

	public void SetSelectBadgeLabel(string text)
	{
		MenuUtil.LabelText(gameObject, PATH_SELECT_LABEL, text);
	}

	public void SetActiveLock(bool flag)		{ MenuUtil.Active(gameObject, PATH_LOCK, flag); }
	public void SetActiveUse(bool flag)			{ MenuUtil.Active(gameObject, PATH_USE, flag); }
	public void SetActiveNotUse(bool flag)		{ MenuUtil.Active(gameObject, PATH_NOT_USE, flag); }
	public void SetActiveNew(bool flag)			{ MenuUtil.Active(gameObject, PATH_NEW, flag); }
	public void SetActiveSelectBadge(bool flag)	{ MenuUtil.Active(gameObject, PATH_SELECT_BADGE, flag); }
	public void SetActiveBaseIcon(bool flag)	{ MenuUtil.Active(gameObject, PATH_BASE, flag); }
	public void SetActiveBonus(bool flag)		{ MenuUtil.Active(gameObject, PATH_BONUS, flag); }
	public void SetActiveCostOver(bool flag)	{ MenuUtil.Active(gameObject, PATH_COST_OVER, flag); }

	/// <summary>
	/// Hides the subject mark over the face.
	/// </summary>
	public void DisableSubject()
	{
		MenuUtil.Active(gameObject, PATH_SUBJECT, false);
	}

	public void DisableInventoryInfoRoot()
	{
		MenuUtil.Active(gameObject, PATH_INVENTORY, false);
	}

	/// <summary>
	/// The icon no longer takes taps.
	/// </summary>
	public void HideTouch()
	{
		MenuUtil.Active(gameObject, PATH_TOUCH, false);
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			box.enabled = false;
		}
	}

	/// <summary>
	/// Scales the icon to size pixels across.
	/// </summary>
	public void SetSize(int size)
	{
		UIWidget widget = GetComponent<UIWidget>();
		float baseSize = widget != null && widget.width > 0 ? widget.width : 128f;
		float scale = size / baseSize;
		transform.localScale = new Vector3(scale, scale, 1f);
	}

	public void Position(Vector3 position)
	{
		transform.localPosition = position;
	}
}
