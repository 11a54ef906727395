/*
 * Fetches the stored high-score party for a ranking stage and rebuilds it as five DiverInfo
 * entries in SaveData.friendPartySets. Open clears that list before posting, and Done appends one
 * entry per slot. After a successful reply on an active connection the list holds five entries;
 * otherwise it stays empty. Each entry's promote values are the gap between the reported stats and
 * the base stats ServerClientDB gives for the same diver and level.
 */
using UnityEngine;
using System;
using DiverInfo = SaveData.DiverInfo;

public class SCAPI_SpecialRankingHighScore : SCAPI_Base
{
	[System.Serializable]
	public class diver_info
	{
		public int diverId;
		public int diverLevel;
		public int diverLife;
		public int diverAttack;
		public int diverHeal;
		public int diverSkillLevel;
		public int diverOverdiveCount;
	}

	[System.Serializable]
	public class _party_info
	{
		public diver_info diver1;
		public diver_info diver2;
		public diver_info diver3;
		public diver_info diver4;
		public diver_info diver5;

		/// <summary>
		/// Maps a 0-based slot index to diver1 through diver5; any other index returns null.
		/// </summary>
		public diver_info getDiverInfoFromIndex(int idx)
		{
			switch(idx)
			{
			case 0:
				return diver1;
			case 1:
				return diver2;
			case 2:
				return diver3;
			case 3:
				return diver4;
			case 4:
				return diver5;
			default:
				return null;
			}
		}
	}

	[System.Serializable]
	public class _HIGH_SCORE_INFO
	{
		public int goddess_id;
		public _party_info party_info = new _party_info();
	}

	[System.Serializable]
	public class SpecialRankingHighScore
	{
		public int RESULT;
		public _HIGH_SCORE_INFO HIGH_SCORE_INFO;
		public Int64 CURRENT_TIME;
	}

	static public SpecialRankingHighScore Data;

	public SCAPI_SpecialRankingHighScore()
	{
	}

	public override void Open()
	{
		sc = ServerClient.Instance;
		SaveData.friendPartySets.Clear();
		sc.createConnectPost_SID(
			"/rankingstage/detail/get/highscore/" +
			sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null );
	}

	private void setInfo(SaveData.DiverInfo info, diver_info di)
	{
		// An empty slot leaves the already-added DiverInfo at its defaults instead of removing it.
		if(di == null)
		{
			return;
		}

		var diverInfo = new SaveData.DiverInfo();
		diverInfo.DiverID = di.diverId;
		diverInfo.Level = di.diverLevel;
		// ServerClientDB fills this from the diver id and level, giving the base stats from which
		// the promote deltas below are derived.
		SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(diverInfo);

		info.DiverID = di.diverId;
		info.Level = di.diverLevel;
		info.Exp = 0;
		info.SkillLevel = di.diverSkillLevel;
		info.hp = di.diverLife;
		info.atk = di.diverAttack;
		info.heal = di.diverHeal;
		// For example, a reported attack of 1200 over a base atk of 1000 gives a promote of 200.
		info.diver_attack_promote = di.diverAttack - diverInfo.atk;
		info.diver_heal_promote = di.diverHeal - diverInfo.heal;
		info.diver_life_promote = di.diverLife - diverInfo.hp;
		info.overlap_count = di.diverOverdiveCount;
	}

	public override bool Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<SpecialRankingHighScore>(res);
		this.UpdateTime(Data.CURRENT_TIME);
		this.ResultCode(Data.RESULT);

		switch ((ResultCode)Data.RESULT) {
		case ResultCode.SUCCESS:
			if(ServerClient.Instance.ConnectActive)
			{
				for(int i = 0; i < 5; ++i)
				{
					DiverInfo info = new DiverInfo();
					SaveData.friendPartySets.Add(info);
					setInfo(info,Data.HIGH_SCORE_INFO.party_info.getDiverInfoFromIndex(i));
				}
			}
			return true;
		default:
			return true;
		}
	}

}
