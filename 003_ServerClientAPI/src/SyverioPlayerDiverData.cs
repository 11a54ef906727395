/*
 * Plain data for one diver a player owns: identity, experience and levels, overdrive values,
 * current stats with promotion amounts, skill levels, sale and exchange values, and its overdrive
 * skills.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Mpzプレイヤー所持ダイバーデータ
/// </summary>
public class SyverioPlayerDiverData
{
    public int inventory_id;
    public int diver_id;
    public int exp;
    public int level;
    public int level_od;
    public int overdive;
    public int cur_life; 
    public int life_promote; 
    public int cur_attack; 
    public int attack_promote; 
    public int cur_heal; 
    public int heal_promote; 
    public int leader_skill_level; 
    public int active_skill_level;
    public int param_promote_count; 
    public int param_promote_reset_count; 
    public int sell_flag; 
    public int sell_cost; 
    public int exchange_point;
    /// <summary>
    /// Left null until assigned, since no field here has an initializer.
    /// </summary>
    public List<ODSkill> overdiveSkill; //オーバードライブスキル
    public DiversData.JSON_CustomOverDiveSkill customOverdiveSkill; //カスタムオーバードライブスキル

    public class ODSkill
    {
        public int release_od; 
        public int skill_id; 
        public bool skill_released;
    }
}
