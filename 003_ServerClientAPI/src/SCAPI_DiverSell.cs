/*
 * Sends a diver sell request. On RESULT 1 it fires OnSuccessOneShot, then, if connected, replaces
 * the saved Money and ExChangePoint with the balances the server returns.
 */
using System;


// ダイバー売却API
public class SCAPI_DiverSell : SCAPI_Base
{
	public static DiverSell	Data;

	// 実行
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/diver/sell/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.currentStringParam);
	}
	
	// 受信完了
	public override bool Done( string res )
	{
		Data = LitJson.JsonMapper.ToObject<DiverSell>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);

		ResultCode(Data.RESULT);		// 処理結果

		if(Data.RESULT == 1){
			// The callback fires before the save balances below are written.
			OnSuccessOneShot();

			// 通信時のみ反映
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive ){
				SaveData.GameData	saveData = SaveData.Data;
				// Both balances are overwritten with server totals. DIVER_SELL_AMOUNT is not added
				// anywhere.
				saveData.Money = Data.GAME_COIN_BALANCE;
				saveData.ExChangePoint = Data.EXCHANGE_POINT_BALANCE;
			}
			
			return true;
		}
		
		return false;
	}

	[Serializable] 
	public class DiverSell {
		public int			RESULT;							// 処理状態
		public int			DIVER_SELL_AMOUNT;				// 獲得Moneyの合計
		public int			EXCHANGE_POINT_BALANCE;			// 交換所交換ポイント残量
		public int			GAME_COIN_BALANCE;				// ゲーム内通貨残量
		public string		ACCESS_TOKEN_REGEN;				// アクセストークン
		public long			CURRENT_TIME;					// クライアントから受け取ったタイムスタンプ
	};
}
