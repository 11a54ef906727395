/*
 * Clear-bonus skill that adds no behaviour beyond OverDiveSkillData.
 */
using UnityEngine;

public class ClearBonus_GoldUp : OverDiveSkillData
{
}
