/*
 * Requests event-stage level lists through a shared base class. The term variant sends a session
 * POST, while the week variant uses createConnectGet. Both Open methods set Data.RESULT to 0 after
 * starting the request, so Data must already exist.
 */
using ServerClientAPI.ResponseData;

//--------

public class SCAPI_EventStageLevelListTerm : SCAPI_EventStageLevelList_Base {
    public override void Open() {
        sc = ServerClient.Instance;
        sc.createConnectPost_SID("/game/specialstage/list/get/grade/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
        Data.RESULT = 0;
    }
}

//--------

public class SCAPI_EventStageLevelListWeek : SCAPI_EventStageLevelList_Base {
    public override void Open() {
        sc = ServerClient.Instance;
        sc.createConnectGet("/game/weekstage/list/get/grade/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
        Data.RESULT = 0;
    }
}
