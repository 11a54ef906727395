/*
 * Common reply header: result code, client data version, regenerated token, current time, cache
 * version.
 */
namespace ServerClientAPI.ResponseData
{
    public class ResponseBase
    {
        public int RESULT;
        public int CLIENT_DATA_VER;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
		public int CACHE_DATA_VERSION;
    }
}
