using System.Collections.Generic;

/// <summary>
/// Evolves a diver with its material; the reply carries the new diver.
/// </summary>
public class SCAPI_DiverEvolve : SCAPI_Base
{
	public static DiverEvolve Data;

	[System.Serializable()]
	public class DiverEvolve
	{
		public int RESULT;
		public int GAME_COIN;
		public SCAPI_DiverEvolveMulti._NEW_DIVER NEW_DIVER;
		public List<int> RELEASE_OD_SKILL_ID = new List<int>();
		public bool IS_CUSTOM_SKILL_RELEASE;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	protected virtual string Path
	{
		get { return "/diver/evolve/"; }
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// currentStringParam is the base diver's and the material's inventory ids.
		sc.createConnectPost_SID(Path + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}

	public override bool Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<DiverEvolve>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		if (Data.RESULT == RESULT_OK) {
			OnSuccessOneShot();
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
				SaveData.Data.Money = (CheckedInt)Data.GAME_COIN;
			}
			return true;
		}
		return false;
	}
}

/// <summary>
/// The evolution that raises the diver's parameters; the client rebuilds the diver itself.
/// </summary>
public class SCAPI_DiverEvolveParameter : SCAPI_DiverEvolve
{
	protected override string Path
	{
		get { return "/diver/evolve/parameter/"; }
	}
}
