/*
 * Two holders: a user's episode-2 grade point progress with the next unlock point, and a
 * scenario's title, description and unlock point.
 */
namespace ServerClientAPI.ResponseData
{
	public class USER_GRADE_POINT_EP2
    {
    	public int play_scenario_ep2;
        public int current_grade_point_ep2;
        public int next_unlock_grade_point_ep2;
        public int unlocked_scenario_no;
    }

    public class SCENARIO_DATA_EP2
    {
        public string title;
        public string description;
        public int unlock_point;
    }
}
