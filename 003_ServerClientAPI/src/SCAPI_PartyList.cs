/*
 * Fetches the user's seven party slots and mirrors them into SaveData and the global diver list.
 * Done passes time, token and result to the base helpers. On SUCCESS with an active connection, it
 * calls setInfo with the first entry of each list from party0 to party6, which fills partySets by
 * slot index. It then rebuilds GlobalParamObject.divers from party 0's four members.
 * OnSuccessOneShot runs only on SUCCESS, even when ConnectActive is false.
 */
using UnityEngine;
using System.Collections.Generic;

public class SCAPI_PartyList : SCAPI_Base
{
	[System.Serializable]
	public class _USER_PARTY
	{
		public int				party_id;						// パーティID
		public int				party_no;						// パーティ番号
		public string			party_name;						// パーティ名称
		public int				party_active_flag;				// パーティ利用フラグ
		public int				diver_inven_id_0;				// 装備ダイバー０インベントリID
		public int				diver_inven_id_1;				// 装備ダイバー１インベントリID
		public int				diver_inven_id_2;				// 装備ダイバー２インベントリID
		public int				diver_inven_id_3;				// 装備ダイバー３インベントリID
		public int				party_play_count;				// パーティ使用回数
		public System.Int64		created_at;
		public System.Int64		goddess_inventory_id;			// 装備女神インベントリID
		public int				goddess_id;						// 装備女神ID
	};
	
	[System.Serializable]
	public class _USER_PARTY_LIST
	{
		public List<_USER_PARTY> party0 = new List<_USER_PARTY>();
		public List<_USER_PARTY> party1 = new List<_USER_PARTY>();
		public List<_USER_PARTY> party2 = new List<_USER_PARTY>();
		public List<_USER_PARTY> party3 = new List<_USER_PARTY>();
		public List<_USER_PARTY> party4 = new List<_USER_PARTY>();
		public List<_USER_PARTY> party5 = new List<_USER_PARTY>();
		public List<_USER_PARTY> party6 = new List<_USER_PARTY>();
	};

	[System.Serializable]
	public class UserPartyList
	{
		public int RESULT;
		public _USER_PARTY_LIST USER_PARTY_LIST;
		public string ACCESS_TOKEN_REGEN;
		public System.Int64 CURRENT_TIME;
	}

	public static UserPartyList Data;

	public SCAPI_PartyList() : base()
	{
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID( "/user/party/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN );
	}
	/// <summary>
	/// Grows partySets with empty PartyInfo entries until index pid exists, and replaces a null
	/// slot. For example, with 2 entries and pid 4, three entries are appended first.
	/// </summary>
	void setInfo(int pid, _USER_PARTY up)
	{
		SaveData.GameData data = SaveData.Data;
		while (data.partySets.Count <= pid) data.partySets.Add(new SaveData.PartyInfo());
		if (data.partySets[pid] == null)
		{
			data.partySets[pid] = new SaveData.PartyInfo();
		}
		data.partySets[pid].party_id = up.party_id;
		// The server sends diver inventory IDs, and they are stored as indices through
		// DiverInventoryIDToIndex.
		data.partySets[pid].partys[0] = SaveData.DiverInventoryIDToIndex(up.diver_inven_id_0);
		data.partySets[pid].partys[1] = SaveData.DiverInventoryIDToIndex(up.diver_inven_id_1);
		data.partySets[pid].partys[2] = SaveData.DiverInventoryIDToIndex(up.diver_inven_id_2);
		data.partySets[pid].partys[3] = SaveData.DiverInventoryIDToIndex(up.diver_inven_id_3);
		data.partySets[pid].goddess_inventory_id = (int)up.goddess_inventory_id;
		// A goddess_id of 0 from the server is stored as 1.
		data.partySets[pid].goddess_id = (up.goddess_id==0) ? 1 : up.goddess_id;
		
		// A party's goddess is one the player owns: the goddess list holds it once, its episode
		// from the goddess master.
		GoddessesData.GoddessData goddess;
		// The master lookup uses the raw up.goddess_id, not the defaulted value stored just above.
		// A nonpositive inventory ID skips the addition.
		if (0 < up.goddess_inventory_id && SaveData.GetGoddessInfoInventoryID((int)up.goddess_inventory_id) == null
			&& SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets.TryGetValue(up.goddess_id, out goddess))
		{
			data.goddessList.Add(new SaveData.GoddessInfo { GoddessID = goddess.id, InventoryGID = (int)up.goddess_inventory_id, EpisodeID = goddess.episode_id });
		}

		// If several parties are active, the last one processed (slot order 0 to 6) sets
		// setGoddess.
		if(0 < up.party_active_flag)
		{
			SaveData.Data.setGoddess = up.goddess_id;
		}
	}

	public override bool Done( string res ) // レスポンスの値が来ているので好きに使ってくだされ
	{
		Data = LitJson.JsonMapper.ToObject<UserPartyList>( res );

		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode( Data.RESULT );

		if( Data.RESULT == (int)EResult.SUCCESS )
		{
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				// Each list is indexed at [0], so an empty or missing list throws here, before
				// divers is rebuilt.
				setInfo(0, Data.USER_PARTY_LIST.party0[0]);
				setInfo(1, Data.USER_PARTY_LIST.party1[0]);
				setInfo(2, Data.USER_PARTY_LIST.party2[0]);
				setInfo(3, Data.USER_PARTY_LIST.party3[0]);
				setInfo(4, Data.USER_PARTY_LIST.party4[0]);
				setInfo(5, Data.USER_PARTY_LIST.party5[0]);
				setInfo(6, Data.USER_PARTY_LIST.party6[0]);

				SingletonMonoBehaviour<GlobalParamObject>.Instance.divers.Clear();
				// Only positive party-0 indices are added, so divers can hold fewer than four
				// entries.
				for (int i = 0; i < 4; i++)
				{
					int index = SaveData.GetPartySetsIndex(0, i);
					if (0 < index)
						SingletonMonoBehaviour<GlobalParamObject>.Instance.divers.Add(index);
				}

			}

			OnSuccessOneShot();

			return true;
		}
		// On failure, neither SaveData nor OnSuccessOneShot is touched.
		return false;
	}
}
