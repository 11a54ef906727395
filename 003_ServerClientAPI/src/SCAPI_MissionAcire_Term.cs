using System.Linq;
using LitJson;

/// <summary>
/// Claims a daily or term mission; the reply is the term list.
/// </summary>
public class SCAPI_MissionAcire_Term : SCAPI_Base
{
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// currentStringParam is the mission's day and id.
		sc.createConnectGet_SID("/mission/term/acquire/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
	}

	public override bool Done(string res)
	{
		SCAPI_MissionList_Term.Data = JsonMapper.ToObject<SCAPI_MissionList_Term.Response>(res);
		return SCAPI_MissionList_Term.Data.RESULT == 1;
	}
}
