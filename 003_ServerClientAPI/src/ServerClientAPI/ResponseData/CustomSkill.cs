/*
 * Three plain classes: an owned custom skill tied to a diver inventory id and slot, one reinforce
 * level with its coin cost and success and failure rates, and a grade with its release_od value.
 */
namespace ServerClientAPI.ResponseData {
	//=================================================
	//================ カスタムスキル所持一覧 ================
	//=================================================
	public class CustomSkillInventory {
		public int	id;
		public int	skill_id;
		public int	diver_inventory_id;
		public int	slot_id;
		public int	skill_atk;

		}
	
	//=================================================
	//================ カスタムスキル強化情報 ================
	//=================================================
	public class CustomSkillReinforce {
		public int		level;
		public int		use_coin;
		/// <summary>
		/// The rates are doubles, unlike every other field in these classes.
		/// </summary>
		public double	rate_success;
		public double	rate_failure;
		}

	//============================================
	//================ ランク情報 ================
	//============================================
	public class CustomSkillGrade {
		public int	grade;
		public int	release_od;
		}
}
