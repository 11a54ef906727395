/*
 * Holds one parsed script event row as serialized public fields, with wrapper properties, and
 * EventMaster serves these rows by the inherited id through EventMasterBase. String properties
 * pass the stored field through ConvertEmptyToNull on every read, while wait and the parameter
 * list come back as stored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

    /// <summary>
    /// スクリプト解析時に使用するデータ.
    /// </summary>
    [System.Serializable]
    public class EventData : EventDataBase
    {
        public string _title;
        public string _info;
        public string _eventTrigger;
        public string _prefab;
        public string _name;
        public string _image;
        public string _text;
        public string _trigger;
        public float  _wait;
        public string _jump;
        public string _pos;
        public string _prefabEx;
        public string _triggerEx;

        /// <summary>
        /// Created non-null and exposed without a setter, so callers add to this same list rather
        /// than replace it.
        /// </summary>
        public List<int> _eventParamList = new List<int>();

        /// <summary>
        /// Setters write the raw value and only getters convert, so the serialized field keeps
        /// whatever was assigned.
        /// </summary>
        public string    title     { get { return _title.ConvertEmptyToNull(); }      set { _title = value; } }
        public string    info      { get { return _info.ConvertEmptyToNull(); }       set { _info = value; } }
        public string    eventTrigger { get { return _eventTrigger.ConvertEmptyToNull(); }  set { _eventTrigger = value; } }
        public List<int> eventParamList { get { return _eventParamList; } }
        public string    prefab    { get { return _prefab.ConvertEmptyToNull(); }     set { _prefab = value; } }
        public string    name      { get { return _name.ConvertEmptyToNull(); }       set { _name = value; } }
        public string    image     { get { return _image.ConvertEmptyToNull(); }      set { _image = value; } }
        public string    text      { get { return _text.ConvertEmptyToNull(); }       set { _text = value; } }
        public string    trigger   { get { return _trigger.ConvertEmptyToNull(); }    set { _trigger = value; } }
        /// <summary>
        /// Returned as stored with no conversion, so an unset wait reads as 0.
        /// </summary>
        public float     wait      { get { return _wait; }    set { _wait = value; } }
        public string    jump      { get { return _jump.ConvertEmptyToNull(); }       set { _jump = value; } }
        public string    pos       { get { return _pos.ConvertEmptyToNull(); }        set { _pos = value; } }
        public string    prefabEx  { get { return _prefabEx.ConvertEmptyToNull(); }   set { _prefabEx = value; } }
        public string    triggerEx { get { return _triggerEx.ConvertEmptyToNull(); }  set { _triggerEx = value; } }
    }

    /// <summary>
    /// スクリプトマスターデータ.
    /// </summary>
    public class EventMaster : EventMasterBase<EventData>{
    }
