/*
 * Builds a menu icon from several kinds of reward and item records: background, texture and frame,
 * plus rarity and attribute sprites for divers. Each initItemWith method maps its record's
 * category to setItem, setDiver, setCSItem or the mail icon. The private enums tie numeric values
 * to sprite or image names read through GetAlias. Textures load through GameResourceManager and
 * are assigned in its callback, so an image can appear after the call returns. Awake hides the
 * diver, sub-attribute and new markers and installs empty button handlers, so each setter only
 * turns on what it needs.
 */
using UnityEngine;
using System.Collections.Generic;
using Constant;
using ServerClientAPI;

/// <summary>
/// アイコン構築クラス
/// </summary>
public class SimpleItemForMenu : MonoBehaviour
{
	/// <summary>
	/// アイコン背景
	/// </summary>
	private enum ATTR_BG : int
	{
		/// <summary>
		/// NONE and the colour values share their numbers with ATTR_ICON and FRAME_ATTR, so
		/// setDiver casts one attribution number into all three; BG_GREEN is used by setItem and
		/// the mail icon.
		/// </summary>
		[AliasAttribute("white_mat")]
		NONE = -1,

		[AliasAttribute("party_faceicon_frame_w")]
		WHITE = 0,
		[AliasAttribute("party_faceicon_frame_r")]
		RED = 1,
		[AliasAttribute("party_faceicon_frame_b")]
		BLUE = 2,
		[AliasAttribute("party_faceicon_frame_g")]
		GREEN = 3,
		[AliasAttribute("party_faceicon_frame_p")]
		PURPLE = 4,

		[AliasAttribute("icon_bg_00")]
		BG_GREEN = 10,
		[AliasAttribute("icon_bg_01")]
		BG_BLUE = 11,
	};

	/// <summary>
	/// アイコン属性アイコン
	/// /// </summary>
	private enum ATTR_ICON : int
	{
		/// <summary>
		/// Values count up from WHITE = 0, so attribution 2 selects BLUE.
		/// </summary>
		[AliasAttribute("atb_deco")]
		NONE = -1,

		[AliasAttribute("atb_icon_128_w")]
		WHITE = 0,
		[AliasAttribute("atb_icon_128_r")]
		RED,
		[AliasAttribute("atb_icon_128_b")]
		BLUE,
		[AliasAttribute("atb_icon_128_g")]
		GREEN,
		[AliasAttribute("atb_icon_128_p")]
		PURPLE,
	};

	/// <summary>
	/// アイコンフレーム色
	/// </summary>
	private enum FRAME_ATTR : int
	{
		/// <summary>
		/// NOITEM, GOLD and SILVER lie outside the -1 to 4 attribution range, so no attribution
		/// cast reaches them; setItem, setCSItem and the mail icon use them directly.
		/// </summary>
		[AliasAttribute("atb_frame_x")]
		NONE = -1,

		[AliasAttribute("atb_frame_w")]
		WHITE = 0,
		[AliasAttribute("atb_frame_r")]
		RED,
		[AliasAttribute("atb_frame_b")]
		BLUE,
		[AliasAttribute("atb_frame_g")]
		GREEN,
		[AliasAttribute("atb_frame_p")]
		PURPLE,

		[AliasAttribute("party_faceicon_frame_nm")]
		NOITEM = 10,

		[AliasAttribute("icon_frame_gold")]
		GOLD = 11,
		[AliasAttribute("icon_frame_silver")]
		SILVER = 12
	};

	/// <summary>
	/// アイコノレアリティ
	/// </summary>
	private enum FRAME_RARE : int
	{
		/// <summary>
		/// Indexed by a diver's rarity number; several rarities share a sprite, for example NONE,
		/// NORMAL and COMMON all use the same frame.
		/// </summary>
		[AliasAttribute("party_faceicon_frame_nm")]
		NONE = -1,

		[AliasAttribute("party_faceicon_frame_nm")]
		NORMAL = 0,
		[AliasAttribute("party_faceicon_frame_nm")]
		COMMON,
		[AliasAttribute("party_faceicon_frame_re")]
		UNCOMMON,
		[AliasAttribute("party_faceicon_frame_sr")]
		RARE,
		[AliasAttribute("party_faceicon_frame_sr")]
		SUPER_RARE,
		[AliasAttribute("party_faceicon_frame_ur")]
		ULTRA_RARE,
		[AliasAttribute("party_faceicon_frame_lr")]
		LEGEND_RARE,
	};

	/// <summary>
	/// アイテムIDと画像名対応
	/// </summary>
	private enum ITEM_ID : int
	{
		/// <summary>
		/// The enum value is the item ID and the alias is the image number setItem inserts into
		/// _iconItem. Values are not in ID order; GACHA_TICKET is 1002 while DRINK_MAX is 1001.
		/// </summary>
		[AliasAttribute("0000")]
		NOT_YET = 0,		// 未取得

		[AliasAttribute("0001")]
		GEM,				// ダイブジェム
		[AliasAttribute("0002")]
		COIN,				// ダイブコイン
		[AliasAttribute("0003")]
		DIVER_POINT,		// ダイバーポイント
		[AliasAttribute("0004")]
		DIVER_CARD,			// ダイバーカード
		[AliasAttribute("0005")]
		GACHA_TICKET = 1002,// ガチャチケット
		[AliasAttribute("0006")]
		DRINK_MAX = 1001,	// エナドリ(max)
		[AliasAttribute("0007")]
		DRINK_HALF = 1005,	// エナドリ(半分)
		[AliasAttribute("0008")]
		EXTEND = 1003,		// ライフライン延長
		[AliasAttribute("0008")]
		EXTEND_100 = 1008,	// 距離延長(100m)
		[AliasAttribute("0009")]
		TICKET_CONTINUE = 1004,// ライフライン延長チケット
		[AliasAttribute("0010")]
		STAGE_KEY = 10,		// ダンジョンカギ
		[AliasAttribute("0011")]
		SKILL_ONE = 1006,	// スキル回数増チケット
		[AliasAttribute("0012")]
		SKILL_ALL = 1007,	// スキル回数全回復チケット
		[AliasAttribute("0013")]
		CUSTOM_SKILL = 6,	// カスタム スキルカード
		[AliasAttribute("0014")]
		DREAM_PIECE = 1009,	// ドリームピースチケット

		[AliasAttribute("0100")]
		KEY_A = 2001,		// AJ鍵
		[AliasAttribute("0101")]
		KEY_B = 2009,
		[AliasAttribute("0102")]
		KEY_C = 2008,
		[AliasAttribute("0103")]
		KEY_D = 2004,
		[AliasAttribute("0104")]
		KEY_E = 2005,
		[AliasAttribute("0105")]
		KEY_F = 2006,
		[AliasAttribute("0106")]
		KEY_G = 2007,
		[AliasAttribute("0107")]
		KEY_H = 2003,
		[AliasAttribute("0108")]
		KEY_I = 2002,
		[AliasAttribute("0109")]
		KEY_J = 2010,
		[AliasAttribute("0110")]
		KEY_K = 2011,

		[AliasAttribute("0200")]
		TICKET_A = 3001,	// AJチケット
		[AliasAttribute("0201")]
		TICKET_B = 3002,
		[AliasAttribute("0202")]
		TICKET_C = 3003,
		[AliasAttribute("0203")]
		TICKET_D = 3004,
		[AliasAttribute("0204")]
		TICKET_E = 3005,
		[AliasAttribute("0205")]
		TICKET_F = 3006,
		[AliasAttribute("0206")]
		TICKET_G = 3007,
	};

	//----------------------------------------------
	// const
	//----------------------------------------------
	private const string _iconItem = "chI_{0:D4}";	// アイテムアイコン
	/// <summary>
	/// Padded to four digits by D4, so image_id 12 becomes chF_0012.
	/// </summary>
	private const string _iconDiver = "chF_{0:D4}";	// ダイバーアイコン
	/// <summary>
	/// Fixed name with no number, loaded as it stands by SetDirectMessageIcon.
	/// </summary>
	private const string _iconMail = "chI_mail";	// メールアイコン

	//----------------------------------------------
	// Serialize
	//----------------------------------------------
	[Header("[Base] - bg / frame / icon")]
	[SerializeField]
	private Transform _transform;
	[SerializeField]
	private UISprite _background;
	[SerializeField]
	private UITexture _icon;
	[SerializeField]
	private UISprite _frame;
	
	[Header("[Diver] - attr / frame")]
	[SerializeField]
	private GameObject _diverObject;
	[SerializeField]
	private UISprite _frameRare;
	[SerializeField]
	private UISprite _attrMain;
	[SerializeField]
	private UISprite _attrSub;
	
	[Header("[Add on] - new")]
	[SerializeField]
	private GameObject _new;

	[Header("[Public]")]
	public ButtonObject m_button;

    //----------------------------------------------
    // member val
    //----------------------------------------------
    /// <summary>
    /// ゴールドフレームのアイテムリスト
    /// </summary>
	List<int> _gold_frame = new List<int>() { (int)ITEM_ID.GEM, (int)ITEM_ID.DRINK_MAX, (int)ITEM_ID.DRINK_HALF, 
                                                   (int)ITEM_ID.SKILL_ONE, (int)ITEM_ID.SKILL_ALL };

	//----------------------------------------------
	// unity function
	//----------------------------------------------
	void Awake()
	{
		// These markers start hidden; within this class only setDiver and SetNewIcon turn them on.
		_diverObject.SetActive(false);
		_attrSub.gameObject.SetActive(false);
		_new.SetActive(false);
        // Empty handlers mean a tap does nothing until a caller assigns its own.
        m_button.callBack = (i, p) => { };
        m_button.callBackTap = (i, p) => { };
	}

	//----------------------------------------------
	// main function
	//----------------------------------------------
    /// <summary>
    /// プレゼント情報から初期化
    /// </summary>
    /// <param name="info">プレゼント情報</param>
    public void initItemWithPresentInfo(ServerClientAPI.ResponseData.PresentBoxList info)
    {
		// GEM, COIN and GACHA_POINT pass the category value itself as the item ID, so it chooses
		// the frame, and also the image when item_icon is 0. The default case uses item_id, and
		// NONE changes nothing.
		switch (info.GetPresentCategory())
		{
		case PresentBox.PresentCategory.NONE:
			break;
		case PresentBox.PresentCategory.GEM:
		case PresentBox.PresentCategory.COIN:
        case PresentBox.PresentCategory.GACHA_POINT:
			setItem(info.item_category, info.item_icon);
			break;
		case PresentBox.PresentCategory.DIVER:
			setDiver(info.item_id);
			break;
		case PresentBox.PresentCategory.CUSTOM_SKILL:
			setCSItem(info.item_id);
			break;
        case PresentBox.PresentCategory.MAIL:
            SetDirectMessageIcon();
            break;
		default:
            setItem(info.item_id, info.item_icon);
			break;
		}
    }

    /// <summary>
    /// アイテムIDから初期化
    /// </summary>
    /// <param name="itemid">アイテムID</param>
    public void initItemWithItemID(int itemid)
    {
        setItem(itemid);
    }

    /// <summary>
    /// 報酬情報から初期化
    /// </summary>
    /// <param name="info">交換アイテム情報</param>
    public void initItemWithExchangeItemInfo(ExchangeItemInfo info)
    {
        // Diver cards and custom skills both take their ID from diverID in this record.
        switch ((ITEM_CATRGOTY)info.itemType)
        {
		case ITEM_CATRGOTY.NONE:
			break;
		case ITEM_CATRGOTY.GEM:
		case ITEM_CATRGOTY.COIN:
		case ITEM_CATRGOTY.DIVER_POINT:
			setItem(info.itemType, info.itemIcon);
			break;
		case ITEM_CATRGOTY.DIVER_CARD:
			setDiver(info.diverID);
			break;
		case ITEM_CATRGOTY.CUSTOM_SKILL:
			setCSItem(info.diverID);
			break;
		default:
			setItem(info.itemID, info.itemIcon);
			break;
        }
    }

    /// <summary>
    /// フレンド機能用報酬情報から初期化
    /// </summary>
    /// <param name="info">交換アイテム情報</param>
    public void initItemWithRewardInfo(MenuFriendRoot.RewardItem info)
    {
		// Same mapping as the exchange version, reading the friend reward fields.
		switch ((ITEM_CATRGOTY)info.item_category)
		{
		case ITEM_CATRGOTY.NONE:
			break;
		case ITEM_CATRGOTY.GEM:
		case ITEM_CATRGOTY.COIN:
		case ITEM_CATRGOTY.DIVER_POINT:
			setItem(info.item_category, info.item_icon);
			break;
		case ITEM_CATRGOTY.DIVER_CARD:
			setDiver(info.item_id);
			break;
		case ITEM_CATRGOTY.CUSTOM_SKILL:
			setCSItem(info.item_id);
			break;
		default:
			setItem(info.item_id, info.item_icon);
			break;
		}
    }

    /// <summary>
    /// ログイン報酬情報から初期化
    /// </summary>
    /// <param name="prize">報酬情報</param>
    public void initItemWithRankingRewardInfo(SCAPI_Login._prizeData info)
    {
		// Diver cards read the ID from the nested diver_info record rather than from
		// reward_item_id.
		switch ((ITEM_CATRGOTY)info.reward_category)
		{
		case ITEM_CATRGOTY.NONE:
			break;
		case ITEM_CATRGOTY.GEM:
		case ITEM_CATRGOTY.COIN:
		case ITEM_CATRGOTY.DIVER_POINT:
			setItem(info.reward_category, info.reward_item_icon);
			break;
		case ITEM_CATRGOTY.DIVER_CARD:
			setDiver(info.diver_info.id);
			break;
		case ITEM_CATRGOTY.CUSTOM_SKILL:
			setCSItem(info.reward_item_id);
			break;
		default:
			setItem(info.reward_item_id, info.reward_item_icon);
			break;
		}
    }

    /// <summary>
    /// 汎用アイテム表示
    /// </summary>
    /// <param name="sid">画像表示するアイテムID</param>
    /// <param name="icon">画像表示するアイコン番号</param>
    public void setItem(int sid, int icon = 0)
    {
		// 背景色
        _background.spriteName = ATTR_BG.BG_GREEN.GetAlias();

		// "icon"を優先。設定がなければ"アイテムID"を使用する。
		string iconName = null;
		// A positive icon wins and is padded by D4, so icon 5 gives chI_0005. Otherwise the
		// ITEM_ID alias for sid is used; the alias is a string, so D4 has no effect and sid 1
		// gives chI_0001. With neither positive, the NOT_YET image is chosen.
		if(0 < icon)
		{
			iconName = string.Format(_iconItem, icon);
		}
		else if(0 < sid)
		{
			iconName = string.Format(_iconItem, ((ITEM_ID)sid).GetAlias());
		}
		else
		{
			iconName = string.Format(_iconItem, ITEM_ID.NOT_YET.GetAlias());
		}

        // アイテムアイコン
        _icon.name = sid.ToString();
        setItemIcon(iconName);
		// フレーム色
         _frame.spriteName = (_gold_frame.Contains(sid)) ?
			FRAME_ATTR.GOLD.GetAlias() : FRAME_ATTR.SILVER.GetAlias();
    }

    /// <summary>
    /// アイテム画像反映共通処理
    /// </summary>
    /// <param name="name">画像名</param>
    private void setItemIcon(string name)
    {
        // The texture is assigned only when the load callback runs, which can be after this method
        // returns.
        GameResourceManager.Instance.LoadTexture(name, () =>
        {
            _icon.mainTexture = GameResourceManager.Instance.Texture(name);
        });
    }

    /// <summary>
    /// ダイバー画像構築
    /// </summary>
    /// <param name="sid">ダイバーID</param>
    public void setDiver(int sid)
    {
		// master_data参照用IDから対象データ取得
		DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[sid];
		
		// 背景色
		_background.spriteName = ((ATTR_BG)data.attribution).GetAlias();
		// An attribution of -1 maps every enum to its NONE entry; the background is also tinted
		// grey and the main attribute icon is hidden further down.
		if(-1 == data.attribution)
		{
			_background.color = Color.gray;
		}
		// アイコンをサーバから取得した物に変更
		setDiverIcon(data.image_id);
		
		// フレーム色
		_frame.spriteName = ((FRAME_ATTR)data.attribution).GetAlias();
		// ダイバーフレームON
		_diverObject.SetActive(true);
		// レアリティフレーム色
		_frameRare.spriteName = ((FRAME_RARE)data.rarity).GetAlias();
		// 属性アイコン
		_attrMain.spriteName = ((ATTR_ICON)data.attribution).GetAlias();
		if(-1 == data.attribution)
		{
			_attrMain.gameObject.SetActive(false);
		}
		// 追加属性アイコンON
		if(0 <= data.attribution_sub)
		{
			// A negative attribution_sub leaves the sub icon in its current state, hidden after
			// Awake.
			_attrSub.gameObject.SetActive(true);
			_attrSub.spriteName = ((ATTR_ICON)data.attribution_sub).GetAlias();
		}
    }

    /// <summary>
    /// アイコン画像構築
    /// </summary>
    private void setDiverIcon(int did)
    {
        // Non-positive image IDs load nothing and keep the current texture.
        if (0 < did)
        {
            string name = string.Format(_iconDiver, did);
            GameResourceManager.Instance.LoadTexture(name, () =>
            {
				// The load can finish after this object is destroyed; Unity's null comparison is
				// true for a destroyed component, so the assignment is skipped then.
				if(null != _icon)
				{
                	_icon.mainTexture = GameResourceManager.Instance.Texture(name);
				}
            });
        }
    }

    /// <summary>
    /// カスタムスキル画像構築
    /// </summary>
    /// <param name="sid">スキルID</param>
    public void setCSItem(int sid)
    {
		// フレーム色
		_frame.spriteName = FRAME_ATTR.NOITEM.GetAlias();

        // 画像構築
        SetCSIcon(sid);
        // Keeps the diver frame off, even if an earlier setDiver call on this icon turned it on.
        _diverObject.SetActive(false);
    }

    /// <summary>
    /// カスタムスキルアイコン画像構築（ダイバースキル/報酬もここから受け取る）
    /// </summary>
    /// <param name="sid">skill_id</param>
    private void SetCSIcon(int sid)
    {
        Dictionary<int, OverDiveSkillData> dic = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
        // Unknown skill IDs load nothing and keep the current texture; the frame was already set
        // by setCSItem.
        if (dic.ContainsKey(sid))
        {
            GameResourceManager.Instance.LoadTexture
            (
                dic[sid].skill_icon,
                () =>
                {
                    if(null != _icon)
                    {
                        _icon.mainTexture = GameResourceManager.Instance.Texture
                        (dic[sid].skill_icon);
                    }
                }
            );
        }
    }

    /// <summary>
    /// メッセージアイコン構築
    /// </summary>
    private void SetDirectMessageIcon()
    {
        // 背景色
        _background.spriteName = ATTR_BG.BG_GREEN.GetAlias();

        // アイテムアイコン
        setItemIcon(_iconMail);
        // フレーム色
        _frame.spriteName = FRAME_ATTR.GOLD.GetAlias();
    }

    /// <summary>
    /// New
    /// </summary>
    public void SetNewIcon(bool b)
    {
        // Awake hides the marker; after that only this method changes it.
        _new.SetActive(b);
    }
}
