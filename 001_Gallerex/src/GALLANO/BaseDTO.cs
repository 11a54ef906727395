/*
 * Holds a parsed JSON response and turns a status other than "ok" into an ErrorDetail. Update must
 * run before isOK, because isOK reads the dictionary that Update stores. TransactionDTO relies on
 * this order.
 */
using System.Collections;
using System.Collections.Generic;
namespace Gallerex.GALLANO
{
    /// <summary>
    /// DTO
    /// </summary>
    public class BaseDTO
    {
        public ErrorDetail error;

        protected IDictionary deserializedData;

        public void Update (string json){
            deserializedData = (IDictionary)Json.Deserialize (json);
        }

        /// <summary>
        /// Returns true only when status is exactly "ok". Any other value, including a missing or
        /// null status, also fills the error field as a side effect.
        /// </summary>
        public bool isOK(){
            string status = (string)deserializedData["status"];
            if (status == "ok") {
                return true;
            } else {
                DeserializeError(deserializedData);
                return false;
            }
        }

        public void DeserializeError(string json){
            deserializedData = (IDictionary)Json.Deserialize (json);
            DeserializeError(deserializedData);
        }

        /// <summary>
        /// Returns early for an "ok" status, so the error field keeps whatever value it already
        /// had.
        /// </summary>
        public void DeserializeError(IDictionary data){

            string status = (string)data["status"];

            if (status == "ok") {
                return;
            }

            ErrorDetail error = new ErrorDetail ();
            IDictionary error_detail = (IDictionary)data["error"];
            // This is an unboxing cast, so the code must be stored as a boxed long. An int or
            // double there throws InvalidCastException.
            error.Code = (long)error_detail["code"];
            if(ErrorCode.ErrorDetail.ContainsKey(error.Code)){
                error.Detail = ErrorCode.ErrorDetail[error.Code];
            }else{
                error.Detail = "エラーコード不定";
            }

            this.error = error;
        }
    }
}
