namespace Constant
{
    /// <summary>
    /// オプション定数
    /// </summary>
    public class Option
    {
        /// <summary>
        /// 省エネレベル
        /// </summary>
        public enum EcoMode
        {
            /// <summary>
            /// Values are implicit, 0 to 3 in order, so inserting a member shifts those after it.
            /// </summary>
            None, //省エネオフ
            Low, //省エネ低
            High, //省エネ高
            Max, //省エネ保存
        }
    }
}
