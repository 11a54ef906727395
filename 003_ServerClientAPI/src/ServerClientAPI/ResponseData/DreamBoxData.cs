using System;

namespace ServerClientAPI.ResponseData
{
	[System.Serializable]
	public class DreamBoxData
	{
		public int id;
		public string box_nametest;
		public long box_start_at;
		public long box_end_at;
		public int box_spot_no_ios;
		public string box_media_id_ios;
		public int box_spot_no_android;
		public string box_media_id_android;
		public string box_banner_url;
		public long box_interval_time;
		/// <summary>
		/// MediaId and SpotNo return the iOS values on iOS builds and the Android values
		/// otherwise.
		/// </summary>
#if UNITY_IOS
		public string MediaId { get { return box_media_id_ios; } } 
		public int SpotNo     { get { return box_spot_no_ios; } }
#else
		public string MediaId { get { return box_media_id_android; } } 
		public int SpotNo     { get { return box_spot_no_android; } }
#endif

		 /// <summary>
		 /// Parsed from the response like the box_ fields above.
		 /// </summary>
		 public long next_play_at;
		 public int box_enable_flg;
	}
}
