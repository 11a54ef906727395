/*
 * One owned diver record: row id, owner, diver id, level, skill level, overlap reinforce count,
 * new flag, image string and three promote values.
 */
namespace ServerClientAPI.ResponseData
{
    public class GetDiverInfos
    {
        public int id;
        public int user_id;
        public int diver_id;
        public int diver_level;
        public int diver_skill_level;
        public int diver_overlap_reinforce_count;
        public int isNewDiver;

		public string img_chb;
		
		 public int diver_life_promote;
		 public int diver_attack_promote;
		 public int diver_heal_promote;
    }
}
