/*
 * Builds one row of a point reward list from the entry at a given index in
 * SCAPI_SpecialPointReward.Data. initItemWithIndex sets the point and description labels, the
 * highlight and the completion masks. It then hands the entry to setIcon, which copies the reward
 * fields into a MissionReward for the row's reward icon view.
 */
using System;
using UnityEngine;

public class PointRewardItem : MonoBehaviour
{
    [SerializeField] private GameObject _maskComplete;
    [SerializeField] private GameObject _iconClear;
    [SerializeField] private GameObject _maskHighlight;
    [SerializeField] private UILabel _msgPoint;
    [SerializeField] private UILabel _msgDesc;
    [SerializeField] private UIViewReward _rewardIcon;



    public void initItemWithIndex(int index)
    {
        SCAPI_SpecialPointReward._POINT_REWARD_LIST item = SCAPI_SpecialPointReward.Data.POINT_REWARD_LIST[index];
        // The n0 format adds group separators and no decimals, e.g. 12000 becomes "12,000 pt"
        // under an English culture.
        _msgPoint.text = String.Format("{0:n0} pt", item.target_point);
        _msgDesc.text = item.reward_description2;
        // The highlight is shown only for a positive design_flag, and zero or negative hides it.
        _maskHighlight.SetActive(0 < item.design_flag);
        setIcon(item);
        // Switches the completion masks to match this item's completion flag, so a reused row
        // does not keep them from an earlier item.
        if (item.complete_flag)
        {
            _maskComplete.SetActive(true);
            _iconClear.SetActive(true);
        }
        else
        {
            _maskComplete.SetActive(false);
            _iconClear.SetActive(false);
        }

    }

    private void setIcon(SCAPI_SpecialPointReward._POINT_REWARD_LIST info)
    {
        MissionReward r = new MissionReward();

        // The numeric category from the API entry is cast straight to the enum, so the values must
        // line up.
        r.reward_category = (MISSON_REWARD_CATEGORY)info.reward_category;
        r.reward_item_icon = info.reward_item_icon;
        r.reward_item_id = info.reward_item_id;
        r.reward_item_level = info.reward_item_level;
        r.reward_item_amount = info.reward_item_amount;
        r.diver_info = info.diver_info;

        _rewardIcon.Setup(r);
    }

}
