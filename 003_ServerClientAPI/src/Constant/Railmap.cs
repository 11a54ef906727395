namespace Constant
{
    /// <summary>
    /// レイルマップ定数
    /// </summary>
    internal class Railmap
    {
        /// <summary> 終端エリアID </summary>
        public const int END_AREA_ID = 9999;
    }

}
