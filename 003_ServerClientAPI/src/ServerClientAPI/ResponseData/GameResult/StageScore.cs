using System.Collections.Generic;

namespace ServerClientAPI.ResponseData.GameResult
{
    //	ステージスコア（戦闘フェイズごとの結果値）
    public class RES_STAGE_SCORE_PHASE
    {
    	                             //項目名        桁数(合計9桁)              詳細
        public long d1;              //味方側獲得値のタイプ                 2桁 味方盤面判定 > 0…①獲得点数②通常乗算,1…①獲得HANI②計算式乗算,2…①獲得HANI＋獲得点数②通常乗算,3…①獲得HANI＋獲得点数②計算式乗算
        /// <summary>
        /// Up to seven digits by the format comment, so long is wide enough.
        /// </summary>
        public long d2;              //味方側獲得値                         7桁 味方盤面の獲得点数
    }
    
	//	盤面詳細スコアクラス
    public class RES_STAGE_PUZZLE_SCORE_DETAIL_SCORE_DATA
    {
    	                                                  //項目名                桁数(合計9桁)                           詳細
        public long za0;                                                          //HANI4連数                             1桁  1=1連,2=2連,3=3連以上
        /// <summary>
        /// Each field's digit width is fixed by the packed layout; za through zb total 64 digits
        /// per the comment on z.
        /// </summary>
        public long za1;                                                          //消去コマ数                            2桁  1以上の値
        public long za2;                                                          //Hコマ数                               3桁  0以上の値
        public long za3;                                                          //Aコマ消去数                           1桁  0以上の値
        public long za4;                                                          //Aコマ入替数                           1桁  0以上の値
        public long za5;                                                          //Bコマ消去数                           1桁  0以上の値
        public long za6;                                                          //Bコマ入替数                           1桁  0以上の値
    }
    
    //	盤面詳細スコアのボーナススコアクラス
    public class RES_STAGE_PUZZLE_SCORE_DETAIL_SCORE_BONUS_DATA
    {
    	                             //項目名                   桁数(合計9桁)                   詳細
        public long zb0;             //得点アップタイム中         1桁 得点アップ中ならば1が入る
        /// <summary>
        /// Always 0 when the score is HANI, regardless of state.
        /// </summary>
        public long zb1;             //連鎖回数                   3桁 スコアがHANIの場合、どんな状態でも0が入る
        public long zb2;             //ボス討伐ボーナス           1桁 番兵・中ボスの討伐戦闘で指定タップ以下で討伐すれば1が入る
        public long zb3;             //ダイヤ残り             2桁 クリア判定のダイヤ残り
        public long zb4;             //                       2桁 未使用
        public long zb5;             //                             未使用
        public long zb6;             //                             未使用
    }
    
	//	ルートクラス
    public class RES_STAGE_PUZZLE_SCORE_DETAIL_ROOT
    {
        public RES_STAGE_PUZZLE_SCORE_DETAIL_SCORE_DATA za;               //盤面詳細スコア
        public RES_STAGE_PUZZLE_SCORE_DETAIL_SCORE_BONUS_DATA zb;         //盤面詳細スコアのボーナススコア    
    }
    
	//	ステージスコアクラス
    public class RES_STAGE_SCORE
    {
    	                                                 //項目名                 桁数(合計81桁)                      詳細
        public long a;                                                           //獲得HANI                     7桁  Hコマが削れた数とHDコマの獲得数を全戦闘で合計した値
        public long b;                                                           //獲得点数                     8桁  盤面で獲得した点数と同じ値。
        /// <summary>
        /// A value of -1 means the minimum-tap goal was not met, so check for it before comparing.
        /// </summary>
        public long c;                                                           //最小タップ数                 2桁  「-1」ならば達成しなかった
        /// <summary>
        /// Holds 2 to 7 phases, one per battle on the ally board.
        /// </summary>
        public List<RES_STAGE_SCORE_PHASE> d;                            //味方盤面の獲得値①               9桁  配列の要素数は2～7、味方盤面の戦闘数に応じて配列数が決まる
        /// <summary>
        /// Packed as YYMMDDhhii, e.g. 2403151230 for 12:30 on the 15th of March, year 24.
        /// </summary>
        public long e;                                                           //端末時刻の日時               9桁  YYMMDDhhii
        /// <summary>
        /// When the stage is not cleared, this detail does not add to the fixed bonus.
        /// </summary>
        public RES_STAGE_PUZZLE_SCORE_DETAIL_ROOT z;             //盤面詳細スコア⑨              64桁  ステージ未クリアの場合は固定ボーナス点数に加算しない
    }
    
   // ゲーム結果ボディ
    public class BodyData
    {
        public RES_STAGE_SCORE STAGE_SCORE;
        public PuzzleAggregateData AGGREGATE_DATA;
        public string cs2;
    }
}
