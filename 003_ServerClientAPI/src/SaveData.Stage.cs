using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The story stages' state: open and clear flags, crowns, high scores and treasure boxes, by area.
/// </summary>
public static partial class SaveData
{
	private static IEnumerable<StageInfo> AllStages()
	{
		return Data.areaList.SelectMany(x => x.Stage);
	}

	/// <summary>
	/// The stage of this id, or null.
	/// </summary>
	public static StageInfo Stage(int stageId)
	{
		return AllStages().FirstOrDefault(x => x.StageId == stageId);
	}

	/// <summary>
	/// Episode 1's stage of this number in the grade mode, or null.
	/// </summary>
	public static StageInfo Stage(GradeMode mode, int stageNo)
	{
		return Stage(1, mode, stageNo);
	}

	public static StageInfo Stage(int episodeId, GradeMode mode, int stageNo)
	{
		return AllStages().FirstOrDefault(x => x.EpisodeId == episodeId && x.GradeMode == mode && x.StageNo == stageNo);
	}

	/// <summary>
	/// The area holding episode 1's stage of this number, or null.
	/// </summary>
	public static AreaInfo AreaFromStageNo(GradeMode mode, int stageNo)
	{
		StageInfo stage = Stage(mode, stageNo);
		return (stage != null) ? Data.areaList.Find(x => x.AreaId == stage.AreaId) : null;
	}

	/// <summary>
	/// Episode of the stage; 0 for an unknown stage.
	/// </summary>
	public static int EpisodeID(int stageId)
	{
		StageInfo stage = Stage(stageId);
		return (stage != null) ? stage.EpisodeId : 0;
	}

	/// <summary>
	/// Number of stages of the episode in the grade mode.
	/// </summary>
	public static int GetStageMax(int episodeId, GradeMode mode = GradeMode.NORMAL)
	{
		return AllStages().Count(x => x.EpisodeId == episodeId && x.GradeMode == mode);
	}

	/// <summary>
	/// Highest cleared normal stage id of the episode; 0 before the first clear.
	/// </summary>
	public static int GetClearedStageMax(int episodeId)
	{
		return AllStages().Where(x => x.EpisodeId == episodeId && x.GradeMode == GradeMode.NORMAL && IsClearStage(x))
			.Select(x => x.StageId).DefaultIfEmpty(0).Max();
	}

	/// <summary>
	/// True once every normal stage of episode 1 is cleared.
	/// </summary>
	public static bool IsAllClearEpisode1
	{
		get {
			var stages = AllStages().Where(x => x.EpisodeId == 1 && x.GradeMode == GradeMode.NORMAL).ToList();
			return stages.Count > 0 && stages.All(IsClearStage);
		}
	}

	public static void SetStageFlag(StageInfo stage, FLAG flag)
	{
		stage.Flag |= flag;
	}

	public static void ClearStageFlag(StageInfo stage, FLAG flag)
	{
		stage.Flag &= ~flag;
	}

	public static bool IsClearStage(StageInfo stage)
	{
		return stage != null && (stage.Flag & FLAG.CHECK) != 0;
	}

	public static bool IsClearStage(int stageId)
	{
		return IsClearStage(Stage(stageId));
	}

	public static bool IsOpenStage(StageInfo stage)
	{
		return stage != null && (stage.Flag & FLAG.OPEN) != 0;
	}

	public static bool IsOpenStage(int stageId)
	{
		return IsOpenStage(Stage(stageId));
	}

	public static bool IsOpenStage(GradeMode mode, int stageNo)
	{
		return IsOpenStage(Stage(mode, stageNo));
	}

	/// <summary>
	/// True when a stage of the area is open.
	/// </summary>
	public static bool IsOpenArea(int areaId)
	{
		AreaInfo area = Data.areaList.Find(x => x.AreaId == areaId);
		return area != null && area.Stage.Any(IsOpenStage);
	}

	/// <summary>
	/// Marks treasure box slot 0-3 of the stage as dropped, or slot 4 as all dropped.
	/// </summary>
	public static void SetDropBox(int stageId, int slot)
	{
		StageInfo stage = Stage(stageId);
		if (stage != null) {
			stage.DropBox |= 1 << slot;
		}
	}

	public static bool TestDropBox(int stageId, int slot)
	{
		StageInfo stage = Stage(stageId);
		return stage != null && (stage.DropBox & (1 << slot)) != 0;
	}

	public static void ClearDropBox()
	{
		foreach (StageInfo stage in AllStages()) {
			stage.DropBox = 0;
		}
	}

	public static void SetScoreInfo(int stageId, int stars, long highScore)
	{
		StageInfo stage = Stage(stageId);
		if (stage != null) {
			stage.StarNum = stars;
			stage.HighScore = highScore;
		}
	}

	public static void ClearScoreInfo()
	{
		foreach (StageInfo stage in AllStages()) {
			stage.StarNum = 0;
			stage.HighScore = 0;
		}
	}
}
