/*
 * Marks the stage special and posts a substory start request; the inherited code handles the
 * reply.
 */
using LitJson;

public class SCAPI_GameStartSubstory : SCAPI_GameStart
{
	public override void Open()
	{
		specialStage = true;

		sc = ServerClient.Instance;
		sc.createConnectPost_SID_EBP("/game/substory/start/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, EBP, null, null);
	}
}
