/*
 * Serializable data for one area: neighbouring area IDs, a terminal flag, music, goddess placement
 * and lists of background, rail map, decoration and stage entries. Each list starts empty rather
 * than null. StageData.ToAreaStageInfo repackages one stage as MapData.AreaStageInfo.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AreaData
{
	public int id;
	public int episodeId;
	public int nextArea;
	public int prevArea;
	public bool terminal;
	public int bgmId;
	public GoddessData goddess;

	public List<BgData> bgList = new List<BgData>();
	public List<RailmapData> railList = new List<RailmapData>();
	public List<Decoration> decorationList = new List<Decoration>();
	public List<StageData> stageList = new List<StageData>();

	[Serializable]
	public class ImageDataBase
	{
		public string image;
		public int width;
		public int height;
	}

	[Serializable]
	public class BgData : ImageDataBase
	{
		public List<ImageDataBase> overlay = new List<ImageDataBase>();
	}

	[Serializable]
	public class RailmapData : ImageDataBase
	{
	}

	[Serializable]
	public class StageData
	{
		public int id;
		public int x;
		public int y;
		public int rewardId;
		public string stageDataXML;
		public MapData.StageInfo stageInfo;
		public MapData.StageReward stageReward;

		/// <summary>
		/// The fields are renamed on the way across: stageDataXML becomes set and id becomes
		/// stageId. The info and reward values are passed through unchanged.
		/// </summary>
		public MapData.AreaStageInfo ToAreaStageInfo()
		{
			return new MapData.AreaStageInfo {
				info = stageInfo,
				reward = stageReward,
				set = stageDataXML,
				stageId = id
			};
		}
	}

	[Serializable]
	public class GoddessData
	{
		public int id;
		public string image;
		public int x;
		public int y;
	}

	[Serializable]
	public class Decoration : ImageDataBase
	{
		public int id;
		public string prefab;
		public int rotate;
		public float size = 1;
		public int amount = 1;
	}
}
