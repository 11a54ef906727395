/*
 * Builds the conditions window for a ranking stage: loads the prefab, adds it under the
 * menu_sub_root object, copies the prefab's layer onto it, then fills it through its
 * RankingDetailCondition component. The title is set first. Rows follow in a fixed order: five
 * min/max ranges through AddRange, then rarity, diver ids and elements. With no stage data or no
 * play condition, the window shows only its title.
 */
using UnityEngine;

/// <summary>
/// The ranking stages' participation conditions: ShowParticipationConditionsPopup opens the
/// conditions window with one row for each condition the stage sets (a limit of 0 or an empty list
/// sets none).
/// </summary>
public static class ScoreRankingArchivedManager
{
	private const string PREFAB_CONDITION = "menu/menu_special_ranking/ranking_detail_condition";

	public static void ShowParticipationConditionsPopup(SCAPI_SpecialRankingStageDetail.RankingList data)
	{
		GameObject prefab = Resources.Load(PREFAB_CONDITION) as GameObject;
		GameObject obj = NGUITools.AddChild(GameObject.Find("menu_sub_root"), prefab);
		MenuUtil.SetLayer(obj, prefab.layer);
		MenuSpecialRanking.RankingDetailCondition window = obj.GetComponent<MenuSpecialRanking.RankingDetailCondition>();
		// Without the component, the added object is left with no title and no rows.
		if (window == null)
		{
			return;
		}
		MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
		window.SetTitle(message.Get("menu", "ranking_condition_title"));
		SCAPI_SpecialRankingStageDetail.StagePlayCondition cond = data != null ? data.STAGE_PLAY_CONDITION : null;
		if (cond == null)
		{
			return;
		}
		AddRange(window, message.Get("menu", "ranking_condition_user_rank"), cond.cond_user_rank_min, cond.cond_user_rank_max);
		AddRange(window, message.Get("menu", "ranking_condition_grade_level"), cond.cond_score_grade_level_min, cond.cond_score_grade_level_max);
		AddRange(window, message.Get("menu", "ranking_condition_level_sum"), cond.cond_diver_level_sum_min, cond.cond_diver_level_sum_max);
		AddRange(window, message.Get("menu", "ranking_condition_diver_level"), cond.cond_diver_level_min, cond.cond_diver_level_max);
		AddRange(window, message.Get("menu", "ranking_condition_party_member"), cond.cond_party_member_min, cond.cond_party_member_max);
		if (cond.cond_diver_rarity_fix == 1)
		{
			// The star count is the minimum plus one, so cond_diver_rarity_min 4 shows five stars.
			window.AddCondition(message.Get("menu", "ranking_condition_rarity"), new string('★', cond.cond_diver_rarity_min + 1));
		}
		if (cond.cond_diver_ids != null && cond.cond_diver_ids.Count > 0)
		{
			window.AddCondition(message.Get("menu", "ranking_condition_diver"), string.Empty, cond.cond_diver_ids);
		}
		if (cond.cond_diver_attributions != null && cond.cond_diver_attributions.Count > 0)
		{
			// Elements go as the fourth argument, with null in the diver id slot, so the window
			// can tell them apart from diver ids.
			window.AddCondition(message.Get("menu", "ranking_condition_element"), string.Empty, null, cond.cond_diver_attributions);
		}
	}

	/// <summary>
	/// A row "min ～ max"; a side of 0 is open.
	/// </summary>
	private static void AddRange(MenuSpecialRanking.RankingDetailCondition window, string title, int min, int max)
	{
		if (min <= 0 && max <= 0)
		{
			return;
		}
		// With min 10 and max 0 the body is "10 ～ ", and with min 0 and max 50 it is " ～ 50".
		string body = (min > 0 ? min.ToString() : string.Empty) + " ～ " + (max > 0 ? max.ToString() : string.Empty);
		window.AddCondition(title, body);
	}
}
