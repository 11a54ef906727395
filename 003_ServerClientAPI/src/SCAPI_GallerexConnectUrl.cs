/*
 * Requests the Gallerex connect URLs using the current session and token, and exposes the parsed
 * reply in the static Data. Done never lets a parse or helper exception escape. On any failure
 * Data becomes an empty Response whose DATA is null, and OnSuccessOneShot runs in every case.
 */
using UnityEngine;

public class SCAPI_GallerexConnectUrl : SCAPI_Base
{
	[System.Serializable]
	public class _DATA
	{
		public	string		mappingURL;
		public	string		transferURL;
	}

	public class Response
	{
		public	int			RESULT;
		public	string		ACCESS_TOKEN_REGEN;
		public	System.Int64	CURRENT_TIME;
		public	_DATA		DATA;
	}
	
	public static Response Data	= new Response();
	
	public SCAPI_GallerexConnectUrl() : base()
	{
	}
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;

		sc.createConnectPost( "/gallerex/connect/url/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN,
			null, null, null, null );
		return;
	}
	
	public override bool Done( string res )/// レスポンスの値が来ているので好きに使ってくだされ
	{
		try
		{
			Data = LitJson.JsonMapper.ToObject<Response>( res );

			UpdateTime( Data.CURRENT_TIME );
			UpdateToken( Data.ACCESS_TOKEN_REGEN );
			ResultCode( Data.RESULT );
		}
		catch( System.Exception )
		{
			// After a failure, callers reading Data.DATA get null instead of stale URLs.
			Data	= new Response();
		}
		finally
		{
			OnSuccessOneShot();
		}
		
		return true;
	}
}
