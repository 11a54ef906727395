/*
 * Counts a displayed integer from a start value toward start plus Add over a set number of Update
 * calls. Each time the value passes the top of a display range it can wrap back inside that range,
 * and LoopCount records the wraps. It is a plain class driven by its owner. Set or SetStart fixes
 * the values and Start arms the count. The caller then calls Update each frame until it returns
 * false, and reads GetNowPoint and the rate getters for display.
 */
using UnityEngine;

namespace GameResult
{
    /// <summary>
    /// カウントアニメ
    /// </summary>
    public class AnimCount
    {
        /// <summary>
        /// Passed back unchanged as the second argument of callbackMO when counting finishes.
        /// </summary>
        [HideInInspector][SerializeField]public int callbackMOParam = 0;
        /// <summary>
        /// Invoked once, when Update reaches the final value; it is not invoked when Add is zero or
        /// negative.
        /// </summary>
        [HideInInspector][SerializeField]public callbackMaxOver callbackMO;

        private int Min = 0;
        public int Max = 0;
        public int StartValue = 0;
        public int Add = 0;

        public int Count = 0;
        private int CountMax = 0;
        public bool bEnd = false;       //アニメーション終了

        /// <summary>
        /// 0 idles, 1 counts and 2 holds the finished state; Start moves it to 1.
        /// </summary>
        private int seq = 0;			//シーケンスＮｏ

        public int LoopCount = 0;
        private CheckedInt dispNow = 0;
        private CheckedInt dispMin = 0;
        private CheckedInt dispMax = 0;
        /// <summary>
        /// When true, both rate getters return 1 whatever the counted value.
        /// </summary>
        public bool bMaxRate = false;
        private bool useNextRange = true;

        ~AnimCount()
        {
        }

        //--------------------------------------------------------
        //初期化.
        //--------------------------------------------------------
        /// <summary>
		/// <para> コンストラクタ.</para>
		/// <para> 初期化処理を作成する また値を参照し計算を取っていく</para>
		/// </summary>
		/// <param name="min">  スタート時の表示テキスト</param>
		/// <param name="max">  最終参照の        </param>
		/// <param name="start">参照リストの最初  </param>
		/// <param name="add">  差分                    </param>
        /// <param name="count">タイム</param>
        public void Set(int min, int max, int start, int add, int count, bool useNextRange = true)
        {
			
            dispNow = StartValue = start;
            Add     = add;

            Min = min;
            // Max is kept at least 1.
            Max = Mathf.Max( max, 1 );
            CountMax = count;

            Count = 0;
            bEnd = false;

            this.useNextRange = useNextRange;

            // A start below min shifts the range down by its own width, so counting begins in the
            // band below: min 100, max 150 and start 80 give fix 50, dispMax 100 and dispMin 50.
            if (StartValue < Min)
            {
                int fix = Max - Min;
                dispMax = Mathf.Max( Max - fix, 1 );
                dispMin = Mathf.Max( Min - fix, 0 );
            }
            else
            {
                dispMax = Max;
                dispMin = Min;
            }
        }

        //--------------------------------------------------------
        /// <summary>
        /// 非同期で使用するのかもしれないので.....Updateは抜くます
        /// </summary>
        public void Start()
        {
            seq = 1;
        }

        //--------------------------------------------------------
        /// <summary>
        /// 初期化とスタート
        /// </summary>
		/// <param name="min">  スタート時の表示テキスト</param>
		/// <param name="max">  最終参照の        </param>
		/// <param name="start">参照リストの最初  </param>
		/// <param name="add">  差分                    </param>
        /// <param name="count">タイム</param>
        public void SetStart(int min, int max, int start, int add, int count, bool useNextRange = true)
        {
            Set(min, max, start, add, count, useNextRange);
            Start();
        }

        //--------------------------------------------------------
        ///<summary>
        ///<para> 更新処理</para>
        ///</summary>
        public bool Update()
        {
            switch (seq)
            {
                case 0:
                    break;
                case 1:
				//次に
				if(Add<=0){
					// With no positive Add the value never moves; this call still returns true,
					// and the next call lands in case 2 and ends.
					seq++;
					break;
				}
					
				Count++;

				// Finishing step, and a CountMax of 0 ends on the first call. The exact end value
				// is set here because the per-call steps are truncated: start 10, add 25 and count
				// 10 add 2 per call, reach 28 after nine calls, then 35 on the tenth.
				if(Count>=CountMax||CountMax==0){
					Count = CountMax;
                        dispNow = StartValue + Add;
                        // Wraps at most once per step, and only when the range has nonzero width;
                        // with dispMin 0 and dispMax 30, 35 becomes 5 and LoopCount becomes 1.
                        if (this.useNextRange && dispNow >= dispMax && (int)dispMax != (int)dispMin)
                        {
                            dispNow = (dispNow - dispMin) % (dispMax - dispMin) + dispMin;
                            this.LoopCount++;
                        }
					bEnd = true;
					seq = 2;
                    if (this.callbackMO != null) this.callbackMO(this, this.callbackMOParam);
					break;
				}
					
                    // Truncated share of Add per call; an Add smaller than CountMax adds 0 until
                    // the final step.
                    dispNow += (int)((float)Add / CountMax);
                        if (this.useNextRange && dispNow >= dispMax && (int)dispMax != (int)dispMin)
                        {
                            dispNow = (dispNow - dispMin) % (dispMax - dispMin) + dispMin;
                            this.LoopCount++;
                        }
                    break;

                case 2:
					bEnd = true;
                    break;
            }

            return !bEnd;
        }

        /// <summary>
        /// Takes effect on the next Update, whose Count++ then passes CountMax and jumps to the end
        /// value.
        /// </summary>
        public void Skip() {
            Count = CountMax;
        }

        public bool IsEnd() {
            return this.bEnd;
        }

        public int GetNowPoint() {
            return dispNow;
        }
        public float GetNowRate() {
            if (bMaxRate) return 1;

            if ( Max == Min ) return 0;  // 0 除算で落ちないように

            // 0 at dispMin and rising toward 1 as the value nears dispMax.
            return (float)(dispNow - dispMin) / (float)(dispMax - dispMin);
        }

        public float GetEndRate() {
            if(bMaxRate) return 1;

            if ( Max == Min ) return 0;  // 0 除算で落ちないように

            // Rate of the final value, with the same single wrap Update applied when LoopCount is
            // nonzero; in the example above, key 35 becomes 5, giving 5/30.
            int key = StartValue + Add;
            if( this.LoopCount > 0 ) key = (key - dispMin) % (dispMax - dispMin) + dispMin;
            return (float)(key - dispMin) / (float)(dispMax - dispMin);
        }
        [HideInInspector][SerializeField]public delegate void callbackMaxOver(AnimCount obj, int param);
    }
}
