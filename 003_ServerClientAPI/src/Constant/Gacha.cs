namespace Constant 
{
    /// <summary>
    /// ガチャ定数
    /// </summary>
    public class Gacha 
    {
        /// <summary>
        /// せめて階数制限が無い時の階数
        /// </summary>
        public const int NoDisplay_PhaseGachaLimit = 99999;

    }

}
