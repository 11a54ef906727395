using System.Security.Cryptography;
#if UNITY_IOS
#endif

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

#pragma warning disable 1591
#pragma warning disable 0108

public class SCAPI_CustomSkillList :  SCAPI_Base
{
	public static UserCustomSkillList Data;	
	

	[System.Serializable()]
	public class UserCustomSkillList : ServerClientAPI.ResponseData.ResponseBase
	{
		public List <ServerClientAPI.ResponseData.CustomSkillInventory> CUSTOM_SKILL_INVENTORY = new List <ServerClientAPI.ResponseData.CustomSkillInventory>();
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/user/diver/custom/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	public override bool Done (string res)
	{
		Data = LitJson.JsonMapper.ToObject <SCAPI_CustomSkillList.UserCustomSkillList>(res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
        ResultCode (Data.RESULT);

        if (Data.RESULT == 1) {
            if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
                UpdateListWithSort();
                OnSuccessOneShot ();
            }
            return true;
        }
        return false;
	}

    public static int GetSkillIDWithInventoryID(int iid){
        if(iid == 0)return 0;
        if(Data != null && !Data.CUSTOM_SKILL_INVENTORY.IsNullOrEmpty()){
            ServerClientAPI.ResponseData.CustomSkillInventory target = Data.CUSTOM_SKILL_INVENTORY.Where(x => x.id == iid).FirstOrDefault();
            if(target != null)return target.skill_id;
        }
        return 0;
    }

    public static int GetSkillAtkWithInventoryID(int iid){
        if(iid == 0)return 0;
        if(Data != null && !Data.CUSTOM_SKILL_INVENTORY.IsNullOrEmpty()){
            ServerClientAPI.ResponseData.CustomSkillInventory target = Data.CUSTOM_SKILL_INVENTORY.Where(x => x.id == iid).FirstOrDefault();
            if(target != null)return target.skill_atk;
        }
        return 0;
    }

    public static void SetCustomSkillToDiverWithInventoryID(int iid, int did){
        if(Data != null && !Data.CUSTOM_SKILL_INVENTORY.IsNullOrEmpty() && Data.CUSTOM_SKILL_INVENTORY.Any(x => x.id == iid))
        Data.CUSTOM_SKILL_INVENTORY.Where(x => x.id == iid).FirstOrDefault().diver_inventory_id = did;
    }
    
    public static OverDiveSkillData GetCustomSkillDataWithSkillID(int sid){
        Dictionary<int, OverDiveSkillData> overDiveSkillDictionary = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
        if(overDiveSkillDictionary.ContainsKey(sid))return overDiveSkillDictionary[sid];
        return null;
    }

    public static OverDiveSkillData GetCustomSkillDataWithInventoryID(int iid){
        if(iid == 0)return null;
        if(Data != null && !Data.CUSTOM_SKILL_INVENTORY.IsNullOrEmpty()){
            ServerClientAPI.ResponseData.CustomSkillInventory target = Data.CUSTOM_SKILL_INVENTORY.Where(x => x.id == iid).FirstOrDefault();
            if(target != null){
            Dictionary<int, OverDiveSkillData> overDiveSkillDictionary = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
            if(overDiveSkillDictionary.ContainsKey(target.skill_id))return overDiveSkillDictionary[target.skill_id];
            }
        }
        return null;
    }

    public static List<OverDiveSkillData> GetCustomSkillListWithInventoryIDs(List<int> list){
        List<OverDiveSkillData> l = new List<OverDiveSkillData>();
        if(list.IsNullOrEmpty())return null;
        foreach(var id in list){
            OverDiveSkillData od = GetCustomSkillDataWithInventoryID(id);
            if(od != null)l.Add(od);
        }
        return l;
    }


    public static void SetCustomSkillWithInventoryID(int sid, int iid){
        if(Data != null && !Data.CUSTOM_SKILL_INVENTORY.IsNullOrEmpty() && Data.CUSTOM_SKILL_INVENTORY.Any(x => x.id == iid))
        Data.CUSTOM_SKILL_INVENTORY.Where(x => x.id == iid).FirstOrDefault().skill_id = sid;
    }

    public static void UpdateListWithSort(){
        switch((Constant.Sort.CustomSkill)SaveData.Data.SortTypeCustomSkill){
            case Constant.Sort.CustomSkill.Id:
                Data.CUSTOM_SKILL_INVENTORY = Data.CUSTOM_SKILL_INVENTORY.OrderBy(x => x.skill_id).ToList();
                break;
            case Constant.Sort.CustomSkill.Use:
                Data.CUSTOM_SKILL_INVENTORY = Data.CUSTOM_SKILL_INVENTORY.OrderBy(x => x.skill_id)
                    .OrderByDescending(x => x.diver_inventory_id).ToList();
                break;
            case Constant.Sort.CustomSkill.Grade:
                Data.CUSTOM_SKILL_INVENTORY = Data.CUSTOM_SKILL_INVENTORY.OrderBy(x => x.skill_id)
                    .OrderByDescending(x => x.diver_inventory_id)
                    .OrderByDescending(x => GetCustomSkillDataWithSkillID(x.skill_id).skill_grade).ToList();
                break;
            case Constant.Sort.CustomSkill.Atk:
                Data.CUSTOM_SKILL_INVENTORY = Data.CUSTOM_SKILL_INVENTORY.OrderBy(x => x.skill_id)
                    .OrderByDescending(x => x.diver_inventory_id)
                    .OrderByDescending(x => x.skill_atk).ToList();
                break;
            default:
                Data.CUSTOM_SKILL_INVENTORY = Data.CUSTOM_SKILL_INVENTORY.OrderBy(x => x.skill_id).ToList();
                break;
        }
    }
}
