using System.Collections.Generic;

namespace Gallerex.GALLANO
{
	/// <summary>
	/// The SDK's own error codes, the store's codes turned into them, and the messages for both
	/// these and the platform server's codes.
	/// </summary>
	public static class ErrorCode
	{
		public const long NETWORK_ERROR = 90000001;
		public const long CONNECTION_ERROR = 90000002;
		public const long TIMEOUT_ERROR = 90000003;
		public const long SDK_BANKINIT_ERROR = 90000101;
		public const long PURCHASE_ERROR = 90000201;
		public const long PURCHASE_USER_CANCEL = 90000202;
		public const long PURCHASE_NOT_FINISH_ERROR = 90000203;
		public const long PURCHASE_CONSUME_NOT_FINISH_ERROR = 90000204;
		public const long PURCHASE_NOT_FOUND = 90000205;

		public static Dictionary<long, string> ErrorDetail = new Dictionary<long, string>
		{
			{NETWORK_ERROR, "通信エラー"},
			{CONNECTION_ERROR, "ストアに接続できない"},
			{TIMEOUT_ERROR, "通信タイムアウト"},
			{SDK_BANKINIT_ERROR, "課金の初期化に失敗"},
			{PURCHASE_ERROR, "ストア決済エラー"},
			{PURCHASE_USER_CANCEL, "ユーザーによるキャンセル"},
			{PURCHASE_NOT_FINISH_ERROR, "前回の購入が完了していない"},
			{PURCHASE_CONSUME_NOT_FINISH_ERROR, "前回の購入の消費が完了していない"},
			{PURCHASE_NOT_FOUND, "未完了の購入がない"},

			{10120102, "注文ID取得エラー"},
			{10120103, "二重注文エラー"},
			{10120106, "マーケット商品に対応する仮想通貨商品がない"},
		};

		/// <summary>
		/// Turns a store's purchase result code into the SDK's: the store's user-cancel codes (1, and
		/// -1005 from the billing helper) become PURCHASE_USER_CANCEL, any other PURCHASE_ERROR.
		/// </summary>
		public static long ConvertCodeExToIn(int code)
		{
			if (code == 1 || code == -1005)
			{
				return PURCHASE_USER_CANCEL;
			}
			return PURCHASE_ERROR;
		}

		public static string GetErrorMessage(long code)
		{
			string message;
			if (ErrorDetail.TryGetValue(code, out message))
			{
				return message;
			}
			return "エラーコード不定";
		}
	}
}
