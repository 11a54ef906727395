using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The story map's areas and stages, taken from the map data into the save.
/// </summary>
public static partial class SaveData
{
	/// <summary>
	/// Last area id of episode 1's normal map (the same as MenuStageSelect's); later ids are hard.
	/// </summary>
	private const int LAST_AREA_ID_NORMAL = 13;

	/// <summary>
	/// Starts a fresh save with the story map's stages, the first stage open, and writes it.
	/// </summary>
	public static void CreateSaveFile()
	{
		Data = new GameData();
		UpdateStageInfo();
		StageInfo first = Stage(1, GradeMode.NORMAL, 1);
		if (first != null) {
			SetStageFlag(first, FLAG.OPEN);
		}
		Save();
	}

	/// <summary>
	/// Rebuilds the area list from the map data: episode 1 from AreaSets (areas up to
	/// LAST_AREA_ID_NORMAL are normal, the rest hard), later episodes from
	/// AreaDataList. Stage numbers count from 1 in map order per episode and grade mode. The
	/// state of stages and areas already saved is kept.
	/// </summary>
	public static void UpdateStageInfo()
	{
		MapData mapData = SingletonMonoBehaviour<RootController>.Instance.mapData;
		List<AreaInfo> oldList = Data.areaList;
		Data.areaList = new List<AreaInfo>();

		foreach (var area in mapData.AreaSets.OrderBy(x => x.Key)) {
			GradeMode mode = (area.Value.id <= LAST_AREA_ID_NORMAL) ? GradeMode.NORMAL : GradeMode.HARD;
			AddArea(oldList, area.Value.id, 1, mode, area.Value.stageList.Select(x => x.stageId));
		}
		foreach (var area in mapData.AreaDataList.OrderBy(x => x.Key)) {
			AddArea(oldList, area.Key, area.Value.episodeId, GradeMode.NORMAL, area.Value.stageList.Select(x => x.id));
		}
	}

	private static void AddArea(List<AreaInfo> oldList, int areaId, int episodeId, GradeMode mode, IEnumerable<int> stageIds)
	{
		AreaInfo area = oldList.Find(x => x.AreaId == areaId) ?? new AreaInfo();
		List<StageInfo> oldStages = area.Stage;
		area.AreaId = areaId;
		area.EpisodeId = episodeId;
		area.Stage = new List<StageInfo>();

		int stageNo = GetStageMax(episodeId, mode);
		foreach (int stageId in stageIds) {
			StageInfo stage = oldStages.Find(x => x.StageId == stageId) ?? new StageInfo();
			stage.StageId = stageId;
			stage.StageNo = ++stageNo;
			stage.EpisodeId = episodeId;
			stage.AreaId = areaId;
			stage.GradeMode = mode;
			area.Stage.Add(stage);
		}
		Data.areaList.Add(area);
	}
}
