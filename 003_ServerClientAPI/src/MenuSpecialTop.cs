/*
 * Drives the special-stage top menu from SCAPI_EventStageEntrance.Data. Start picks the first
 * entrance banner as the recommendation, falling back to the weekly stage info when there is none.
 * It then adds weekly bonus badges and shows the banner, buff icon and period text. It also lights
 * the new-content mark for each quest category and finds the MenuSpecialRoot used for navigation.
 * Each SpecialQuestEffect is indexed by a QuestType constant and spawns badge prefabs under its
 * parent. The button handlers either open a category list through MenuSpecialRoot or jump straight
 * to the recommended quest, and most of them ignore taps while the server client is busy.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// 特設ステージトップ
/// </summary>
[System.Serializable]
public class SpecialQuestEffect
{
	[SerializeField]GameObject m_parent;
	[SerializeField]GameObject m_exclamationPoint;
	[SerializeField]UIGrid m_grid;
	
	public void ExclamationPointActive()
	{
		m_exclamationPoint.SetActive( true );
	}
	
	public void SetGridPosition()
	{
		m_grid.Reposition();
	}
	
	/// <summary>
	/// Instantiates the target prefab under m_parent, so the prefab must carry
	/// SpecialQuestEffectArrow. isMiddle true shows the middle arrow, and false shows the big one.
	/// </summary>
	public void CreateQuestArrow( GameObject target, bool isMiddle )
	{
		GameObject obj = NGUITools.AddChild( m_parent, target );
		SpecialQuestEffectArrow arrow = obj.GetComponent<SpecialQuestEffectArrow>();
		if( isMiddle ) arrow.SetMiddle();
		else arrow.SetBig();
	}
	
	/// <summary>
	/// The prefab must carry SpecialQuestEffectValue, which receives the badge text.
	/// </summary>
	public void CreateQuestValue( GameObject target, string text )
	{
		GameObject obj = NGUITools.AddChild( m_parent, target );
		SpecialQuestEffectValue value = obj.GetComponent<SpecialQuestEffectValue>();
		value.SetValueText( text );
	}
	
}

public class MenuSpecialTop : MonoBehaviour
{
	/// <summary>
	/// One entry per QuestType constant, 0 to 4. Start indexes up to CHALLENGE, so the array must
	/// hold at least five effects.
	/// </summary>
	[SerializeField] SpecialQuestEffect[] m_questEffects = new SpecialQuestEffect[]
	{
		new SpecialQuestEffect(),
		new SpecialQuestEffect(),
		new SpecialQuestEffect(),
		new SpecialQuestEffect(),
		new SpecialQuestEffect()
	};
	
	private class QuestType
	{
		public const int TERM = 0;
		public const int KEY = 1;
		public const int WEEK = 2;
		public const int SUBSTORY = 3;
		public const int CHALLENGE = 4;
	}
	
	/// <summary>
	/// The member names double as sprite names through ToString in SetBuffIcon. Their order fixes
	/// the values 0 to 5 that getBuffType returns, so renaming or reordering changes which sprite
	/// is shown.
	/// </summary>
	private enum BUFF_ICON
	{
		nobuf,
		ap01,
		ap02,
		drop,
		apdrop01,
		apdrop02
	}
	
	[SerializeField]Transform m_transform;
	[SerializeField] UILabel m_message;
	[SerializeField] UILabel m_periodLabel;
	[SerializeField] GameObject m_eventCoin;
	[SerializeField] GameObject m_eventAp;
	[SerializeField] GameObject m_eventExp;
	[SerializeField] GameObject m_eventDrop;
	[SerializeField] GameObject m_eventBox;
	[SerializeField] UICompositeToggle m_substoryToggle;
	[SerializeField] UICompositeToggle m_challengeToggle;
	[SerializeField] UISprite m_buffIcon;
	private MenuSpecialRoot m_special;
	private MessageData m_messages;
	private SCAPI_EventStageEntrance._STAGE_ENTRANCE_BANNER_LIST m_recommend;
	/// <summary>
	/// Once at least this many days remain before the end time, the period label shows the "remain
	/// now" message instead of an end date.
	/// </summary>
	private const int _remainingDays = 90;
	
	private long m_masterCheckTime;
	
	private bool m_isRunning = true;
	
	/// <summary>
	/// Cleared when the entrance data is unusable, or when there is no banner and no weekly stage
	/// with a positive id. It gates the weekly badges, the banner, QuestToRecommend and
	/// QuestToWeek.
	/// </summary>
	private bool m_isRecommend = true;
	
	private void Start()
	{
		// Without data or with RESULT other than 1, all setup is skipped, including the
		// MessageData and MenuSpecialRoot lookups.
		if( SCAPI_EventStageEntrance.Data == null || SCAPI_EventStageEntrance.Data.RESULT != 1 )
		{
			m_isRunning = false;
			m_isRecommend = false;
			return;
		}
		
		m_messages = SingletonMonoBehaviour<MessageData>.Instance;
		
		// おすすめのバナー
		if( 0 < SCAPI_EventStageEntrance.Data.STAGE_ENTRANCE_BANNER_LIST.Count )
		{
			// Only the first banner in the list is ever used as the recommendation.
			m_recommend = SCAPI_EventStageEntrance.Data.STAGE_ENTRANCE_BANNER_LIST[0];
		}
		// おすすめのバナーが無い場合週替わり上書き
		if( m_recommend == null )
		{
			SCAPI_EventStageEntrance._WEEK_STAGE_INFO WEEK_STAGE_INFO = SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO;
			if( WEEK_STAGE_INFO == null || WEEK_STAGE_INFO.id <= 0 )
			{
				m_isRecommend = false;
			}
		}
		
		// Must run after m_messages is assigned, because the badges format localized strings.
		SetWeekQuestEffect();
		
		// おすすめ案内
		m_message.text = m_messages.Get( "menu", "special_recommend_quest_message" );

		SetBanner();
		if(SCAPI_EventStageEntrance.IsUpdateEventTermStage( TermStageType.Normal))
		{
			//未確認NEWアップ
			m_questEffects[QuestType.TERM].ExclamationPointActive();
		}

		if(SCAPI_EventStageEntrance.IsUpdateEventTermStage( TermStageType.KeyLocked))
		{
			//未確認NEWアップ
			m_questEffects[QuestType.KEY].ExclamationPointActive();
		}
		
		if(SCAPI_EventStageEntrance.IsUpdateEventWeekStage())
		{
			//未確認NEWアップ
			m_questEffects[QuestType.WEEK].ExclamationPointActive();
		}

		// An empty substory list switches its toggle off, and the new mark is checked only when
		// stages exist. The challenge block below follows the same rule.
		if(SCAPI_EventStageEntrance.Data.SUBSTORY_STAGE_LIST.Count == 0)
		{
			m_substoryToggle.booleanValue = false;
		}
		else if(SCAPI_EventStageEntrance.IsUpdateEventSubstoryStage())
		{
			// サブストトグル
			m_questEffects[QuestType.SUBSTORY].ExclamationPointActive();
		}

		if(SCAPI_EventStageEntrance.Data.SP_STAGE_CHALLENGE_LIST.Count == 0)
		{
			m_challengeToggle.booleanValue = false;
		}
		else if(SCAPI_EventStageEntrance.IsUpdateEventTermStage( TermStageType.Challenge))
		{
			Debug.LogError(System.Linq.Enumerable.Count(m_questEffects));
			Debug.LogError(QuestType.CHALLENGE);
			//未確認NEWアップ
			m_questEffects[QuestType.CHALLENGE].ExclamationPointActive();
		}
		
		// Looked up last, so every handler that calls m_special depends on Start having passed the
		// data check.
		m_special = m_transform.parent.GetComponentInChildren<MenuSpecialRoot>();
	}
	
	/// <summary>
	/// Adds the weekly bonus badges under the weekly quest button; skipped when there is nothing to
	/// recommend or no weekly stage info.
	/// </summary>
	private void SetWeekQuestEffect()
	{
		if( ! m_isRecommend ) return;
		
		SpecialQuestEffect quest = m_questEffects[QuestType.WEEK];
		
		SCAPI_EventStageEntrance._WEEK_STAGE_INFO WEEK_STAGE_INFO = SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO;
		if( WEEK_STAGE_INFO == null ) return;
		if( WEEK_STAGE_INFO.event_ap != null && WEEK_STAGE_INFO.event_ap.event_on )
		{
			// AP is shown as the remaining percentage, so amount 30 gives 70. An amount of 0 or
			// less shows 100.
			int ap_percentage = WEEK_STAGE_INFO.event_ap.effective_amount > 0 ? 100 - WEEK_STAGE_INFO.event_ap.effective_amount : 100;
			string ap_msg = string.Format( m_messages.Get( "menu", "percent" ), ap_percentage );
			quest.CreateQuestValue( m_eventAp, ap_msg );
		}
		if( WEEK_STAGE_INFO.event_coin != null && WEEK_STAGE_INFO.event_coin.event_on )
		{
			// Coin and experience badges show the raw amount in the "scale" format.
			string coin_msg = string.Format( m_messages.Get( "menu", "scale" ), WEEK_STAGE_INFO.event_coin.effective_amount );
			quest.CreateQuestValue( m_eventCoin, coin_msg );
		}
		if( WEEK_STAGE_INFO.event_exp != null && WEEK_STAGE_INFO.event_exp.event_on )
		{
			string exp_msg = string.Format( m_messages.Get( "menu", "scale" ), WEEK_STAGE_INFO.event_exp.effective_amount );
			quest.CreateQuestValue( m_eventExp, exp_msg );
		}
		// The mid and big drop arrows reuse the same prefab and can both appear. The treasure-box
		// arrow always uses the middle size.
		if( WEEK_STAGE_INFO.event_drop_rate_mid != null && WEEK_STAGE_INFO.event_drop_rate_mid.event_on )
		{
			quest.CreateQuestArrow( m_eventDrop, true );
		}
		if( WEEK_STAGE_INFO.event_drop_rate_big != null && WEEK_STAGE_INFO.event_drop_rate_big.event_on )
		{
			quest.CreateQuestArrow( m_eventDrop, false );
		}
		if( WEEK_STAGE_INFO.event_treasurebox_drop_rate != null && WEEK_STAGE_INFO.event_treasurebox_drop_rate.event_on )
		{
			quest.CreateQuestArrow( m_eventBox, true );
		}
	}

	/// <summary>
	/// バナー画像を表示
	/// </summary>
	private void SetBanner()
	{
		if( ! m_isRecommend ) return;
		
		// When there is no banner, m_isRecommend being true means Start found weekly info with a
		// positive id, so the fallback branch can read WEEK_STAGE_INFO.
		string bannerURL = string.Empty;
		long disabled_at = 0;
		if( m_recommend != null )
		{
			bannerURL = m_recommend.banner_image;
			disabled_at = m_recommend.disabled_at;
		}
		else
		{
			SCAPI_EventStageEntrance._WEEK_STAGE_INFO WEEK_STAGE_INFO = SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO;
			bannerURL = WEEK_STAGE_INFO.banner_url;
			disabled_at = WEEK_STAGE_INFO.event_close_at;
		}
		
		SingletonMonoBehaviour<WebFileManager>.Instance.Texture( gameObject, "recommended/special_list_top/banner_base", bannerURL, WebFileManager.TYPE.BANNER );

		SetBuffIcon();
		
		// For example, 12 remaining days shows the period message with the end time, and 120 days
		// shows the "remain now" message.
		if( _remainingDays <= SingletonMonoBehaviour<ServerClient>.Instance.GetRemainingDays( disabled_at ) )
		{
			m_periodLabel.text = string.Format( m_messages.Get( "menu", "menu_special_top_remain_now" ) );
		}
		else
		{
			m_periodLabel.text = string.Format( m_messages.Get( "menu", "menu_special_top_period" ), SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeString( disabled_at ) );
		}
	
	}

	/// <summary>
	/// Type 0 hides the icon. Any other type uses the enum name as the sprite, so 4 becomes
	/// "apdrop01".
	/// </summary>
	public void SetBuffIcon()
	{

		int type = getBuffType();
		

		if(type == 0)
		{
			m_buffIcon.gameObject.SetActive(false);
			return ;
		}
		m_buffIcon.gameObject.SetActive(true);

		m_buffIcon.spriteName = ((BUFF_ICON)type).ToString();
	}


	int getBuffType ()
	{
		// Reads the first banner again by itself instead of using m_recommend.
		if(SCAPI_EventStageEntrance.Data.STAGE_ENTRANCE_BANNER_LIST.Count == 0)
		{
			return (int)BUFF_ICON.nobuf;
		}
		var recommend = SCAPI_EventStageEntrance.Data.STAGE_ENTRANCE_BANNER_LIST[0];
		//持っていない場合
		if(recommend.event_reward_rate_mid == null)
		{
			return (int)BUFF_ICON.nobuf;
		}
		// The drop boost counts only when the mid reward rate is on with a positive amount.
		bool isJump  = recommend.event_reward_rate_mid.event_on && recommend.event_reward_rate_mid.effective_amount > 0;

		// Reached only when event_reward_rate_mid exists; a missing event_ap counts as AP off.
		if(recommend.event_ap != null && recommend.event_ap.event_on)
		{
			// AP 50 with the boost gives apdrop02, and AP 20 without it gives ap01. AP on with an
			// amount of 0 or less ends at nobuf even with the boost. AP off with the boost gives
			// drop.
			if(recommend.event_ap.effective_amount == 50)
			{
				return isJump ? ((int)BUFF_ICON.apdrop02): ((int)BUFF_ICON.ap02);
			}
			else if(recommend.event_ap.effective_amount > 0)
			{
				return isJump ? ((int)BUFF_ICON.apdrop01): ((int)BUFF_ICON.ap01);
			}
		}else
		{
			return isJump ? ((int)BUFF_ICON.drop): ((int)BUFF_ICON.nobuf);
		}
		return (int)BUFF_ICON.nobuf;

	}
	/// <summary>
	/// おすすめのクエストへ遷移
	/// </summary>
	public void QuestToRecommend()
	{
		// Routes by the banner's stage type. Without a banner it goes to the weekly stage, which
		// Start guaranteed exists.
		if( ! m_isRecommend ) return;
		
		if( m_recommend != null )
		{
			switch( GetParseOfStageType() )
			{
			case StageType.Ranking:
				QuestToDreamMasters();
				break;
			case StageType.Week:
				QuestToWeekForce();
				break;
			case StageType.Substory:
				QuestToSubstoryForce();
				break;
			case StageType.Term:
				QuestToTermForce();
				break;
			default:
				QuestToNormal();
				break;
			}
		}
		else
		{
			QuestToWeekForce();
		}
	}
	
	/// <summary>
	/// おすすめのサブストーリーへ遷移
	/// </summary>
	private void QuestToSubstoryForce()
	{
		// Moves only if the recommended id is in the substory list. Otherwise it shows the error
		// popup.
		if( SCAPI_EventStageEntrance.Data.SUBSTORY_STAGE_LIST.Any( _id => _id == m_recommend.stage_master_id ) )
		{
			SingletonMonoBehaviour<GlobalParamObject>.Instance.SetReturnTargetQuest( m_recommend.stage_master_id, 0, StageType.Substory, TermStageType.Normal);
			m_special.QuestLevelForceMove();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else
		{
			ErrorPopup();
		}
	}
	
	/// <summary>
	/// おすすめの週替わりクエストへ遷移
	/// </summary>
	private void QuestToWeekForce()
	{
		// The id comes from the banner, or from the weekly info when there is no banner, and must
		// appear in WEEK_STAGE_LIST.
		var stageId = m_recommend != null ? m_recommend.stage_master_id : SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO.id;
		if( SCAPI_EventStageEntrance.Data.WEEK_STAGE_LIST.Any( _id => _id == stageId ) )
		{
			SingletonMonoBehaviour<GlobalParamObject>.Instance.SetReturnTargetQuest( stageId, 0, StageType.Week,TermStageType.Normal );
			m_special.QuestLevelForceMove();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else
		{
			ErrorPopup();
		}
	}
	
	/// <summary>
	/// 指定期間クエスト遷移
	/// </summary>
	private void QuestToTermForce()
	{
		// This call passes the schedule id ahead of the stage id, unlike the substory and weekly
		// targets.
		System.Action<TermStageType> action = (TermStageType type) =>
		{
			SingletonMonoBehaviour<GlobalParamObject>.Instance.SetReturnTargetQuest( m_recommend.schedule_master_id, m_recommend.stage_master_id, 0, StageType.Term , type );
			m_special.QuestLevelForceMove();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		};

		// The lists are checked in order: normal, key-locked, then challenge. An id found in more
		// than one takes the first match.
		if( SCAPI_EventStageEntrance.Data.SP_STAGE_NORMAL_LIST.Any( _id => _id == m_recommend.stage_master_id ) )
		{
			action(TermStageType.Normal);
		}
		else if( SCAPI_EventStageEntrance.Data.SP_STAGE_KEYLOCKED_LIST.Any( _id => _id == m_recommend.stage_master_id ) )
		{
			action(TermStageType.KeyLocked);
		}
		else if( SCAPI_EventStageEntrance.Data.SP_STAGE_CHALLENGE_LIST.Any( _id => _id == m_recommend.stage_master_id ) )
		{
			action(TermStageType.Challenge);
		}
		else
		{
			ErrorPopup();
		}
	}
	
	/// <summary>
	/// 通常クエストへ遷移
	/// </summary>
	private void QuestToNormal()
	{
		Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.MAP_SELECT, false, 20, null );
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// ステージタイプ
	/// </summary>
	/// <returns></returns>
	private StageType GetParseOfStageType()
	{
		// Values 1 to 5 map to stage types. Unknown values count as Normal, and QuestToRecommend
		// then falls through to QuestToNormal and the map select.
		switch( m_recommend.stage_type )
		{
		case 1:
			return StageType.Normal;
		case 2:
			return StageType.Term;
		case 3:
			return StageType.Week;
		case 4:
			return StageType.Ranking;
		case 5:
			return StageType.Substory;
		default :
			return StageType.Normal;
		}
	}
	
	/// <summary>
	/// 指定期間へ遷移
	/// </summary>
	public void QuestToTerm()
	{
		// Each category handler calls its stage-list update first and then hands off to the
		// matching MenuSpecialRoot callback.
		if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) return;
		SCAPI_EventStageEntrance.UpdateEventTermStageList(TermStageType.Normal);
		m_special.TopCallback();
	}
	
	/// <summary>
	/// 鍵開け専用へ遷移
	/// </summary>
	public void QuestToKey()
	{
		if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) return;
		SCAPI_EventStageEntrance.UpdateEventTermStageList(TermStageType.KeyLocked);
		m_special.KeyLockCallback();
	}
	
	/// <summary>
	/// 週替わりへ遷移
	/// </summary>
	public void QuestToWeek()
	{
		// The weekly list also stays closed when there is nothing to recommend.
		if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() || ! m_isRecommend ) return;
		SCAPI_EventStageEntrance.UpdateEventWeekStageList();
		m_special.WeekCallback();
	}
	
	/// <summary>
	/// サブストーリーへ遷移
	/// </summary>
	public void QuestToSubstory()
	{
		if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) return;
		// With no substory stages, a tap only plays the NG sound.
		if( SCAPI_EventStageEntrance.Data.SUBSTORY_STAGE_LIST.Count == 0 )
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		}
		else
		{
			SCAPI_EventStageEntrance.UpdateEventSubstoryStageList();
			m_special.SubstoryCallback();
		}
	}
	
	/// <summary>
	/// チャレンジステージへ遷移
	/// </summary>
	public void QuestToChallenge()
	{
		if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) return;
		if( SCAPI_EventStageEntrance.Data.SP_STAGE_CHALLENGE_LIST.Count == 0 )
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		}
		else
		{
			SCAPI_EventStageEntrance.UpdateEventTermStageList(TermStageType.Challenge);
			m_special.ChallengeCallback();
		}
	}
	
	/// <summary>
	/// チーム競争へ遷移
	/// </summary>
	public void QuestToDreamMasters()
	{
		// Reached from QuestToRecommend when the banner's stage type is Ranking.
		if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) return;
		Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.MENU_DREAM_MASTERS_LIST, false, 20, null );
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// おすすめクエストの遷移結果がエラーだった場合
	/// </summary>
	private void ErrorPopup()
	{
		// The popup's first button closes it and plays the NG sound, which is also played once
		// when the popup opens.
		System.Action action = () =>
		{
			Menu.MenuSubRoot.ClosePopup();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		};
		
		MessageData msg = SingletonMonoBehaviour<MessageData>.Instance;
		PopupParts parts = Menu.MenuSubRoot.OpenPopup( 4, null, false );
		parts.SetText( msg.Get( "menu", "special_entrance_error_title" ), msg.Get( "menu", "special_entrance_error_desc" ) );
		parts.SetButtonCallback( 0, action );
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}
	
	/// <summary>
	/// Uses the same source order as SetBanner: the banner's disabled_at first, then the weekly
	/// close time.
	/// </summary>
	private long GetDisableTime()
	{
		// おすすめのバナー
		if( m_recommend != null ) return m_recommend.disabled_at;
		return SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO.event_close_at;
	}
	
	private void Update()
	{
		if( !m_isRunning || !m_isRecommend ) return;
	}
	
}
