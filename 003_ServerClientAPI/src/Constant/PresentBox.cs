/*
 * Present box constants: a limit of 200 on received presents, and integer categories numbered 0 to
 * 7, where 0 means none.
 */
namespace Constant
{
    /// <summary>
    /// プレゼントボックス定数
    /// </summary>
    public class PresentBox
    {
        /// <summary> プレゼント受取限界数 </summary>
        public const int PresentLimitMax = 200;

        /// <summary>
        /// プレゼントカテゴリ
        /// </summary>
        public enum PresentCategory
        {
            NONE = 0,
            GEM = 1,
            COIN = 2,
            GACHA_POINT = 3,
            DIVER = 4,
            ITEM = 5,
            CUSTOM_SKILL = 6,
            MAIL = 7
        }
    }
}
