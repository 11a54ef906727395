/*
 * Serialized record of a name and four integers, held by EventImageData.Face; each property reads
 * and writes its field directly with no range check, so zero or negative values pass through
 * unchanged.
 */
using UnityEngine;
using System;

    /// <summary>
    /// スクリプト解析時に使用するイベントで利用する差分画像の詳細データ.
    /// </summary>
    [System.Serializable]
    public class EventImagePartsData
    {
		public string _name;
		public int _x;
		public int _y;
		public int _w;
		public int _h;

		public string Name {
			get{ return _name; }
			set{ _name = value; }
		}
		public int X {
			get{ return _x; }
			set{ _x = value; }
		}
		public int Y {
			get{ return _y; }
			set{ _y = value; }
		}
		public int W {
			get{ return _w; }
			set{ _w = value; }
		}
		public int H {
			get{ return _h; }
			set{ _h = value; }
		}
    }
