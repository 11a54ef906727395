/*
 * Fetches the overdive skill master list. On success, while the connection is active, it rebuilds
 * RootController's skill dictionary keyed by id. Each entry is converted with Cast. If that
 * conversion throws, the error is logged and the raw entry is kept instead.
 */
using System.Collections.Generic;
using UnityEngine;


public class SCAPI_GameDataOverDiveSkill : SCAPI_Base
{
    [System.Serializable]
    public class JSON_OverDiveSkillData
    {
        public int RESULT;
        public GAME_DATA GAME_DATA;
    }

    [System.Serializable]
    public class GAME_DATA
    {
        /// <summary>
        /// The name must equal the JSON key for JsonUtility to fill it.
        /// </summary>
        public List<OverDiveSkillData> gameDataDiverOverdiveSkillMaster;
    }

    public static JSON_OverDiveSkillData Data = null;

    public SCAPI_GameDataOverDiveSkill() : base()
    {
    }

    public override bool Done(string res)
    {
        Data = UnityEngine.JsonUtility.FromJson<JSON_OverDiveSkillData>(res);
        if (Data.RESULT == (int)ServerClientAPI.ResultCode.SUCCESS)
        {
            if (ServerClient.Instance.ConnectActive)
            {
                // Built as a new dictionary and assigned once at the end, so the root dictionary
                // is replaced whole rather than mutated.
                Dictionary<int, OverDiveSkillData> dictionary = new Dictionary<int, OverDiveSkillData>();
                foreach (var t in Data.GAME_DATA.gameDataDiverOverdiveSkillMaster)
                {
                    try
                    {
                        // Uses the indexer instead of Add, so a duplicate id overwrites the
                        // earlier entry and does not throw.
                        dictionary[t.id] = t.Cast();
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogErrorFormat("SCAPI_GameDataOverDiveSkill: Failed cast to {0} (id = {1}). {2}", t.prog_id, t.id, e.Message);
                        // Falling back to the unconverted entry keeps the id resolvable even when
                        // Cast fails.
                        dictionary[t.id] = t;
                    }
                }
                RootController.Instance.overDiveSkillDictionary = dictionary;
            }

            return true;
        }
        return false;
    }

    public override void Open()
    {
        ServerClient.Instance.createConnectGet("/config/gamedata/diver_od_skill_master", null);
    }
}
