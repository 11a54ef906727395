/*
 * Serialized chat message row holding one text string, read and written unchanged, and kept in
 * EventMaster_Message by the inherited id.
 */
using UnityEngine;
using System;

    /// <summary>
    /// スクリプト解析時に使用するイベントで利用するチャットメッセージのデータ.
    /// </summary>
    [System.Serializable]
    public class EventMessageData : EventDataBase
    {
		public string _text;

		public string Text {
			get{ return _text; }
			set{ _text = value; }
		}
    }

    /// <summary>
    /// イベントで利用するチャットメッセージのデータを格納するためのマスターデータ.
    /// </summary>
    public class EventMaster_Message : EventMasterBase<EventMessageData>{
    }
