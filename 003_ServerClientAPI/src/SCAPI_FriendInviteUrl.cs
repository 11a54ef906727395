/*
 * Fetches one invite URL per Space value by repeating the same sequence step. The constructor
 * positions an enumerator on the first value. Open requests that space's URL, and Done stores it
 * in the matching field of the static Data. Next advances to the following space, or after the
 * last one rewinds and hands control to the base sequence.
 */
using LitJson;

public class SCAPI_FriendInviteUrl : SCAPI_Base
{
	[System.Serializable]
	public class Response
	{
		public string status;
		public string invite_url;
		public string rid;
		public int time;
	}
	
	private enum Space {
		Line = 1,
		Twitter = 3,
		Other = 6,
	}

	public class InviteUrls
	{
		public string Line;
		public string Twitter;
		public string Other;
	}

	public static InviteUrls Data = new InviteUrls();
	
	private Response response;
	private System.Collections.Generic.IEnumerator<Space> spaces;
	
	public SCAPI_FriendInviteUrl()
	{
		// GetValues returns the values ordered by number, so the requests go Line (1), then
		// Twitter (3), then Other (6).
		spaces = ((System.Collections.Generic.IEnumerable<Space>)System.Enum.GetValues(typeof(Space))).GetEnumerator();
		spaces.MoveNext();
	}
	
	public override bool Done(string res)
	{
		response = JsonMapper.ToObject<Response>(res);
		// A reply without status "ok" returns false and leaves that space's field unchanged.
		if(response.status != "ok"){
			return false;
		}
		
		switch(spaces.Current)
		{
			case Space.Line:	
				Data.Line = response.invite_url;	
				break;
			case Space.Twitter:	
				Data.Twitter = response.invite_url;	
				break;
			case Space.Other:	
				Data.Other = response.invite_url;	
				break;
		}
		return true;
	}
	
	public override ServerClient.SEQ Next()
	{
		// Example: after the Line request, MoveNext lands on Twitter and FRIEND_INVITE_URL runs
		// again. After Other, it fails.
		if(spaces.MoveNext())
		{
			return ServerClient.SEQ.FRIEND_INVITE_URL;
		}
		else
		{
			// Rewinding and stepping back to the first value lets the same instance run the whole
			// cycle again.
			spaces.Reset();
			spaces.MoveNext();
			return base.Next();
		}
	}
	
	public override void Open()
	{
		sc = ServerClient.Instance;
		
		sc.createConnectGet_Zero(
			string.Format(
				"/invite/apps/{0}/appusers/{1}/invite_url?space_id={2}&invite_code={3}",
				sc.SYVERIO_GALLEREX_GAME_ID, sc.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID, (int)spaces.Current, SaveData.Data.INVITE_CODE
				)
			);
	}
}
