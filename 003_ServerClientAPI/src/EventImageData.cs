/*
 * Serialized image row pairing a base string with a Face parts record, served by EventMaster_Image
 * through the id lookup of EventMasterBase.
 */
using UnityEngine;
using System;

    /// <summary>
    /// スクリプト解析時に使用するイベントで利用する差分画像のデータ.
    /// </summary>
    [System.Serializable]
    public class EventImageData : EventDataBase
    {
		public string _base;
		public EventImagePartsData _face = new EventImagePartsData();

		public string Base {
			get{ return _base; }
			set{ _base = value; }
		}
		/// <summary>
		/// Get-only, so callers edit this record in place.
		/// </summary>
		public EventImagePartsData Face {
			get{ return _face; }
		}
    }

    /// <summary>
    /// イベントで利用する差分画像のデータを格納するためのマスターデータ.
    /// </summary>
    public class EventMaster_Image : EventMasterBase<EventImageData>{
    }
