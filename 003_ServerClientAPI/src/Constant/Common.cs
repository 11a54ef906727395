using System;
using System.Collections.Generic;

namespace Constant
{
  
   internal class Common
    {
        /// <summary> 実績上限値 </summary>
        public const int BADGE_MAX = 99;
        /// <summary>
        /// Array.AsReadOnly wraps the array, so callers cannot change these ids.
        /// </summary>
        public static readonly System.Collections.ObjectModel.ReadOnlyCollection<int> HERO_ID = Array.AsReadOnly(new int[] { 1, 531 });
        public static readonly System.Collections.ObjectModel.ReadOnlyCollection<int> TutorialStageIdList = Array.AsReadOnly(new int[] { 0, 1, 2, 3 });

        /// <summary> DC-ポイントタイプ 7=PT </summary>
        public static readonly int DC_POINT_TYPE = 7;
        /// <summary> グレード上限値 </summary>
        public static readonly int MAX_GRADE = 18;        
        /// <summary> サーバーのフラグ値 ON </summary>
        public const int FLAG_ON = 1;
    }


}
