/*
 * Plain data holder for a diver's profile view: identity, current and maximum rarity, overdive,
 * level, HP, attack and heal with bonuses, promotion counters, profile texts, and the diver's
 * overdive and custom skill lists. The finalizer is empty.
 */
using System.Collections.Generic;

public class DiverProfile
    {
        public int diver_id;
        public int diver_inventoryid;

        public int attr_main;
        public int attr_sub;
        public string name;
        public int cur_rarity;
        public int max_rarity;
        public string comment;
        public int cur_od;
        public int max_od;
        public bool voice_flag;
        public List<string> voice_list;
        public string bgm;
        public int cur_lv;
        public int max_lv;
        public int add_lv;
        public int image_id;
        public bool isLock;
        public int cur_hp;
        public int add_hp;

        public int cur_atk;
        public int add_atk;

        public int cur_heal;
        public int add_heal;

        public int param_promote_count;
        public int param_promote_limit_count;
        public int param_promote_reset_count;


        public int catrgory;
        public string type_txt;
        public int cost;
        public int auto_skill;
        public int use_skill;
        public int skill_level;
        public string profile_info;//プロフィール画面の解説文
        public string profile_voice;//プロフィール画面のセリフ
        public string profile_illust;//プロフィール上に表示する立ち絵
        public string race_name;//所属機関名

        /// <summary>
        /// Both skill lists start empty rather than null, so readers can iterate them before
        /// anything is assigned.
        /// </summary>
        public int custom_od_skill_release_count;
        public List<DiversData.JSON_OverDiveSkill> overDiveSkill = new List<DiversData.JSON_OverDiveSkill>();
        public List<DiversData.JSON_CustomOverDiveSkill> customSkillList = new List<DiversData.JSON_CustomOverDiveSkill>();

        ~DiverProfile()
        {
        }
    }
