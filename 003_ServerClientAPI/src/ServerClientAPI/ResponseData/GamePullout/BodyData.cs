/*
 * Body holding only an AGGREGATE_DATA puzzle aggregate.
 */
namespace ServerClientAPI.ResponseData.GamePullout
{
	public class BodyData
	{
		public PuzzleAggregateData AGGREGATE_DATA;
	}
}
