/*
 * Sends the user's profile message text to the server and handles the JSON reply. Open builds the
 * request path from the shared ServerClient's session ID, access token and escaped text, and Done
 * stores the reply in the static Data, syncs time and token, and picks a callback by RESULT.
 */
using UnityEngine;
using System;

public class SCAPI_UserProfileMessage :  SCAPI_Base  {
	//----------------------------------------------------------------------------------
	// 	Result
	//----------------------------------------------------------------------------------
	//	 1 : 成功
	//	-9005 : 指定したユーザにメッセージを送る権限が無い
	//	-9112 : 編集不可能な文字列が含まれている


	// 受け取るデータ

	[System.Serializable]
	public class UserMessage
	{
		public int	RESULT;					// 実行結果
		public string ACCESS_TOKEN_REGEN;	// 新しいアクセストークン
		public long CURRENT_TIME;			// サーバーの現在の時間（UnixTimeStamp）
	}

	// 参照用データ
	public static UserMessage Data = new UserMessage();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		
		string param = WWW.EscapeURL(sc.currentStringParam);
		if(param != null)
			param = param.Replace("+", "%20");

		sc.createConnectPost_Enc_SID("/user/profile/update/userMessage/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+param, null);
	}

	public override bool Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<UserMessage>(res);

		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		
		ResultCode(Data.RESULT);
		
		switch(Data.RESULT)
		{
		case 1:
			OnSuccessOneShot();
			return true;
		case -9005:
		case -9112:
			OnErrorOneShot();
			return true;
		// Done returns false only for this code and true for every other result.
		case -9991:
			// アクセストークン再生成
			return false;
		default:
			return true;
		}
	}
}
