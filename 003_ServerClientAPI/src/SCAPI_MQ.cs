/*
 * Fetches the notice message list and stores the parsed reply in the static Data, which is null
 * until the first call. Done updates the server time, reports the result code and returns true
 * only for result 1. It does nothing else with the notices.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_MQ : SCAPI_Base {

	public static MQ_List Data;

	[Serializable]
	public class _MQ_NOTICE_LISTS
	{
		public int		id;
		public string 	notice_message;
		public long		enabled_at;
		public long		expired_at;
	}
	
	[Serializable]
	public class MQ_List
	{
		public	int		RESULT;
		public	List<_MQ_NOTICE_LISTS> MQ_NOTICE_LISTS = new List<_MQ_NOTICE_LISTS>();
		public	long	CURRENT_TIME;
	}


	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectGet("/notice/list/mq", null);
	}
	
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<MQ_List>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		
		switch(Data.RESULT)
		{
		case 1:
			return true;
		default :
			return false;
		}
	}
}
