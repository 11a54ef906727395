/*
 * One serial-code event: master id, title, registration limit, language code, start and end,
 * banner url, display flag and order.
 */
namespace ServerClientAPI.ResponseData
{
    [System.Serializable]
    public class SerialCodeEvents
    {
        public int serial_master_id;
		public string event_title;
		public int regist_limit_count;
		public string language_code;
		public long start_at;
		public long end_at;
		public string banner_url;
		public int display_flag;
		public int orderby_no;
    }
}
