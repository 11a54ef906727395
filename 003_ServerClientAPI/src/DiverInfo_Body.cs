/*
 * Shows a diver's face icon together with a coloured attribute mat, a level label and a master
 * frame. The first instance to wake builds one hidden, shared face icon template: it is loaded
 * from Resources, its inventory info and touch are turned off, and it is sized to 105. Every
 * instance then clones that template as its own child and resets the mat, level and master to
 * their empty state. After that, callers either fill the icon with SetFaceIcon or blank it with
 * SetDefault, and they can update each part separately.
 */
using UnityEngine;

public class DiverInfo_Body : MonoBehaviour
{
	private const string _defaultStr = "x";
	
	[SerializeField] GameObject _bodyObject;
	[SerializeField] GameObject _matObject;
	[SerializeField] UISprite _matColorSprite;
	[SerializeField] GameObject _levelObject;
	[SerializeField] UILabel _levelLabel;
	
	/// <summary>
	/// Each alias is a format string filled by string.Format. This class reads only the MatColor
	/// and Level aliases.
	/// </summary>
	private enum ImagePath
	{
		[Alias("party_faceicon_longframe_{0}")] MatColor,
		[Alias("chF_{0:D4}")] Face,
		[Alias("atb_frame_{0}")] AttrFrame,
		[Alias("party_faceicon_frame_{0}")] RareFrame,
		[Alias("ranking_frame_{0:D2}")] MasterFrame,
		[Alias("atb_icon_48_{0}")] Element,
		[Alias("Lv.{0}")] Level,
	}
	
	/// <summary>
	/// This field is static, so it is shared by every instance and built only once. Settings made
	/// on it before cloning are carried into each copy.
	/// </summary>
	private static GameObject faceIconBase = null;
	
	private void Awake()
	{
		if(faceIconBase == null)
		{
			GameObject obj = Resources.Load<GameObject>("menu/menu_common/faceicon_for_list_v2");
			faceIconBase = Instantiate<GameObject>(obj);
			faceIconBase.SetActive(false);
			MenuFaceIcon MFI = faceIconBase.GetComponent<MenuFaceIcon>();
			MFI.DisableInventoryInfoRoot();
			MFI.HideTouch();
			MFI.SetSize(105);
		}
		
		GameObject menuFaceIconObject = NGUITools.AddChild(this.gameObject,faceIconBase);
		// The clone comes from an inactive template, so it has to be switched on here.
		menuFaceIconObject.SetActive(true);
		menuFaceIcon = menuFaceIconObject.GetComponent<MenuFaceIcon>();
		menuFaceIcon.Position(new Vector3(0f,13f,0f));
		// An element of -1 is the "no element" default, which is also SetDefault's default.
		SetAttributeMat(-1);
		SetLevel();
		SetMaster();
		menuFaceIcon.DisableSubject();
	}
	
	MenuFaceIcon menuFaceIcon;
	
	public void SetFaceIcon(SaveData.DiverInfo dinfo, DiversData.DiverData dd)
	{
		menuFaceIcon.SetFaceIcon(dinfo, dd);
		menuFaceIcon.DisableSubject();
	}
	
	public void SetDefault(int ele = -1)
	{
		menuFaceIcon.SetFaceIconAbsence(ele);
		SetAttributeMat(ele);
		SetLevel();
		SetMaster();
		menuFaceIcon.DisableSubject();
	}
	
	public void SetAttributeMat(int main = -1)
	{
		// The element's suffix fills the mat sprite name pattern party_faceicon_longframe_{0}.
		string att = ElementUtil.Suffix((ELEMENT)main);
		_matColorSprite.spriteName = string.Format(ImagePath.MatColor.GetAlias(), att);
	}
	
	public void SetLevel(int level = 0)
	{
		// A level of 0 or less hides the level object. A level of 12, for example, shows "Lv.12".
		if (0 < level)
		{
			_levelObject.SetActive(true);
			_levelLabel.text = string.Format(ImagePath.Level.GetAlias(), level.ToString());
		}
		else
		{
			_levelObject.SetActive(false);
		}
	}
	
	public void SetMaster(int master = 0)
	{
		menuFaceIcon.SetMasterImg(master);
	}
	
	/// <summary>
	/// This hides the attribute mat as well as the level.
	/// </summary>
	public void HideLevel()
	{
		_matObject.SetActive(false);
		_levelObject.SetActive(false);
	}
}
