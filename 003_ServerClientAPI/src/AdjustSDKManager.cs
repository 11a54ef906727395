/*
 * Sends Adjust analytics events for purchases, puzzle stages, gacha draws and partner campaigns.
 * Start builds an AdjustConfig from the static fields at the bottom, enables background sending
 * and deferred deeplink launching, registers empty callbacks and starts the SDK. Each stage and
 * gacha method looks up its event token by enum value in a readonly dictionary, and sends nothing
 * when the value is missing. Those methods and the purchase method attach a UserId callback
 * parameter whose value GetAdjustLinkId picks from a server config switch. The two campaign
 * methods instead take the token from the caller and attach their own cpn and pid parameters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.adjust.sdk;

/// <summary>
/// Holds no instance state; every token and setting is a static readonly field, so changing a token
/// means editing this class.
/// </summary>
public static class AdjustSDKManager {
	/// <summary>
	/// URL：
	/// https://adjust.io/
	/// 
	/// 概要：
	/// 外部トラフィック解析ツールを使用してトラッキングコードを埋め込みます。
	/// </summary>

    public static void Start()
    {
        AdjustConfig config = new AdjustConfig( appToken, environment);
        config.setLogLevel(logLevel);
        // The log delegate and every delegate below are empty lambdas, so SDK logs, event and
        // session success or failure, deferred deeplinks and attribution changes reach the game
        // and are discarded.
        config.setLogDelegate(msg => { });
        config.setSendInBackground(true);
        // Because the deferred deeplink delegate does nothing, this flag alone decides whether the
        // SDK opens a deferred deeplink itself.
        config.setLaunchDeferredDeeplink(true);
        config.setEventSuccessDelegate(_ => { }, "Adjust");
        config.setEventFailureDelegate(_ => { }, "Adjust");
        config.setSessionSuccessDelegate(_ => { }, "Adjust");
        config.setSessionFailureDelegate(_ => { }, "Adjust");
        config.setDeferredDeeplinkDelegate(_ => { }, "Adjust");
        config.setAttributionChangedDelegate(_ => { }, "Adjust");

        Adjust.start(config);
    }

    /// <summary>
    /// setRevenue takes a double, so a price of 480 with the default currency is reported as 480.0
    /// JPY; callers paying in another currency must pass its code.
    /// </summary>
    public static void TrackEvent_BuyDC(long price, string currency = "JPY")
    {
        var adjustEvent = new AdjustEvent(buyDCEventToken);
        adjustEvent.setRevenue(price, currency);
        // The UserId key carries whichever identifier GetAdjustLinkId selects, which is not always
        // the user ID.
        adjustEvent.addCallbackParameter( eventCallbackParamUserIdKey, GetAdjustLinkId() );
        Adjust.trackEvent(adjustEvent);
    }

    public static void TrackEvent_StartPuzzle(StageType stageType)
    {
        // A StageType with no entry in this table is dropped without any log. The clear, game-over
        // and continue methods below follow the same rule with their own tables, so a new stage
        // type needs an entry in all four.
        if ( !puzzleStartEventToken.ContainsKey(stageType) )
        {
            return;
        }

        var adjustEvent = new AdjustEvent(puzzleStartEventToken[stageType]);
        adjustEvent.addCallbackParameter( eventCallbackParamUserIdKey, GetAdjustLinkId() );
        Adjust.trackEvent(adjustEvent);
    }

    public static void TrackEvent_ClearPuzzle(StageType stageType)
    {
        if ( !puzzleClearEventToken.ContainsKey(stageType) )
        {
            return;
        }

        var adjustEvent = new AdjustEvent(puzzleClearEventToken[stageType]);
        adjustEvent.addCallbackParameter( eventCallbackParamUserIdKey, GetAdjustLinkId() );
        Adjust.trackEvent(adjustEvent);
    }

    public static void TrackEvent_GameOverPuzzle(StageType stageType)
    {
        if (!puzzleGameOverEventToken.ContainsKey(stageType))
        {
            return;
        }

        var adjustEvent = new AdjustEvent(puzzleGameOverEventToken[stageType]);
        adjustEvent.addCallbackParameter( eventCallbackParamUserIdKey, GetAdjustLinkId() );
        Adjust.trackEvent(adjustEvent);
    }

    public static void TrackEvent_ContinuePuzzle(StageType stageType)
    {
        if (!puzzleContinueEventToken.ContainsKey(stageType))
        {
            return;
        }

        var adjustEvent = new AdjustEvent(puzzleContinueEventToken[stageType]);
        adjustEvent.addCallbackParameter( eventCallbackParamUserIdKey, GetAdjustLinkId() );
        Adjust.trackEvent(adjustEvent);
    }

    public static void TrackEvent_GachaPlay(GachaRoot.GACHA_TYPE gachaType)
    {
        // Only RARE, BEGINNER and EVENT_RARE have tokens, so a draw of a type missing from
        // gachaPlayEventToken sends nothing.
        if ( !gachaPlayEventToken.ContainsKey(gachaType) )
        {
            return;
        }

        var adjustEvent = new AdjustEvent(gachaPlayEventToken[gachaType]);
        adjustEvent.addCallbackParameter( eventCallbackParamUserIdKey, GetAdjustLinkId() );
        Adjust.trackEvent(adjustEvent);
    }

	/// <summary>
	/// Cropro 提携
	/// </summary>
	public static void TrackEvent_CroProCollaboration( string token , string campaignCode )
	{
		// Unlike the table-driven methods, the token comes from the caller and no UserId parameter
		// is added.
		var adjustEvent = new AdjustEvent(token);
		adjustEvent.addCallbackParameter("cpn", campaignCode);
		// pid is the server client's prefix with every '@' turned into '_', followed by the invite
		// code; a prefix "ab@" with invite code 123 gives "ab_123".
		adjustEvent.addCallbackParameter("pid", ServerClient.Instance.GALLEREX_USER_ID_PREFIX.Replace('@','_') + SaveData.Data.INVITE_CODE );
		Adjust.trackEvent(adjustEvent);
	}

	/// <summary>
	/// Cropro 提携
	/// </summary>
	public static void TrackEvent_CroProCollaboration_Hyakkitan( string token , string campaignCode )
	{
		var adjustEvent = new AdjustEvent(token);
		adjustEvent.addCallbackParameter("cpn", campaignCode);
		// Identical to the method above, except that pid ends in the saved user ID rather than the
		// invite code.
		adjustEvent.addCallbackParameter("pid", ServerClient.Instance.GALLEREX_USER_ID_PREFIX.Replace('@','_') + SaveData.Data.USER_ID );
		Adjust.trackEvent(adjustEvent);
	}

    private static string GetAdjustLinkId()
    {
        // The server game config picks the identifier: 0 sends the saved user ID and 1 the current
        // session ID. 2, or any other value such as 7, falls through to the invite code, so an
        // unexpected config value still yields an identifier.
        switch ( SCAPI_Config.Data.GAME_CONFIG.adjust_link_id )
        {
            case 0:
                return SaveData.Data.USER_ID.ToString();

            case 1:
                return ServerClient.Instance.SESSION_ID;

            case 2:
                return SaveData.Data.INVITE_CODE.ToString();

            default:
                return SaveData.Data.INVITE_CODE.ToString();
        }
    }

	// Adjust上で作成したアプリから配布される「トークン」
	private static readonly string appToken = "YOUR_ADJUST_APP_TOKEN";

    // DC購入用トークン
    private static readonly string buyDCEventToken = "YOUR_EVENT_TOKEN_BUY_DC";

    // callbackパラメータのキー：ユーザーID
    private static readonly string eventCallbackParamUserIdKey = "UserId";

    // Stage別：パズル開始イベントトークン
    private static readonly Dictionary< StageType , string > puzzleStartEventToken = new Dictionary<StageType, string>()
    {
        { StageType.Normal , "YOUR_EVENT_TOKEN_START_NORMAL" },
        { StageType.Week , "YOUR_EVENT_TOKEN_START_WEEK" },
        { StageType.Term , "YOUR_EVENT_TOKEN_START_TERM" },
        { StageType.Ranking , "YOUR_EVENT_TOKEN_START_RANKING" },
        { StageType.Substory , "YOUR_EVENT_TOKEN_START_SUBSTORY" },
    };

    // Stage別：パズルクリアイベントトークン
    private static readonly Dictionary< StageType , string > puzzleClearEventToken = new Dictionary<StageType, string>()
    {
        { StageType.Normal , "YOUR_EVENT_TOKEN_CLEAR_NORMAL" },
        { StageType.Week , "YOUR_EVENT_TOKEN_CLEAR_WEEK" },
        { StageType.Term , "YOUR_EVENT_TOKEN_CLEAR_TERM" },
        { StageType.Ranking , "YOUR_EVENT_TOKEN_CLEAR_RANKING" },
        { StageType.Substory , "YOUR_EVENT_TOKEN_CLEAR_SUBSTORY" },
    };

    // Stage別：パズルゲームオーバーイベントトークン
    private static readonly Dictionary< StageType , string > puzzleGameOverEventToken = new Dictionary<StageType, string>()
    {
        { StageType.Normal , "YOUR_EVENT_TOKEN_GAMEOVER_NORMAL" },
        { StageType.Week , "YOUR_EVENT_TOKEN_GAMEOVER_WEEK" },
        { StageType.Term , "YOUR_EVENT_TOKEN_GAMEOVER_TERM" },
        { StageType.Ranking , "YOUR_EVENT_TOKEN_GAMEOVER_RANKING" },
        { StageType.Substory , "YOUR_EVENT_TOKEN_GAMEOVER_SUBSTORY" },
    };

    // Stage別：パズルコンティニューイベントトークン
    private static readonly Dictionary< StageType , string > puzzleContinueEventToken = new Dictionary<StageType, string>()
    {
        { StageType.Normal , "YOUR_EVENT_TOKEN_CONTINUE_NORMAL" },
        { StageType.Week , "YOUR_EVENT_TOKEN_CONTINUE_WEEK" },
        { StageType.Term , "YOUR_EVENT_TOKEN_CONTINUE_TERM" },
        { StageType.Ranking , "YOUR_EVENT_TOKEN_CONTINUE_RANKING" },
        { StageType.Substory , "YOUR_EVENT_TOKEN_CONTINUE_SUBSTORY" },
    };

    // GACHA種別：ガチャを引いたイベントトークン
    private static readonly Dictionary< GachaRoot.GACHA_TYPE , string > gachaPlayEventToken = new Dictionary<GachaRoot.GACHA_TYPE, string>()
    {
        { GachaRoot.GACHA_TYPE.RARE , "YOUR_EVENT_TOKEN_GACHA_RARE" },
        { GachaRoot.GACHA_TYPE.BEGINNER , "YOUR_EVENT_TOKEN_GACHA_BEGINNER" },
        { GachaRoot.GACHA_TYPE.EVENT_RARE , "YOUR_EVENT_TOKEN_GACHA_EVENT_RARE" },
    };

	// 環境設定：本番 or ステージング
	private static readonly AdjustEnvironment environment = AdjustEnvironment.Production;

	// ログ表示設定
	private static readonly AdjustLogLevel logLevel = AdjustLogLevel.Info;
}
