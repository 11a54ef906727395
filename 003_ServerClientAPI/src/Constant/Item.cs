namespace Constant
{
    /// <summary>
    /// Item categories as the server sends them (item_category); the same numbers as ITEM_CATRGOTY.
    /// </summary>
    public enum ItemCategory
    {
        EMERALD = 1,        // ジェム
        MONEY = 2,          // コイン
        CASINO = 3,         // ガチャポイント
        CHARACTER = 4,      // ダイバー
        EVO_ITEM = 5,       // 進化素材
        ENHANCE_ITEM = 6,   // カスタムスキルアイテム
    }

    /// <summary>
    /// param_promote_evolve_flag: the diver's over-dive rank is raised by evolving.
    /// </summary>
    public enum MENU_OVER_DIVE_SKILL
    {
        RANK_TRUE = 1,
    }
}
