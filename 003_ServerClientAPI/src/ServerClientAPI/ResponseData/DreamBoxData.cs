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
		/// Both MediaId and SpotNo always return the Android values, even though iOS fields are
		/// also parsed.
		/// </summary>
		public string MediaId { get { return box_media_id_android; } } 
		public int SpotNo     { get { return box_spot_no_android; } }

		 /// <summary>
		 /// Parsed from the response like the box_ fields above.
		 /// </summary>
		 public long next_play_at;
		 public int box_enable_flg;
	}
}
