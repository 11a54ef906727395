namespace Constant
{
    /// <summary>
    /// ソート用定数
    /// </summary>
    public class Sort
    {
        /// <summary>
        /// カスタムスキルソート
        /// </summary>
        public enum CustomSkill
        {
            /// <summary>
            /// Values are implicit, 0 to 3 in order, so reordering changes them.
            /// </summary>
            Id,//ID
            Use,//未装着を優先
            Grade,//グレード
            Atk,//攻撃力
        }
    }

}
