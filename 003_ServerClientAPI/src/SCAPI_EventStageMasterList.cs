/*
 * Fetches the event stage master list from the server and records its stage ids in save data. Open
 * sends a GET request whose path carries the session id and access token, then sets the cached
 * RESULT to 0. Done parses the JSON reply into the static Data, applies the server time and
 * regenerated token, and returns true only when RESULT is 1. UpdateEventStageList reads whatever
 * Done last stored, adds the weekly stage id and each term stage id to specialStageList, and
 * saves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

//----------------------------------------------------------------------
// SCAPI_EventStageMasterList.
//
//----------------------------------------------------------------------
public class SCAPI_EventStageMasterList : SCAPI_Base
{
    /// <summary>
    /// Shared by every caller; each Done replaces the whole object rather than merging into it.
    /// </summary>
    public static EventStageMasterListResult Data = new EventStageMasterListResult();
    /// <summary>
    /// 接続情報.
    /// </summary>
    public override void Open()
    {
        // 接続コンポーネント取得.
        sc = SingletonMonoBehaviour<ServerClient>.Instance;

        // 情報取得要求
        sc.createConnectGet("/game/eventstage/list/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN,  null);

        // RESULT on the existing object stays 0 until Done swaps in a freshly parsed object.
        Data.RESULT = 0;
    }
    
    
    /// <summary>
    /// 接続情報の終了.
    /// </summary>
    public override bool Done(string res)
    {
        // Fields missing from the JSON keep their default values in the new object.
        Data = JsonMapper.ToObject<EventStageMasterListResult>(res);
        
        // Time and token are applied before the result check, so they take effect even when RESULT
        // is not 1.
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        
        // Every code is passed to ResultCode, but only 1 counts as success here.
        ResultCode(Data.RESULT);
        if(Data.RESULT == 1){
            return true;
        }
        
        return false;
    }
    public static void UpdateEventStageList()
    {
        // The Contains check keeps ids unique, e.g. a weekly id of 5 already in the list is not
        // added again.
        if(!SaveData.Data.specialStageList.Contains(Data.WEEK_EVENT_STAGE_MASTER_DATA.id))
        {
           SaveData.Data.specialStageList.Add(Data.WEEK_EVENT_STAGE_MASTER_DATA.id);
        }
        // Term stage ids are appended in list order after the weekly id.
        foreach(var list in Data.TERM_EVENT_STAGE_MASTER_DATA)
        {
            if(!SaveData.Data.specialStageList.Contains(list.id))
            {
                SaveData.Data.specialStageList.Add(list.id);
            }
        }
        // Saves even when no new id was added.
        SaveData.Save();
    }
    
    [System.Serializable]
    public class _TERM_EVENT_STAGE_MASTER_DATA{
        public int id;
        public string stage_name;
        public string stage_name_ko;
        public string stage_name_en;
        public string chapter_title;
        public string chapter_title_ko;
        public string chapter_title_en;
        public long event_start_at;
        public long event_end_at;
        public long event_close_at;
        public int enable_flag;
        public int ip_flag;

        public string banner_url;
        public int banner_info_enable;
        public string banner_info_url;
        public string banner_info_link_url;
        public int order_no;
        public bool isAllStageClear;
        public int playCountTotal;
        public List<int> sp_auto_skill_diver_ids;
        
        public int unlock_key_id;
        public int unlock_key_flag;
        public int unlock_key_shop_item_flag; //アイテム購入ボタン有効化フラグ
        public int unlock_key_shop_item_id; //ユーザーIDではなくストアに表示されるキーアイテムのキーとして利用
        public int unlock_key_shop_item_price; //キーの価格
        
        public int key_item_amount; //所持数

        public bool isKeyHold; //鍵を所持しているか
    }
    
    /// <summary>
    /// Carries enable_weekday but has no ip_flag or unlock-key fields.
    /// </summary>
    [System.Serializable]
    public class _WEEK_EVENT_STAGE_MASTER_DATA{
        public int id;
        public int enable_weekday;
        public string stage_name;
        public string stage_name_ko;
        public string stage_name_en;
        public string chapter_title;
        public string chapter_title_ko;
        public string chapter_title_en;
        public long event_start_at;
        public long event_end_at;
        public long event_close_at;
        public int enable_flag;
        public string banner_url;
        public int banner_info_enable;
        public string banner_info_url;
        public string banner_info_link_url;
        public int order_no;
        public bool isAllStageClear;
        public int playCountTotal;
        public List<int> sp_auto_skill_diver_ids;
    }
    
    /// <summary>
    /// JsonMapper fills these fields by matching JSON keys to the field names.
    /// </summary>
    [System.Serializable]
    public class EventStageMasterListResult{
        public int RESULT;
        public List<_TERM_EVENT_STAGE_MASTER_DATA> TERM_EVENT_STAGE_MASTER_DATA;
        public _WEEK_EVENT_STAGE_MASTER_DATA WEEK_EVENT_STAGE_MASTER_DATA;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }
}
