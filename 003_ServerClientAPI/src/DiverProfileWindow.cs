/*
 * Builds and runs an NGUI popup that shows one diver's details: art, rarity stars, attributes,
 * level, stats, skills, overdive skills, profile text and sound buttons.
 * makeDiverProfileWithDiverInfoData merges a saved per-instance DiverInfo with master DiverData
 * into a DiverProfile. initWithDiverProfile stores that profile in _dProfile and pushes each field
 * into the widgets through the set* helpers, then starts the background and show coroutines. Later
 * button handlers read _dProfile again: lock toggle, power-up, evolve, wiki, voice, BGM and
 * promote-count reset. Closing goes through callBack when one is assigned, otherwise through
 * Menu.MenuSubRoot.ClosePopup. playBGM and resetBGM share backBGMIndex and _isPlayingDiverBgm so
 * the previous BGM can be restored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class DiverProfileWindow : MonoBehaviour
{
	#region [定数]
	/// <summary>
	/// Local y offset given to a current-stat label when a "+N" promote bonus sits under it;
	/// without a bonus the label goes back to y 0.
	/// </summary>
	private const int value_height = 8;
	#endregion
		
	#region [変数]
	// [BackGround] - BGTile / Rairty Particle
	[Header("[BackGround] - BGTile / Rairty Particle")]
	[SerializeField] Transform _bgTile01;
	[SerializeField] Transform _bgTile02;
	[SerializeField] Transform _bgTile03;
	[SerializeField] GameObject _bgTileChild01;
	[SerializeField] GameObject _bgTileChild02;
	[SerializeField] GameObject _bgTileChild03;
	/// <summary>
	/// Turned on by setBgPtcl only when rarity is 5 or more, the same threshold setBgTile uses for
	/// the enlarged, rotated tiles.
	/// </summary>
	[SerializeField] GameObject _subSSRare;
	/// <summary>
	/// Indexed directly by rarity in setBgPtcl, so entry N is the particle object for rarity N;
	/// hideBgPtcl turns every entry off before one is turned back on.
	/// </summary>
	[SerializeField] List<GameObject> _ptclList;
	
	// [Attribute] - Icon Main,Sub / Decoration 
	[Header("[Attribute] - Icon Main,Sub / Decoration ")]
	[SerializeField] UISprite _attrIconMain;
	[SerializeField] UISprite _attrIconSub;
	[SerializeField] UISprite _attrDecoMain;
	[SerializeField] UISprite _attrDecoSub;
	/// <summary>
	/// Every widget here gets the same tint: the element colour for the main attribute, or
	/// translucent white when the main attribute is -1.
	/// </summary>
	[SerializeField] List<UIWidget> _attrSprList;
	
	// [Diver] - Image / Parameter
	[Header("[Diver] - Image / Parameter")]
	[SerializeField] Transform _starMain;
	/// <summary>
	/// Star slots in order; setDiverRarity shows slot i when i is at most the max rarity and greys
	/// it when i is above the current rarity.
	/// </summary>
	[SerializeField] List<UISprite> _starList;
	/// <summary>
	/// This object, _diverPopImageObj and _diverMaskObj all receive the same texture in
	/// setDiverImage; while the mask is active, DiverCloseup does nothing.
	/// </summary>
	[SerializeField] GameObject _diverImageObj;
	[SerializeField] GameObject _diverMaskObj;
	[SerializeField] GameObject _newObj;
	[SerializeField] UILabel _diverName;
	[SerializeField] GameObject _objLock;
	[SerializeField] GameObject _objUnlock;
	[SerializeField] UISprite _levelBox;
	[SerializeField] UILabel _curLevel;
	[SerializeField] UILabel _maxLevel;
	/// <summary>
	/// Shows "+N" extra levels granted by overdive; set to null when there are none.
	/// </summary>
	[SerializeField] UILabel _overLevel;
	/// <summary>
	/// Holds "0" or "+N"; callBackSelectItem parses this text back into an int, and a leading plus
	/// sign parses fine, so "+3" reads as 3.
	/// </summary>
	[SerializeField] UILabel _curOverDive;
	[SerializeField] UILabel _maxOverDive;
	[SerializeField] GameObject _objVoice;
	[SerializeField] GameObject _objBGM;
	[SerializeField] UILabel _diverMessage;
	
	// [Buttons] - Power up / Evolve
	[Header("[Buttons] - Power up / Evolve")]
	[SerializeField] GameObject _objPowerup;
	[SerializeField] GameObject _objEvolve;
	
	// [States] - Diver States
	[Header("[States] - Diver States")]
	[SerializeField] UILabel _curHP;
	[SerializeField] UILabel _paramHP;
	[SerializeField] UILabel _curATK;
	[SerializeField] UILabel _paramATK;
	[SerializeField] UILabel _curHEAL;
	[SerializeField] UILabel _paramHEAL;
	[SerializeField] UILabel _typeLabel;
	[SerializeField] UILabel _raceLabel;
	[SerializeField] GameObject _costObj;
	[SerializeField] UILabel _costLabel;
	[SerializeField] GameObject _paramPromoteObj;
	/// <summary>
	/// Shows how many promotions remain, computed as limit minus count in setDiverPromoteCount.
	/// </summary>
	[SerializeField] UILabel _paramPromoteCountLabel;
	
	// [Skill] - Leader Skill / Use Skill
	[Header("[Skill] - Leader Skill / Use Skill")]
	[SerializeField] UILabel _lsName;
	[SerializeField] UILabel _lsInfo;
	[SerializeField] UILabel _usName;
	[SerializeField] UILabel _usInfo;
	[SerializeField] UILabel _usCurLv;
	[SerializeField] UILabel _usMaxLv;
	[SerializeField] UILabel _usTurn;
	[SerializeField] UILabel _usCurLvTitle;
	[SerializeField] UILabel _usTurnTitle;
	[SerializeField] GameObject _inheritObj;
	
	// [Profile] - Profile / Voice / Illustrator
	[Header("[Profile] - Profile / Voice / Illustrator")]
	[SerializeField] UILabel _pfInfoTitle;
	[SerializeField] UILabel _pfInfo;
	[SerializeField] UILabel _pfVoiceTitle;
	[SerializeField] UILabel _pfVoice;
	[SerializeField] UILabel _pfIllustTitle;
	[SerializeField] UILabel _pfIllust;
	[SerializeField] ButtonObject _btnWiki;
	
	/// <summary>
	/// Passed as the second argument of callBack by closePopup and by the cancel path of
	/// selectCallback; the Yes path of selectCallback passes it negated.
	/// </summary>
	[HideInInspector]
	[SerializeField] public int callBackParam = 0;
	
	/// <summary>
	/// Receives an index and a parameter; the close, cancel, yes and select handlers below decide
	/// which values are sent.
	/// </summary>
	public delegate void callbackProfile(int idx, int param);
	
	/// <summary>
	/// When null, closePopup and onButtonCancel close through Menu.MenuSubRoot.ClosePopup instead,
	/// and selectCallback forwards the index to EventManager.Touch.
	/// </summary>
	[HideInInspector]
	[SerializeField] public callbackProfile callBack = null;
	
	// [Buttons] - About Bottom Buttons
	[Header("[Buttons] - About Bottom Buttons")]
	[SerializeField] GameObject _twoBtnObj;
	[SerializeField] ButtonObject _btnNo;
	[SerializeField] ButtonObject _btnYes;
	[SerializeField] GameObject _oneBtnObj;
	[SerializeField] ButtonObject _btnClose;
	[SerializeField] ButtonObject _btnCancel;
	[SerializeField] GameObject _profileObj;
	[SerializeField] UIScrollView _btmScrollview;
	/// <summary>
	/// Profile currently on screen. initWithDiverProfile replaces it, setLock flips its isLock, and
	/// the wiki, voice, BGM, power-up, evolve, reset and overdive-select handlers all read from it.
	/// </summary>
	DiverProfile _dProfile = new DiverProfile();
	
	// [ODSkill] - About OverDive Skill
	[Header("[ODSkill] - About OverDive Skill")]
	[SerializeField] BottomTabManager _btmTabManager;
	[SerializeField] GameObject _odSkillListObj;
	[SerializeField] GameObject _odSkillNoneObj;
	[SerializeField] UILabel _odSkillTitle;
	[SerializeField] UILabel _odSkillDesc;
	[SerializeField] UILabel _odSkillLeft;
	[SerializeField] GameObject _odSkillItemPrefab;
	[SerializeField] GameObject _promoteDialog;
	/// <summary>
	/// Keyed by position in the overdive skill list. That is the same number stored in each item
	/// button's callBackParam, so callBackSelectItem can use one value to index both this map and
	/// _dProfile.overDiveSkill.
	/// </summary>
	Dictionary<int, OverDiveSkillItem> _odItemList = new Dictionary<int, OverDiveSkillItem>();
	
	// [Custom Skill] - Custom Skill Window
	[Header("[Custom Skill] - Custom Skill Window")]
	[SerializeField] CustomSkillWindow customSkillWindow;
	
	// [Character Popup] - About chartacter Popup
	[Header("[Character Popup] - About chartacter Popup")]
	[SerializeField] GameObject _diverPopupObj;
	[SerializeField] GameObject _diverPopImageObj;
	private GameObject		_popupCs;
	private SaveData.DiverInfo _dInfo;
	private DiversData.DiverData _dData;
	
	/// <summary>
	/// Previous-menu id handed to the power-up and evolve screens. The last call to setDiverPowerup
	/// or setDiverEvolve sets it, and initWithDiverProfile resets it to 0 through both.
	/// </summary>
	private int _backMenuID = 0;
	/// <summary>
	/// True only between playBGM and the next resetBGM; it keeps resetBGM from restarting
	/// backBGMIndex when no diver track was started.
	/// </summary>
	private bool _isPlayingDiverBgm = false;
	/// <summary>
	/// BGM index that was playing when playBGM started the diver track; resetBGM and playBGM's
	/// completion callback both return to it.
	/// </summary>
	private int backBGMIndex;
	
	/// <summary>
	/// Cleared by DontUseDiverCloseup; once false, tapping no longer opens the enlarged character
	/// popup.
	/// </summary>
	private bool diverCloseup = true;
	/// <summary>
	/// Profile text waiting for a second hyphenation pass in Update; null means nothing is pending.
	/// </summary>
	private string profileMessage;
	
	#endregion
	
	#region [メソッド]
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		// The cancel button's normal callback closes the window, while its tap callback opens the
		// character closeup, so one widget serves both actions.
		_btnCancel.callBack = (idx, param) =>
		{closePopup();};
		_btnCancel.callBackTap = DiverCloseup;
		_btnCancel.enableBack();
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		// Hyphenation is reapplied once on the next frame from profileMessage, which
		// setDiverProfileMessage stores.
		if (profileMessage != null)
		{
			_pfInfo.text = _pfInfo.JapaneseHyphenationLabel(profileMessage);
			// Clearing it makes the pass run once. SetAfterEvolveProfile also clears it, so its
			// replacement text is not overwritten on the next frame.
			profileMessage = null;
		}
	}
	
	/// <summary>
	/// Makes the diver profile with diver info data.
	/// </summary>
	/// <returns>The diver profile with diver info data.</returns>
	/// <param name="info">Info.</param>
	public DiverProfile makeDiverProfileWithDiverInfoData(SaveData.DiverInfo info, DiversData.DiverData data)
	{
		// Takes instance values (id, level, lock, stats, overdive count, skill level) from info
		// and fixed values (name, rarity, skills, texts, limits) from data.
		DiverProfile dProfile = new DiverProfile();
		dProfile.diver_id = info.DiverID;
		dProfile.diver_inventoryid = info.InventoryDID;
		dProfile.attr_main = data.attribution;
		dProfile.attr_sub = data.attribution_sub;
		// Diver ids listed in Constant.Common.HERO_ID show the player's user name instead of the
		// master name.
		dProfile.name = Constant.Common.HERO_ID.Any (x => x == info.DiverID) ? SaveData.Data.UserName : data.name;
		dProfile.cur_rarity = data.rarity;
		// Highest reachable rarity, e.g. rarity 3 with evolve_num 2 and evolve_num_status 1 gives
		// 3 + 2 - 1 = 4.
		dProfile.max_rarity = data.rarity + data.evolve_num - data.evolve_num_status;
		dProfile.isLock = info.bLock;
		dProfile.comment = data.info_words;
		dProfile.cur_od = info.overlap_count;
		dProfile.max_od = data.overlap_reinforce_limit_count;
		dProfile.voice_flag = data.voice_enable_flag;
		dProfile.voice_list = data.voice_profile;
		dProfile.bgm = data.character_bgm;
		dProfile.cur_lv = info.Level;
		dProfile.max_lv = data.max_level;
		// One extra level per two overdives, capped by the master limit, e.g. overlap_count 7
		// gives 3, and a limit of 2 cuts that to 2.
		dProfile.add_lv = Mathf.Min(info.overlap_count / 2, data.max_level_over_limit);
		dProfile.image_id = data.image_id;
		// Saved stats already include the promote bonus, so the base is split off, e.g. hp 1200
		// with promote 50 becomes cur_hp 1150 and add_hp 50, shown as "1150" and "+50".
		dProfile.cur_hp = info.hp - info.diver_life_promote;
		dProfile.add_hp = info.diver_life_promote;
		dProfile.cur_atk = info.atk - info.diver_attack_promote;
		dProfile.add_atk = info.diver_attack_promote;
		dProfile.cur_heal = info.heal - info.diver_heal_promote;
		dProfile.add_heal = info.diver_heal_promote;
		dProfile.param_promote_count = info.diver_param_promote_count;
		dProfile.param_promote_limit_count = info.param_promote_limit_count;
		dProfile.param_promote_reset_count = info.diver_param_promote_reset_count;
		dProfile.catrgory = data.category_id;
		dProfile.type_txt = data.type_name;
		dProfile.cost = data.cost;
		dProfile.auto_skill = data.skill_id_auto;
		dProfile.use_skill = data.skill_id;
		dProfile.skill_level = info.SkillLevel;
		dProfile.profile_info = data.profile_text;
		dProfile.profile_voice = data.character_voice;
		dProfile.profile_illust = data.illustrator;
		dProfile.race_name = data.race_name;
		
		// OD
		if (!info.overDiveSkill.IsNullOrEmpty())
		{
			dProfile.overDiveSkill = info.overDiveSkill;
		}
		
		// カスタムスキル
		if (info.customOverDiveSkill != null)
		{
			dProfile.customSkillList = info.customOverDiveSkill;
		}
		
		return dProfile;
	}
	
	/// <summary>
	/// Inits the with diver profile.
	/// </summary>
	/// <param name="parameter">Parameter.</param>
	public void initWithDiverProfile(DiverProfile parameter)
	{
		// Must be stored first: setBottomTab, RemoveNew, the overdive selection and every later
		// button handler read _dProfile rather than the parameter.
		_dProfile = parameter;
		
		// Runs as a coroutine, so only the tile setup happens now; the rarity particle appears 0.3
		// seconds later.
		StartCoroutine(setBG(parameter.cur_rarity));
		setAttribute(parameter.attr_main, parameter.attr_sub);
		setDiverName(parameter.name);
		setDiverOverDive(parameter.cur_od, parameter.max_od);
		setDiverRarity(parameter.cur_rarity, parameter.max_rarity);
		setDiverComment(parameter.comment);
		setDiverLevel(parameter.cur_lv, parameter.max_lv, parameter.add_lv);
		setDiverImage(parameter.image_id);
		setDiverHP(parameter.cur_hp, parameter.add_hp);
		setDiverATK(parameter.cur_atk, parameter.add_atk);
		setDiverHEAL(parameter.cur_heal, parameter.add_heal);
		setDiverPromoteCount(parameter.param_promote_count, parameter.param_promote_limit_count);
		setDiverType(parameter.type_txt);
		setDiverRace(parameter.race_name);
		setDiverCost(parameter.cost);
		setDiverLeaderSkill(parameter.auto_skill);
		setDiverSkill(parameter.use_skill, parameter.skill_level);
		// Rebuilding the list selects its first item right away, and that reads _curOverDive.text
		// and _dProfile.overDiveSkill, so this call must come after setDiverOverDive and after
		// _dProfile is stored.
		setDiverODSkill(parameter.overDiveSkill);
		customSkillWindow.InitCustomSkill(parameter.customSkillList, parameter.diver_inventoryid);
		setDiverProfileMessage(parameter.profile_info, parameter.profile_voice, parameter.profile_illust);
		setDiverProfileWiki(parameter.diver_id);
		initBottomScroll();
		// The lock icons are set from the save first, and then hidden entirely for hero ids,
		// because hideLock overrides both objects that setDiverLock just set.
		setDiverLock(parameter.isLock);
		
		if (Constant.Common.HERO_ID.Any(x => x == parameter.diver_id))
		{
			hideLock();
		}
		
		// The BGM button is shown only when the profile has a non-empty bgm string, which playBGM
		// later parses as an int.
		setDiverSound(parameter.diver_id, parameter.voice_flag, parameter.voice_list, !string.IsNullOrEmpty(parameter.bgm));
		// Both action buttons start hidden and _backMenuID starts at 0; callers enable them
		// afterwards with their own back id.
		setDiverPowerup(false);
		setDiverEvolve(false);
		setBottomTab();
		
		// 初期表示時にNEWを消す
		RemoveNew ( _dProfile.diver_inventoryid );
		
		// Starts showWindow, which sets the "switch" flag one frame later.
		StartCoroutine("showWindow");
	}
	
	/// <summary>
	/// 初期表示時にNEWを消す
	/// </summary>
	private void RemoveNew ( int iid )
	{
		// Outside the sub-menu root nothing is cleared. Otherwise the new flag is cleared on the
		// list item and on the saved entry, each only if its lookup finds one.
		if( null == Menu.MenuSubRoot )
		{
			return;
		}
		
		PresetDiverData item = Menu.MenuSubRoot.DiverScrollView.GetItemWithInventoryID( iid );
		if( null != item )
		{
			item.isNew = false;
		}
		
		SaveData.DiverInfo info = SaveData.GetDiverInfoDiverInventoryId( iid );
		if( null != info )
		{
			info.bNew = false;
		}
	}
	
	/// <summary>
	/// Shows the window.
	/// </summary>
	/// <returns>The window.</returns>
	IEnumerator showWindow ()
	{
		// Waiting one frame means the "switch" flag is set after all the set* calls made in
		// initWithDiverProfile during the same frame.
		yield return null;
		MenuUtil.SetBool(gameObject, null, "switch", true);
		yield return null;
	}
	
	/// <summary>
	/// Sets the BG.
	/// </summary>
	/// <returns>The BG.</returns>
	/// <param name="rarity">Rarity.</param>
	IEnumerator setBG(int rarity)
	{
		// Tiles are set and all particles hidden at once, so an earlier rarity's particle does not
		// stay visible during the 0.3 second wait.
		setBgTile(rarity);
		hideBgPtcl();
		yield return new WaitForSeconds(0.3f);
		setBgPtcl(rarity);
		yield return null;
	}
	
	/// <summary>
	/// Sets the bg tile.
	/// </summary>
	/// <param name="rarity">Rarity.</param>
	private void setBgTile(int rarity)
	{
		// At rarity 5 or more the three tiles are scaled by 1.5 and turned 45 degrees. Below that
		// they are reset to unit scale and no rotation, so every tile ends in a known state either
		// way.
		if (5 <= rarity)
		{
			Vector3 vScale = new Vector3(1.5f, 1.5f, 1f);
			
			_bgTile01.localScale = vScale;
			_bgTile02.localScale = vScale;
			_bgTile03.localScale = vScale;
			
			Quaternion rotation = Quaternion.Euler(0f, 0f, 45f);
			
			_bgTile01.rotation = rotation;
			_bgTile02.rotation = rotation;
			_bgTile03.rotation = rotation;
		}
		else
		{ 
			_bgTile01.localScale = Vector3.one;
			_bgTile02.localScale = Vector3.one;
			_bgTile03.localScale = Vector3.one;
			
			Quaternion rotation = Quaternion.Euler(0f, 0f, 0f);
			
			_bgTile01.rotation = rotation;
			_bgTile02.rotation = rotation;
			_bgTile03.rotation = rotation;
		}
		
		// At rarity 6 or more, child 1's scale tween runs from 0.5 to 0.6 at half alpha and child
		// 3's texture is on. Otherwise the tween runs from 1 to 1.2 at full alpha and child 3 is
		// off. The RGB values are kept in both branches.
		if (6 <= rarity)
		{
			// レジェンド系
			_bgTileChild01.GetComponent<TweenScale>().from = new Vector3(0.5f, 0.5f, 0.5f);
			_bgTileChild01.GetComponent<TweenScale>().to = new Vector3(0.6f, 0.6f, 0.6f);
			
			Color addTile01Color = _bgTileChild01.GetComponent<UITexture>().color;
			_bgTileChild01.GetComponent<UITexture>().color = new Color(addTile01Color.r, addTile01Color.g, addTile01Color.b, 0.5f);
			
			_bgTileChild03.GetComponent<UITexture>().enabled = true;
		}
		else
		{
			// レジェンド系以外
			_bgTileChild01.GetComponent<TweenScale>().from = Vector3.one;
			_bgTileChild01.GetComponent<TweenScale>().to = new Vector3(1.2f, 1.2f, 1.2f);

			Color addTile01Color = _bgTileChild01.GetComponent<UITexture>().color;
			_bgTileChild01.GetComponent<UITexture>().color = new Color(addTile01Color.r, addTile01Color.g, addTile01Color.b, 1f);

			_bgTileChild03.GetComponent<UITexture>().enabled = false;
		}
	}
	
	/// <summary>
	/// Hides the bg ptcl.
	/// </summary>
	private void hideBgPtcl()
	{
		if (0 < _ptclList.Count)
		{
			for (int i = 0; i < _ptclList.Count; i++)
			{
				_ptclList[i].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Sets the bg ptcl.
	/// </summary>
	/// <param name="rarity">Rarity.</param>
	private void setBgPtcl(int rarity)
	{
		// Rarity 5 turns on _ptclList[5] and _subSSRare; rarity 4 turns on only _ptclList[4].
		int subCount = 5;
		_ptclList[rarity].SetActive(true);
		_subSSRare.SetActive(subCount <= rarity ? true : false);
	}
	
	/// <summary>
	/// Sets the attribute.
	/// </summary>
	/// <param name="main">Main.</param>
	/// <param name="sub">Sub.</param>
	private void setAttribute(int main, int sub)
	{
		// A main attribute of -1 means no attribute colour: the widgets get translucent white
		// instead of an element tint.
		setAttributeIcon(main, sub);
		setAttributeDeco(main, sub);
		
		if (main == -1)
		{
			setDefaultAttributeColor();
		}
		else
		{
			setAttributeColor(main);
		}
	}
	
	/// <summary>
	/// Sets the attribute icon.
	/// </summary>
	/// <param name="main">Main.</param>
	/// <param name="sub">Sub.</param>
	private void setAttributeIcon(int main, int sub)
	{
		// The sub icon is hidden first and shown again only when sub is not -1, so a diver without
		// a sub attribute never keeps an earlier sub icon.
		_attrIconMain.spriteName = string.Format("atb_icon_48_{0}", ElementUtil.Suffix(( ELEMENT )main));
		_attrIconSub.gameObject.SetActive(false);
		
		if (sub != -1)
		{
			_attrIconSub.gameObject.SetActive(true);
			_attrIconSub.spriteName = string.Format("atb_icon_48_{0}", ElementUtil.Suffix(( ELEMENT )sub));
		}
	}
	
	/// <summary>
	/// Sets the attribute deco.
	/// </summary>
	/// <param name="main">Main.</param>
	/// <param name="sub">Sub.</param>
	private void setAttributeDeco(int main, int sub)
	{
		_attrDecoMain.spriteName = string.Format("atb_icon_128_{0}", ElementUtil.Suffix(( ELEMENT )main));
		// With no sub attribute the sub decoration repeats the main one, e.g. main 2 with sub -1
		// uses element 2's 128 sprite for both.
		_attrDecoSub.spriteName = string.Format("atb_icon_128_{0}", ElementUtil.Suffix(( ELEMENT )(sub == -1 ? main : sub)));
	}
	
	/// <summary>
	/// Sets the default attribute color.
	/// </summary>
	private void setDefaultAttributeColor()
	{
		if (0 < _attrSprList.Count)
		{
			for (int i = 0; i < _attrSprList.Count; i++)
			{
				// Alpha 0.8 white leaves the widgets neutral when there is no main attribute.
				_attrSprList[i].color = new Color(1f, 1f, 1f, 0.8f);
			}
		}
	}
	
	/// <summary>
	/// Sets the attribute color.
	/// </summary>
	/// <param name="main">Main.</param>
	private void setAttributeColor(int main)
	{
		// The element colour table is indexed by main, so main must be a valid index into
		// ElementColors; negative values are skipped by the guard.
		if ((0 < _attrSprList.Count) && (0 <= main))
		{
			for (int i = 0; i < _attrSprList.Count; i++)
			{
				_attrSprList[i].color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[main];
			}
		}
	}
	
	/// <summary>
	/// Sets the name of the diver.
	/// </summary>
	/// <param name="name">Name.</param>
	public void setDiverName(string name)
	{
		// A null or empty name leaves the label's earlier text in place.
		if (!string.IsNullOrEmpty(name))
		{
			_diverName.text = name;
		}
	}
	
	/// <summary>
	/// When max is 0 or less, the current-count label is hidden and its text is left unchanged.
	/// Otherwise cur 0 shows "0", cur 3 shows "+3", and max 5 shows "/5".
	/// </summary>
	private void setDiverOverDive(int cur, int max)
	{
		if (max > 0)
		{
			_curOverDive.gameObject.SetActive(true);
			_curOverDive.text = (0 < cur) ? string.Format("+{0}", cur.ToString()) : "0";
			_maxOverDive.text = string.Format("/{0}", max.ToString());
		}
		else
		{
			_curOverDive.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Sets the diver rarity.
	/// </summary>
	/// <param name="cur">Current.</param>
	/// <param name="max">Max.</param>
	private void setDiverRarity(int cur, int max)
	{
		// Shifts the star row left by 20 scaled units per star, e.g. scale 1 and max 5 give x =
		// 100 - 100 = 0, and max 3 gives x = 40.
		_starMain.localPosition = new Vector2((100f * _starMain.localScale.x) - ((20f * _starMain.localScale.x) * max), _starMain.localPosition.y);
		
		if (0 < _starList.Count)
		{
			for (int i = 0; i < _starList.Count; i++)
			{
				// With cur 3 and max 5, stars 0 to 3 are white, stars 4 and 5 are grey, and any
				// later slots are hidden.
				bool bFlag = (max >= i);
				_starList[i].gameObject.SetActive(bFlag);
				
				if (bFlag)
				{
					_starList[i].color = (cur < i) ? new Color(0.3f, 0.3f, 0.3f) : Color.white;
				}
			}
		}
		
		// The level box frame follows current rarity: 0-1 copper, 2 silver, 3-4 gold, 5 platinum,
		// 6 legend, so cur is expected to be in 0..6.
		string[] lvBoxName = { "copper", "copper", "silver", "gold", "gold", "platinum", "legend" };
		_levelBox.spriteName = string.Format("bar_lv_{0}", lvBoxName[cur]);
	}
	
	/// <summary>
	/// Sets the diver lock.
	/// </summary>
	/// <param name="block">If set to <c>true</c> block.</param>
	private void setDiverLock(bool block)
	{
		// The lock and unlock objects are always set opposite to each other here; only hideLock
		// turns both off.
		_objLock.SetActive(block);
		_objUnlock.SetActive(!block);
	}
	
	/// <summary>
	/// Sets the diver comment.
	/// </summary>
	/// <param name="cmt">Comment.</param>
	private void setDiverComment(string cmt)
	{
		_diverMessage.text = cmt;
	}
	
	/// <summary>
	/// Sets the diver sound.
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	/// <param name="voicelist">voice list.</param>
	private void setDiverSound(int idx, bool flag, List<string> voicelist, bool isbgm)
	{
		// Voice clip i is loaded for each entry under the path voice_diver_{id}_profile, which is
		// the same path and index range playVoice picks from. When flag is false the list is never
		// touched.
		if (flag && (0 < voicelist.Count))
		{
			string path = string.Format("voice_diver_{0}_profile", idx);
			
			for (int i = 0; i < voicelist.Count; i++)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(i, path,
				                                                        string.Format("{0}", voicelist[i]));
			}

			_objVoice.SetActive(true);
		}
		else
		{
			_objVoice.SetActive(false);
		}

		// The BGM button's visibility is set independently of the voice button.
		_objBGM.SetActive(isbgm ? true : false);
	}
	
	/// <summary>
	/// Sets the diver level.
	/// </summary>
	/// <param name="cur">Current.</param>
	/// <param name="max">Max.</param>
	private void setDiverLevel(int cur, int max, int over)
	{
		_curLevel.text = cur.ToString();
		_maxLevel.text = string.Format("/{0}", max.ToString());
		// A bonus of 0 sets the text to null, so the "+N" label shows nothing.
		_overLevel.text = (0 < over) ? string.Format("+{0}", over.ToString()) : null;
	}
	
	/// <summary>
	/// Sets the diver image.
	/// </summary>
	/// <param name="imgid">Image identifier.</param>
	private void setDiverImage(int imgid)
	{
		// The texture name is zero-padded to four digits, e.g. image id 37 gives "chB_0037". The
		// three objects are assigned only inside the load callback, once the texture is loaded.
		string texName = string.Format("chB_{0:D4}", imgid);

		GameResourceManager.Instance.LoadTexture ( texName, delegate
		{
			GameResourceManager.Instance.Texture( _diverImageObj, null, texName );
			GameResourceManager.Instance.Texture( _diverPopImageObj, null, texName);
			GameResourceManager.Instance.Texture( _diverMaskObj, null, texName );
		});
	}
	
	/// <summary>
	/// Sets the diver powerup.
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	/// <param name="back">Back.</param>
	public void setDiverPowerup(bool flag, int back = 0)
	{
		_objPowerup.SetActive(flag);
		_backMenuID = back;
	}
	
	/// <summary>
	/// Sets the diver evolve.
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	/// <param name="back">Back.</param>
	public void setDiverEvolve(bool flag, int back = 0)
	{
		_objEvolve.SetActive(flag);
		_backMenuID = back;
	}
	
	/// <summary>
	/// Sets the diver HP.
	/// </summary>
	/// <param name="cur">Current.</param>
	/// <param name="added">Added.</param>
	private void setDiverHP(int cur, int added)
	{
		// With a bonus, the "+N" text is shown and the current value moves up by value_height.
		// With none, the value returns to y 0 and the bonus text is emptied, undoing an earlier
		// diver's layout.
		_curHP.text = cur.ToString();
		
		if (0 < added)
		{
			_paramHP.text = string.Format("+{0}", added.ToString());
			_curHP.transform.localPosition = new Vector2(_curHP.transform.localPosition.x, value_height);
		}
		else
		{
			_curHP.transform.localPosition = new Vector2(_curHP.transform.localPosition.x, 0f);
			_paramHP.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Sets the diver ATK.
	/// </summary>
	/// <param name="cur">Current.</param>
	/// <param name="added">Added.</param>
	private void setDiverATK(int cur, int added)
	{
		// Uses the same layout rule as HP for attack.
		_curATK.text = cur.ToString();
		
		if (0 < added)
		{
			_paramATK.text = string.Format("+{0}", added.ToString());
			_curATK.transform.localPosition = new Vector2(_curATK.transform.localPosition.x, value_height);
		}
		else
		{
			_curATK.transform.localPosition = new Vector2(_curATK.transform.localPosition.x, 0f);
			_paramATK.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Sets the diver HEAL.
	/// </summary>
	/// <param name="cur">Current.</param>
	/// <param name="added">Added.</param>
	private void setDiverHEAL(int cur, int added)
	{
		// Uses the same layout rule as HP for heal.
		_curHEAL.text = cur.ToString();
		
		if (0 < added)
		{
			_paramHEAL.text = string.Format("+{0}", added.ToString());
			_curHEAL.transform.localPosition = new Vector2(_curHEAL.transform.localPosition.x, value_height);
		}
		else
		{
			_curHEAL.transform.localPosition = new Vector2(_curHEAL.transform.localPosition.x, 0f);
			_paramHEAL.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Rebuild the Diver Detail Parameter.
	/// </summary>
	private void setDiverPromoteCount ( int count, int limit)
	{
		// Hidden until at least one promotion is used; otherwise it shows what is left, e.g. limit
		// 5 and count 2 show "3".
		if( 0 >= count )
		{
			_paramPromoteObj.SetActive( false );
		}
		else
		{
			_paramPromoteObj.SetActive( true );
			_paramPromoteCountLabel.text = ( limit - count ).ToString();
		}
	}
	
	/// <summary>
	/// Sets the diver type.
	/// </summary>
	/// <param name="type">Type.</param>
	private void setDiverType(string type)
	{
		// A null or empty type keeps the old label text, while race is always overwritten, even
		// with null.
		if (!string.IsNullOrEmpty(type))
		{
			_typeLabel.text = type;
		}
	}
	
	/// <summary>
	/// Sets the diver race.
	/// </summary>
	/// <param name="race">Race.</param>
	private void setDiverRace(string race)
	{
		_raceLabel.text = race;
	}
	
	/// <summary>
	/// Sets the diver cost.
	/// </summary>
	/// <param name="cost">Cost.</param>
	private void setDiverCost(int cost)
	{
		_costLabel.text = cost.ToString();
		// The cost text is always written, but its object is visible only for costs up to 100,
		// e.g. 100 shows and 101 hides.
		_costObj.SetActive((100 < cost) ? false : true);
	}
	
	/// <summary>
	/// Sets the bottom tab.
	/// </summary>
	private void setBottomTab()
	{
		// Category 0 reopens the tab last saved in profileLastTab; other categories always open
		// the Profile tab.
		if (_dProfile.catrgory == 0)
		{
			_btmTabManager.setTab((Diver_Tabs)SaveData.Data.profileLastTab, true);
		}
		else
		{
			_btmTabManager.setTab(Diver_Tabs.Profile, false);
		}
	}
	
	/// <summary>
	/// Shows the default bottom tab.
	/// </summary>
	public void ShowDefaultBottomTab()
	{
		// Unlike setBottomTab, category 0 goes to the DiverSkill tab rather than the saved one.
		if (_dProfile.catrgory == 0)
		{
			_btmTabManager.setTab(Diver_Tabs.DiverSkill, false);
		}
		else
		{
			_btmTabManager.setTab(Diver_Tabs.Profile, false);
		}
	}
	
	/// <summary>
	/// Sets the diver leader skill.
	/// </summary>
	/// <param name="skillid">Skillid.</param>
	private void setDiverLeaderSkill(int skillid)
	{
		// Ids of 0 or less show the "no skill" message; positive ids are looked up in
		// LeaderSkillSets.
		if (0 < skillid)
		{
			_lsName.text = SingletonMonoBehaviour<RootController>.Instance.skillData.LeaderSkillSets[skillid].name;
			_lsInfo.text = SingletonMonoBehaviour<RootController>.Instance.skillData.LeaderSkillSets[skillid].info_text;
		}
		else
		{
			_lsName.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cmn_not_skill");
			_lsInfo.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Sets the diver skill.
	/// </summary>
	/// <param name="skillid">Skillid.</param>
	/// <param name="skilllevel">Skilllevel.</param>
	private void setDiverSkill(int skillid, int skilllevel)
	{
		if (0 < skillid)
		{
			_usName.text = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[skillid].name;
			_usInfo.text = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[skillid].info_text;
			_usCurLv.text = skilllevel.ToString();
			_usMaxLv.text = string.Format("/{0}", SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[skillid].max_lv);
			_usTurn.gameObject.SetActive(true);
			// Turns shown are cost + 1 - level, e.g. cost 10 at skill level 3 shows 8.
			_usTurn.text = ((SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[skillid].cost + 1) - skilllevel).ToString();
			_usTurnTitle.gameObject.SetActive(true);
			_usCurLvTitle.gameObject.SetActive(true);
		}
		else
		{
			// Without an active skill, the level and turn labels and their titles are hidden so no
			// stale numbers remain.
			_usName.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cmn_not_skill");
			_usInfo.text = string.Empty;
			_usCurLv.text = string.Empty;
			_usMaxLv.text = string.Empty;
			_usTurn.gameObject.SetActive(false);
			_usTurn.text = string.Empty;
			_usTurnTitle.gameObject.SetActive(false);
			_usCurLvTitle.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Sets the diver ODS kill.
	/// </summary>
	/// <param name="list">List.</param>
	private void setDiverODSkill(List<DiversData.JSON_OverDiveSkill> list)
	{
		// The list is rebuilt on every call: old item objects are destroyed and the title,
		// description and left label are reset before the new data is checked.
		NGUITools.DestroyChildren(_odSkillListObj.transform);
		
		_odSkillLeft.gameObject.SetActive(false);
		_odSkillTitle.text = string.Empty;
		_odSkillDesc.text = string.Empty;
		
		if (list == null || list.Count <= 0)
		{
			_odSkillNoneObj.SetActive(true);
			_odSkillListObj.SetActive(false);
		}
		else
		{
			_odSkillNoneObj.SetActive(false);
			_odSkillListObj.SetActive(true);
			_odItemList.Clear();
			
			for (int i = 0; i < list.Count; i++)
			{
				var obj = NGUITools.AddChild(_odSkillListObj, _odSkillItemPrefab);
				// Each item object is named after the overdive count that unlocks its skill.
				obj.name = list[i].release_od.ToString();

				// The map key and the button's callBackParam are both i, so a tap on item i
				// reaches callBackSelectItem with param i.
				_odItemList[i] = obj.GetComponent<OverDiveSkillItem>();
				
				// NGUIコールバック登録
				var btn = obj.GetComponent<ButtonObject>();
				btn.callBack = callBackSelectItem;
				
				// NGUIコールバック用
				btn.callBackParam = i;
				
				var odItem = obj.GetComponent<OverDiveSkillItem>();
				odItem.SetIcon(list[i].skill_id);
				
				// Skills not yet released get the lock look, but they can still be selected to
				// read their details.
				if (!list[i].skill_released)
				{
					odItem.lockItem();
				}
			}
			
			// Selects the first item so details are filled on open; this also plays the OK sound
			// effect.
			callBackSelectItem(0, 0);
		}

		var grid = _odSkillListObj.GetComponent<UIGrid>();

		// Asks the grid to lay out the new children again.
		grid.repositionNow = true;
	}
	
	/// <summary>
	/// Sets the diver profile message.
	/// </summary>
	/// <param name="pfmsg">Pfmsg.</param>
	/// <param name="voice">Voice.</param>
	/// <param name="illust">Illust.</param>
	private void setDiverProfileMessage(string pfmsg, string voice, string illust)
	{
		// The message is applied now and also stored for Update's pass on the next frame. Adding
		// string.Empty turns a null voice or illustrator into "", so their titles hide.
		profileMessage = pfmsg;
		_pfInfo.text = _pfInfo.JapaneseHyphenationLabel(pfmsg);
		_pfIllust.text = string.Empty + illust;
		_pfVoice.text = string.Empty + voice;
		_pfInfoTitle.gameObject.SetActive(!string.IsNullOrEmpty(_pfInfo.text));
		_pfIllustTitle.gameObject.SetActive(!string.IsNullOrEmpty(_pfIllust.text));
		_pfVoiceTitle.gameObject.SetActive(!string.IsNullOrEmpty(_pfVoice.text));
	}
	
	/// <summary>
	/// Sets the diver profile wiki.
	/// </summary>
	/// <param name="diverid">Diver Id</param>
	private void setDiverProfileWiki(int diverid)
	{
		// WIKIボタンにコールバックをつける
		

		// Diverタブの中でしか処理しない
		if ( null != Menu.MenuSubRoot && _btnWiki != null)
		{
			// The wiki button exists only under the sub-menu root; elsewhere the branch below
			// hides it.
			_btnWiki.gameObject.SetActive(true);
			
			if (_btnWiki != null)
			{
				_btnWiki.callBack = (_, __) =>
				{
					// The page URL is built from the configured notice webview base, with
					// "diver/id_" and the id appended directly to the existing path.
					System.UriBuilder uri = new System.UriBuilder ( SCAPI_Config.Data.GAME_CONFIG.webview_url_notice );
					string id = diverid.ToString();
					// Ids shorter than four digits are left-padded, e.g. 7 becomes "0007", while
					// 12345 stays "12345".
					string buff = ( id.Length > 3 ) ? id : id.PadLeft(4, '0');
					uri.Path = uri.Path + "diver/id_" + buff;
					// The diver BGM is restored before the current popup and diver list close and
					// the webview popup 15 opens.
					resetBGM();
					
					Menu.MenuSubRoot.ClosePopup();
					Menu.MenuSubRoot.DiverScrollView.Show(false);
					Menu.MenuSubRoot.ForceOpenPopup ( 15, uri.Uri.AbsoluteUri, true);
					
					// プロフィール画面が画面内で開閉する事があるため追加
					if( Menu.MenuSubRoot.Tab == 21 )
					{
						// In tab 21, a handler is added to the webview's close button that calls
						// this window's callBack, and then this window object is destroyed.
						Transform trans = Menu.MenuSubRoot.transform.Find ( "webview(Clone)/pos/btn_close" );
						if( null != trans )
						{
							trans.GetComponent<ButtonObject> ().callBack += ( int idx, int param ) =>
							{
								this.callBack( 0, 0 );
							};
						}
						
						// Unity destroys the object at the end of the frame, so the closePopup
						// call below still runs on this instance.
						Destroy ( this.gameObject );
					}
					
					closePopup();
				};
			}
		}
		else if( _btnWiki )
		{
			_btnWiki.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// HIdes the wiki button.
	/// </summary>
	public void HideWikiButton()
	{
		// Only this button is hidden; the callback set in setDiverProfileWiki is left assigned.
		if( _btnWiki )
		{
			_btnWiki.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Disables the bottom touch.
	/// </summary>
	public void DisableBottomTouch()
	{
		_btmTabManager.DisableTabEvent();
	}
	
	/// <summary>
	/// Inits the bottom scroll.
	/// </summary>
	private void initBottomScroll()
	{
	}
	
	/// <summary>
	/// Plays the voice.
	/// </summary>
	public void playVoice()
	{
		// Stops any voice first, then plays a random clip; the int overload of Random.Range
		// excludes its max, so the index stays within the loaded clip indices 0..Count-1.
		string path = string.Format("voice_diver_{0}_profile", _dProfile.diver_id);
		SingletonMonoBehaviour<SoundManager>.Instance.StopVoice();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(Random.Range(0, _dProfile.voice_list.Count), path);
	}
	
	public void playBGM()
	{
		// The bgm string must parse as an int. The current index is saved so that the end
		// callback, or resetBGM, can return to it; the end callback passes 30.
		int bgm_id = int.Parse(_dProfile.bgm);
		backBGMIndex = SingletonMonoBehaviour<SoundManager>.Instance.GetPlayingBGMIndex();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( bgm_id, () =>
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( backBGMIndex, 30 );
		});
		
		_isPlayingDiverBgm = true;
	}
	
	
	/// <summary>
	/// Hides the lock objects.
	/// </summary>
	public void hideLock()
	{
		_objLock.SetActive(false);
		_objUnlock.SetActive(false);
	}
	
	/// <summary>
	/// Sets the diver's lock.
	/// </summary>
	public void setLock()
	{
		// Flips the lock, writes the new state to the save entry and the list item, and then
		// redraws the lock icons.
		_dProfile.isLock = !_dProfile.isLock;
		SaveData.DiverInfo info = SaveData.GetDiverInfoDiverInventoryId( _dProfile.diver_inventoryid );
		info.bLock = _dProfile.isLock;
		
		PresetDiverData item = Menu.MenuSubRoot.DiverScrollView.GetItemWithInventoryID( _dProfile.diver_inventoryid );
		item.isLock = _dProfile.isLock;
		
		
		setDiverLock(_dProfile.isLock);
	}
	
	
	/// <summary>
	/// Raises the button powerup event.
	/// </summary>
	public void onButtonPowerup()
	{
		// The inventory id is converted to a save index for the power-up screen, together with the
		// menu to return to, before this popup closes and the menu changes.
		MenuPowerUpRoot.BaseDiverIndex = SaveData.DiverInventoryIDToIndex ( _dProfile.diver_inventoryid );
		MenuPowerUpRoot.BaseDiverIndexPrevMenu = _backMenuID;
		Menu.MenuSubRoot.ClosePopup ();
		Menu.MenuSubRoot.ChangeMenu(Consts.MENU.MENU_UNIT_POWERUP_SELECT_MATERIAL, false, Consts.MENU.MENU_UNIT, null );
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
	
	/// <summary>
	/// Raises the button evolve event.
	/// </summary>
	public void onButtonEvolve()
	{
		// Sets up the evolve screen the same way as onButtonPowerup.
		MenuEvolveRoot.BaseDiverIndex = SaveData.DiverInventoryIDToIndex ( _dProfile.diver_inventoryid );
		MenuEvolveRoot.BaseDiverIndexPrevMenu = _backMenuID;
		Menu.MenuSubRoot.ClosePopup ();
		Menu.MenuSubRoot.ChangeMenu(Consts.MENU.MENU_UNIT_EVOLVE_SELECT_MATERIAL, false, Consts.MENU.MENU_UNIT, null );
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
	
	/// <summary>
	/// Raises the button promote count reset event.
	/// </summary>
	public void onButtonPromoteCountReset()
	{
		// Side scrolling is turned off while the confirm dialog is open; the Yes and No paths turn
		// it back on.
		GameObject.Find("menu_sub_root/scroll_side").GetComponent<DiverProfileScroller>().DisableScroll();
		MenuUtil.Active(gameObject, "pos/common_popup_2btn_small", true);
		MenuUtil.SetBool(_promoteDialog, null, "switch", true);
		
		// The dialog text is formatted with the reset cost from the profile.
		MenuUtil.LabelText(gameObject, "pos/common_popup_2btn_small/pos/txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "diver_param_reset_txt"), _dProfile.param_promote_reset_count), false);

		ButtonObject btnButton = gameObject.transform.Find("pos/common_popup_2btn_small/pos/btn_yes").GetComponent<ButtonObject>();
		if (null != btnButton)
		{
			btnButton.callBack = (_, __) =>
			{
				// Gift and bought points are added together before comparing with the cost, e.g. 3
				// + 2 = 5 covers a cost of 5, while 4 leads to the not-enough-points dialog.
				if( (SaveData.Data.GiftPoint + SaveData.Data.BuyPoint) >= _dProfile.param_promote_reset_count)
				{
					GameObject.Find("menu_sub_root/scroll_side").GetComponent<DiverProfileScroller>().EnableScroll();
					StartCoroutine(resetParamPromoteCount());
				}
				else
				{
					StartCoroutine(notEnoughPoint());
				}
			};
		}
		
		btnButton = gameObject.transform.Find("pos/common_popup_2btn_small/pos/btn_no").GetComponent<ButtonObject>();
		if (null != btnButton)
		{
			btnButton.callBack += (_, __) =>
			{
				GameObject.Find("menu_sub_root/scroll_side").GetComponent<DiverProfileScroller>().EnableScroll();
				MenuUtil.SetBool(_promoteDialog, null, "switch", false);
			};
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
	
	/// <summary>
	/// Closes the popup.
	/// </summary>
	public void closePopup()
	{
		// Voice stops and BGM is restored first, so whatever the callback opens next starts with
		// the previous audio.
		SingletonMonoBehaviour<SoundManager>.Instance.StopVoice();
		resetBGM();
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		
		if (callBack != null)
		{
			// When a callBack is set, closing is left to it, with callBackParam as the second
			// argument.
			callBack(0, callBackParam);
		}
		else
		{
			// コールバックがない場合はポップアップを閉じる
			Menu.MenuSubRoot.ClosePopup();
		}
	}
	
	/// <summary>
	/// Raises the button yes event.
	/// </summary>
	public void onButtonYes()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.StopVoice();
		// Replays whatever index SoundManager reports as playing, instead of calling resetBGM, so
		// _isPlayingDiverBgm and backBGMIndex are left as they were.
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( SingletonMonoBehaviour<SoundManager>.Instance.GetPlayingBGMIndex (), 30 );
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		
		if (callBack != null)
		{
			callBack(0, 1);
		}
	}
	
	/// <summary>
	/// Raises the button cancel event.
	/// </summary>
	public void onButtonCancel()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.StopVoice();
		resetBGM();
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		
		if (callBack != null)
		{
			callBack(0, 0);
		}
		else
		{
			// コールバックがない場合はポップアップを閉じる
			Menu.MenuSubRoot.ClosePopup();
		}
	}
	
	/// <summary>
	/// Selects the callback.
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	public void selectCallback(int idx, int param)
	{
		// Param 0 is the cancel path and param 1 the yes path; any other value does nothing when a
		// callback is set.
		if (param == 0)
		{
			// Cancel
			if (callBack != null)
			{
				// Voice is reset only when the sub-menu root exists and no menu change is in
				// progress.
				if ( null != Menu.MenuSubRoot  && !Menu.MenuSubRoot.IsMoveMenu () )
				{
					SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
				}
				resetBGM();
				callBack(idx, callBackParam);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}
		}
		else if (param == 1)
		{
			// Yes
			if (callBack != null)
			{
				// Yes sends callBackParam negated, e.g. 4 arrives as -4, while cancel sends it as
				// 4.
				callBack(idx, -callBackParam);
			}
		}

		// 2014/11/18 コールバックがない場合は基底の処理を行う
		if (callBack == null)
		{
			// With no callBack, the index is forwarded to EventManager.Touch whatever param was.
			SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
		}
	}
	
	/// <summary>
	/// Callbacks the select item.
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	public void callBackSelectItem(int idx, int param)
	{
		// 選択中のアイテムの矢印を消す
		_odItemList.Values.ToList().ForEach(x =>
		{
			x.setArrows(false);
		});

		_odItemList[param].setArrows(true);

		var dict = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;

		var skill_id = _dProfile.overDiveSkill[param].skill_id;

		// A skill id missing from the dictionary stops here, after the arrows have moved; the
		// labels keep their earlier text.
		if (!dict.ContainsKey(skill_id))
		{
			return;
		}

		if (!string.IsNullOrEmpty(dict[skill_id].skill_name))
		{
			_odSkillTitle.text = dict[skill_id].skill_name;
		}

		_odSkillLeft.gameObject.SetActive(true);
		// The unlock requirement is formatted first and then shown only while the current overdive
		// is lower, e.g. a label of "+3" against release_od 5 shows it, and 5 against 5 hides it.
		_odSkillLeft.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "profile_od_left"),
		                                  (_dProfile.overDiveSkill[param].release_od));
		_odSkillLeft.gameObject.SetActive((int.Parse(_curOverDive.text) < _dProfile.overDiveSkill[param].release_od));

		if (!string.IsNullOrEmpty(dict[skill_id].skill_description))
		{
			// The description label is filled only when the skill has a non-empty description;
			// otherwise it keeps its earlier text.
			_odSkillDesc.text = dict[skill_id].ToString(0);
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
	
	/// <summary>
	/// closeup the diver.
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	private void DiverCloseup(int idx, int param)
	{
		// The closeup opens only while the mask is hidden and closeups are allowed; side scrolling
		// is turned off when the scroller object is found.
		if (!_diverMaskObj.activeSelf && diverCloseup)
		{
			GameObject obj = GameObject.Find("menu_sub_root/scroll_side");
			
			if (null != obj)
			{
				obj.GetComponent<DiverProfileScroller>().DisableScroll();
			}
			_diverPopupObj.SetActive(true);
			
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
	}
	/// <summary>
	/// Hides the sound.
	/// </summary>
	public void hideSound()
	{
		// Hides both sound buttons regardless of what setDiverSound decided.
		_objVoice.SetActive(false);
		_objBGM.SetActive(false);
	}
	
	/// <summary>
	/// Shows the new.
	/// </summary>
	public void showNew()
	{
		_newObj.SetActive(true);
	}
	
	/// <summary>
	/// 進化後のプロフィールを表示する
	/// </summary>
	public void SetAfterEvolveProfile()
	{
		// Clears the pending message first so Update does not put the old profile text back.
		profileMessage = null;
		_pfInfo.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "profile_text_after_evolve");
		_pfInfoTitle.gameObject.SetActive ( false );
	}
	
	/// <summary>
	/// Hides the diver comment.
	/// </summary>
	public void hideDiverComment()
	{
		_diverMessage.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Shows the skill inherit.
	/// </summary>
	public void showSkillInherit()
	{
		_inheritObj.SetActive(true);
	}
	
	/// <summary>
	/// Shows the diver mask.
	/// </summary>
	public void showDiverMask()
	{
		_diverMaskObj.SetActive(true);
	}
	
	/// <summary>
	/// Sets the one button mode.
	/// </summary>
	public void setOneButton()
	{
		// One-button mode swaps the cancel button and profile object for a single close button
		// that goes through selectCallback's cancel path.
		_btnCancel.gameObject.SetActive(false);
		_profileObj.SetActive(false);
		_oneBtnObj.SetActive(true);
		
		_btnClose.callBack = selectCallback;
		_btnClose.callBackParam = 0;
		_btnClose.enableBack();
	}
	
	/// <summary>
	/// Sets the two buttons mode.
	/// </summary>
	public void setTwoButtons()
	{
		// In two-button mode, No sends 0 (cancel) and Yes sends 1 (yes) to selectCallback; only No
		// also gets enableBack.
		_btnCancel.gameObject.SetActive(false);
		_profileObj.SetActive(false);
		_twoBtnObj.SetActive(true);
		
		_btnNo.callBack = selectCallback;
		_btnNo.callBackParam = 0;
		_btnNo.enableBack();
		
		_btnYes.callBack = selectCallback;
		_btnYes.callBackParam = 1;
	}
	
	/// <summary>
	/// Clicks the character popup close.
	/// </summary>
	public void onCharacterPopupClose()
	{
		// Undoes DiverCloseup: scrolling is turned back on if the scroller is found, and the popup
		// is hidden.
		GameObject obj = GameObject.Find("menu_sub_root/scroll_side");
		
		if (null != obj)
		{
			obj.GetComponent<DiverProfileScroller>().EnableScroll();
		}

		_diverPopupObj.SetActive(false);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}
	
	/// <summary>
	/// Resets the BGM.
	/// </summary>
	public void resetBGM()
	{
		// Does nothing unless playBGM started a diver track. It restores the saved index with 10
		// and clears both fields, so later calls do nothing until playBGM runs again.
		if (_isPlayingDiverBgm)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( backBGMIndex, 10 );
			backBGMIndex = 0;
			_isPlayingDiverBgm = false;
		}
	}
	/// <summary>
	/// ダイバープロフィールの立ち絵をタップした際の挙動
	/// </summary>
	public void DontUseDiverCloseup()
	{
		diverCloseup = false;
	}
	
	/// <summary>
	/// Resets the param promote count.
	/// </summary>
	/// <returns>The param promote count.</returns>
	private IEnumerator resetParamPromoteCount()
	{
		// The footer is hidden and the connecting indicator shown while the reset request runs;
		// the coroutine checks IsBusy once per frame until the client is free.
		Menu.Instance.ActiveFooter(false);
		MenuUtil.Active(gameObject, "pos/connect_root", true);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_PARAMETER_RESET, _dProfile.diver_inventoryid);

		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			yield return null;
		}

		// After the request, the reset dialog and indicator are hidden, and an OK popup is shown
		// whose button brings the footer back and closes this window.
		MenuUtil.SetBool(_promoteDialog, null, "switch", false);
		MenuUtil.Active(gameObject, "pos/connect_root", false);

		MenuUtil.SetBool(gameObject, "pos/common_popup_okbtn_small", "switch", true);

		ButtonObject btnButton = gameObject.transform.Find("pos/common_popup_okbtn_small/pos/btn_yes").GetComponent<ButtonObject>();
		if (null != btnButton)
		{
			btnButton.callBack = (_, __) =>
			{
				MenuUtil.SetBool(gameObject, "pos/common_popup_okbtn_small", "switch", false);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				Menu.Instance.ActiveFooter(true);
				closePopup();
			};
		}
	}
	
	/// <summary>
	///　回数リセットのポイントが足りないことの表示
	/// </summary>
	/// <returns>The param promote count.</returns>
	private IEnumerator notEnoughPoint()
	{
		// Closes the reset dialog, waits briefly, rewrites its text to the not-enough-points
		// message with the same cost, and opens it again.
		MenuUtil.SetBool(_promoteDialog, null, "switch", false);
		yield return new WaitForSeconds(0.01f);
		
		MenuUtil.LabelText(gameObject, "pos/common_popup_2btn_small/pos/txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "diver_param_reset_no_point"), _dProfile.param_promote_reset_count), false);
		
		MenuUtil.SetBool(_promoteDialog, null, "switch", true);

		ButtonObject btnButton = gameObject.transform.Find("pos/common_popup_2btn_small/pos/btn_yes").GetComponent<ButtonObject>();
		if (null != btnButton)
		{
			// Yes now leads to the shop. Both callbacks are replaced with =, so the Yes handler
			// from onButtonPromoteCountReset no longer runs.
			btnButton.callBack = (_, __) =>
			{
				GameObject.Find("menu_sub_root/scroll_side").GetComponent<DiverProfileScroller>().EnableScroll();
				StartCoroutine(goToShop());
			};
		}
		
		btnButton = gameObject.transform.Find("pos/common_popup_2btn_small/pos/btn_no").GetComponent<ButtonObject>();
		if (null != btnButton)
		{
			btnButton.callBack = (_, __) =>
			{
				GameObject.Find("menu_sub_root/scroll_side").GetComponent<DiverProfileScroller>().EnableScroll();
				MenuUtil.SetBool(_promoteDialog, null, "switch", false);
			};
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		
		yield return null;
	}
	
	private IEnumerator goToShop()
	{
		// The dialog closes 0.2 seconds before this popup and the menu switch to the shop, after
		// which the shop's bShopDCMode flag is set.
		MenuUtil.SetBool(_promoteDialog, null, "switch", false);
		yield return new WaitForSeconds(0.2f);
		
		Menu.MenuSubRoot.ClosePopup ();
		Menu.MenuSubRoot.ChangeMenu(Consts.MENU.MENU_SHOP, false, Consts.MENU.MENU_UNIT, null );
		Menu.Instance.bShopDCMode = true;
		yield return null;
	}
	
	#endregion
}
