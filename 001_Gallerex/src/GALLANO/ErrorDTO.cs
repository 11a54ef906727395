/*
 * Maps server error codes to Japanese messages and checks the status field of JSON responses.
 * Check(string) parses the JSON and passes the result to Check(IDictionary). That method returns
 * an empty ErrorDetail for "ok", and otherwise the code with its looked-up message.
 * StatusCheck.isOK answers only true or false and turns parse failures into false.
 */
using System.Collections;
using System.Collections.Generic;
using Gallerex;
using Gallerex.GALLANO;

namespace Gallerex.GALLANO
{
	/// <summary>
	/// Error DTO
	/// </summary>
	enum Error			{
		PURCHACE_ERROR ,
		TIMEOUT,
		CANCEL,
	}

    public struct ErrorDetail
    {
        public long Code;
        public string Detail;
    }
	
	public class ErrorDTO
	{
        /// <summary>
        /// Codes missing from this table get the fallback message that Check sets.
        /// </summary>
        public static Dictionary<long, string> errorCode = new Dictionary<long, string>
    {
        {10020100,"入力チェックエラー"},
        {10020101, "セッションID作成に失敗"},
        {10020102, "PF情報とアプリ情報が矛盾"},
        {10020103, "外部PFユーザ情報を取得できない"},
        {10020104, "既に他のpfuidと紐付いている"},
        {10020105, "既に他のappuidと紐付いている"},
        {10020106, "存在しない共通ユーザID"},

        {10120102, "注文ID取得エラー"},
        {10120103, "二重注文エラー"},
        {10120106, "マーケット商品に対応する仮想通貨商品がない"},
    };

		private ErrorDTO()
		{

		}

        public static ErrorDetail Check(IDictionary data)
        {
            string status = (string)data["status"];
            Logger.Log(status);

            if (status == "ok")
            {
                // In the ok case the result has Code 0 and a null Detail.
                return new ErrorDetail();
            }

            ErrorDetail ed = new ErrorDetail();
            IDictionary error = (IDictionary)data["error"];
            // The unboxing cast requires a boxed long, as in BaseDTO.
            ed.Code = (long) error["code"];
            if (errorCode.ContainsKey(ed.Code))
            {
                ed.Detail = errorCode[ed.Code];
            }
            else {
                ed.Detail = "エラーコード不定";
            }
            return ed;
        }
        public static ErrorDetail Check(string json)
        {
            IDictionary data = (IDictionary)Json.Deserialize(json);
            return Check(data);
        }
	}

    class StatusCheck
    {
        public static bool isOK(string json)
        {
            IDictionary data;
            // Parse exceptions and a result that is not a dictionary both land in the catch. They
            // are logged there and count as not OK.
            try {
                data = (IDictionary)Json.Deserialize(json);
            }
            catch (System.Exception e) {
                Logger.Log(e);
                return false;
            }
            
            string status = (string)data["status"];

            if (status == "ok")
            {
                 return true;
            }
            return false;
        }
    }
}
