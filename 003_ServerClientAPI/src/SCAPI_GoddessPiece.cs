/*
 * Fetches the goddess pieces held in one episode and grade mode. On success with an active
 * connection, each piece count is copied into the matching saved area.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The goddess pieces (1 to 6 per area) the player holds in an episode and grade mode.
/// </summary>
public class SCAPI_GoddessPiece : SCAPI_Base
{
	[System.Serializable]
	public class _GODDESS_PIECE
	{
		public int area_id;
		public int piece_type;
		public int piece_count;
	}

	[System.Serializable]
	public class GoddessPiece
	{
		public int RESULT;
		public List<_GODDESS_PIECE> GODDESS_PIECE_LIST = new List<_GODDESS_PIECE>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	public static GoddessPiece Data = new GoddessPiece();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// currentStringParam is the episode id and the grade mode.
		sc.createConnectGet_SID("/game/stage/get/goddesspiece/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
	}

	public override bool Done(string res)
	{
		// Data is replaced even when RESULT is a failure.
		Data = JsonMapper.ToObject<GoddessPiece>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		if (Data.RESULT == RESULT_OK) {
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
				foreach (_GODDESS_PIECE piece in Data.GODDESS_PIECE_LIST) {
					// A piece whose area is not in the save has no match here and is skipped.
					SaveData.AreaInfo area = SaveData.Data.areaList.Find(x => x.AreaId == piece.area_id);
					if (area != null) {
						// piece_type indexes the area's array of 7, so types 1 to 6 fit and index
						// 0 stays unused; area 3, type 2, count 5 sets that area's GoddessPiece[2]
						// to 5.
						area.GoddessPiece[piece.piece_type] = piece.piece_count;
					}
				}
			}
			return true;
		}
		return false;
	}
}
