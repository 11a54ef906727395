/*
 * Reads a transaction response into typed fields once the status check passes.
 */
using UnityEngine;

namespace Gallerex
{
	/// <summary>
	/// 商品取得 transaction.do DTO.
	/// </summary>
	
	public class TransactionDTO : Gallerex.GALLANO.BaseDTO
	{
		public string Status;
		
		public string TransactionID;
		
		public long Time;
		
        public string RID;

		/// <summary>
		/// JSONの読み込み.
		/// </summary>
		public TransactionDTO (string json)
		{
            Update(json);

            // On a response that is not ok, the fields keep their defaults (null strings, zero
            // Time). The inherited error field then holds the code and message.
            if (!isOK())
            {
                return;
            }

            Status = (string)deserializedData["status"];

			TransactionID = (string)deserializedData["transaction_id"];

			// Time must be a boxed long, or the unboxing cast throws.
			Time =(long) deserializedData["time"];

            RID = (string)deserializedData["rid"];
		}    
	}

}
