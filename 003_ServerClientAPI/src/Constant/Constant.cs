/*
 * Shared enums for menu screens, diver list scroll modes, server targets, treasure box tiers and a
 * collaboration status. SUB_MENU mixes implicit counting, pinned values and alias names, so
 * several names share one number, and a member inserted anywhere shifts every unpinned member
 * after it.
 */
namespace Constant
{
    public enum SUB_MENU
    {
        NONE = -1,
        MAP_SELECT,
        PARTY_SELECT,
        POWERUP_ROOT,
        POWERUP_BASE_SELECT,
        POWERUP_CHECK,
        POWERUP_MATERIAL_SELECT,
        POWERUP_EVENT,
        POWERUP_RESULT,
        FORMATION_ROOT,
        FORMATION_CHECK,
        FORMATION_LEADER_SELECT,
        FORMATION_DIVER_SELECT,
        EVOLVE_ROOT,
        EVOLVE_BASE_SELECT,
        EVOLVE_CHECK,
        EVOLVE_DETAIL,
        EVOLVE_EVENT,
        EVOLVE_RESULT,
        GACHA_ROOT,
        GACHA_SELECT,
        GACHA_STANDBY_ACTION,
        GACHA_IN_ROOT,
        GACHA_RESULT_ROOT,
        GODDESS_ROOT,
        GODDESS_SELECT,
        GODDESS_PROFILE,
        BRIEFING_ROOT,
        BRIEFING_FRIEND_SELECT,
        BRIEFING_PARTY_CHECK,
        BRIEFING_PARTY_SELECT,
        /// <summary>
        /// Pinned at 32 so 30 and 31 stay free; the count runs on from here to MENU_EVENT_GALLERY
        /// at 46.
        /// </summary>
        FRIEND_ROOT = 32,
        FRIEND_LIST,
        FRIEND_NOTICE,
        FRIEND_INVITE,
        FB_INVITE,
        FB_PREFER,
        SHOP_ROOT,
        SHOP_SELECT,
        DC_SHOP_ROOT,
        HOME_ROOT,
        PRESENTBOX_ROOT,
        MENU_SELECT,
        MENU_ITEMSVIEW,
        MENU_GALLERY,
        MENU_EVENT_GALLERY,
        /// <summary>
        /// Pinned at 91, just after MENU_RAILMAP_EP2_ROOT at 90, with the detail screen at 92; a
        /// member added after MENU_RAILMAP_EP2_ROOT would also count to 91 and share its value.
        /// </summary>
        MENU_SCENARIO_GALLERY = 91,
        MENU_SCENARIO_GALLERY_DETAIL,
        /// <summary>
        /// Restarts the count at 47, just past MENU_EVENT_GALLERY at 46, so the jump to 91 above
        /// leaves no gap in 47 to 65.
        /// </summary>
        MENU_FACEBOOKVIEW = 47,
        MENU_CAMPAIGN,
        MENU_USERNAMECHANGE,
        MENU_INVITECODEINPUT,
        MENU_DATATRANSFER,
        MENU_OPTION,
        MENU_SPECIAL_ROOT,
        MENU_SPECIAL_SELECT,
        MENU_SPECIAL_LEVEL,
        MENU_SPECIAL_RANKING_ROOT,
        MENU_SPECIAL_RANKING_DETAIL,
        MENU_SPECIAL_RANKING_REWARD,
        MENU_SPECIAL_PAST_RANKING,
        MENU_SCORE_RANKING_ROOT,
        MENU_SCORE_RANKING_STAGE_SELECT,
        MENU_SCORE_RANKING_STAGE_SELECT_OLD,
        MENU_SCORE_RANKING_HEADER,
        MENU_SCORE_RANKING_HEADER_OLD,
        MENU_SCORE_RANKING_RANKINGLIST,
        /// <summary>
        /// Pinned at 67; the count from 47 stops at 65 above, so 66 is unused, and the members
        /// that follow count on from 67.
        /// </summary>
        MENU_SCORE_RANKING_RANKINGLIST_OLD = 67,
        MENU_SCORE_RANKING_REWARD,
        POWERUP_CHECK_PARAM,
        MENU_SPECIAL_LEVEL_RECOLLECTION,
        MENU_SPECIAL_RANKING_RECOLLECTION,
        MENU_LOGIN_BONUS,
        EXCHANGE_CARDS_SELECT,
        MENU_MISSION,
        /// <summary>
        /// Pinned at 80; the count above stops at MENU_MISSION, 74, leaving 75 to 77 and 79 unused
        /// and 78 for TUTORIAL_LOADING.
        /// </summary>
        MENU_SPECIAL_TOP = 80,
        MENU_SUBSTORY_ROOT = 85,
        MENU_SUBSTORY_LEVEL,
        MENU_POINT_RANKING,
        MENU_POINT_REWARD,
        MENU_CHALLENGE_LIST,
        MENU_RAILMAP_EP2_ROOT,
        /// <summary>
        /// Pinned at 100, so the members from here to CRO_PRO_ACHIEVE_REWARD run 100 to 105.
        /// </summary>
        MENU_NEW_DIVERLIST = 100,
        MENU_NEW_CSITEMLIST,
        MENU_NEW_CSOPENSLOT,
        CRO_PRO_LIST,
        CRO_PRO_APP,
        CRO_PRO_ACHIEVE_REWARD,

        /// <summary>
        /// The shop's diamond and pack views and the tutorial's loading screen have no prefab in
        /// this version; they take the unused 30, 31 and 78, so no switch case or range meets them.
        /// </summary>
        DC_DIAMOND_VIEW = 30,
        DC_PACK_VIEW = 31,
        TUTORIAL_LOADING = 78,

        /// <summary>
        /// Names the callers use for screens above.
        /// </summary>
        MENU_ROOT = HOME_ROOT,
        MENU_FRONT = HOME_ROOT,
        MENU_HOME_ROOT = HOME_ROOT,
        MENU_RECEIVEITEM_ROOT = PRESENTBOX_ROOT,
        MENU_SHOP = SHOP_ROOT,
        SHOP_LIST = SHOP_SELECT,
        MENU_POWER = POWERUP_ROOT,
        MENU_DIVER = MENU_NEW_DIVERLIST,
        MENU_BRIEFING = BRIEFING_ROOT,
        MENU_SPECIAL_MASTER = MENU_SPECIAL_SELECT,
        MENU_SPECIAL_RECOLLECTION = MENU_SPECIAL_LEVEL_RECOLLECTION,
        MENU_SUBSTORY_MASTER = MENU_SUBSTORY_ROOT,
        MENU_DREAM_MASTERS_LIST = MENU_SPECIAL_RANKING_ROOT,
        MENU_SPECIAL_INDIVIDUAL = MENU_POINT_RANKING,
        MENU_CHALLENGE_INDIVIDUAL = MENU_POINT_RANKING,
        MENU_REWARD = MENU_POINT_REWARD,

        /// <summary>
        /// Popups opened by these names take MenuScript.ANCHOR's numbers.
        /// </summary>
        MENU_HOME_GRADEUP = 19,
        MENU_HOME_SEASON_CHANGE = 17,
        MENU_NOTICE_ROOT = 15,
    }

    public enum MENU_DIVER_SCROLL
    {
        DEFAULT = 0,
        TEAM_LEADER_SELECT,
        TEAM_MEMBER_SELECT,
        TEAM_LEADER = TEAM_LEADER_SELECT,
        TEAM_SELECT = TEAM_MEMBER_SELECT,
        /// <summary>
        /// Counting resumes from the alias TEAM_SELECT, 2, so this is 3 and the list ends with
        /// CUSTOMSKILL_OPEN_SLOT at 13.
        /// </summary>
        ELEMENT_LEADER_SELECT,
        REINFORCE_BASE_SELECT,
        REINFORCE_MATERIAL_SELECT,
        PARAMETER_BASE_SELECT,
        PARAMETER_MATERIAL_SELECT,
        EVOLVE_BASE_SELECT,
        DIVER_LIST_BASE,
        CUSTOMSKILL_LIST_BASE,
        DIVER_LIST_SELL,
        CUSTOMSKILL_LIST_SELL,
        CUSTOMSKILL_OPEN_SLOT,
    }

    public enum ServerEnvironment
    {
        /// <summary>
        /// Starts at 1, so an unset ServerEnvironment holds 0, which names no environment.
        /// </summary>
        SandBox = 1,
        Staging,
        Exam,
        Expo,
        Production,
        Localhost,
        Verify,
        Feature,
        Cand,
    }

    /// <summary>
    /// Without an access modifier TreasureBox is internal to its assembly; its tiers run 0 to 4.
    /// </summary>
    enum TreasureBox
    {
        NORMAL = 0,
        RERA   = 1, 
        SILVER = 2, 
        GOLD   = 3, 
        RAINBOW   = 4, 
    }

    public enum CroProCollaboStatus
    {
        /// <summary>
        /// Unlinked is 0 and so the default value.
        /// </summary>
        Unlinked,
        Cooperating,
        Cooperated,
    }
}
