namespace Constant
{
    /// <summary>
    /// ステージ情報
    /// </summary>
    internal class Stage
    {
        /// <summary>
        /// トラップデータファイル
        /// </summary>
        public const string DefaultTrapDataFileName = "trapdata";

    }

}
