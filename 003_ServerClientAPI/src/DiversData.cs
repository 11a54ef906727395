/*
 * Holds the diver master table built from a server JSON response, and a separately loaded profile
 * asset that supplies display data. LoadJson copies each gameDataDiver entry into a DiverData
 * record keyed by id, and looks up the category name through ServerClientDB as it goes. Load only
 * fetches the ProfileMaster_Diver asset. DiverData does not take image ids, offsets, voices, texts
 * or BGM from the response; it reads them lazily from the profile master reached through
 * RootController's diverData. That master must be loaded before those properties return real
 * entries. The nested JSON_ classes describe the response shape.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using Gallerex.Sdk.Util;
public class DiversData : MonoBehaviour {

        /// <summary>
        /// Underlying values run from 0 (WHITE) to 4 (BLACK) in declaration order;
        /// DiverData.attribution and attribution_sub are plain ints and are not checked against
        /// this range here.
        /// </summary>
        public enum ATTRIBUTION
        {
                WHITE,
                RED,
                BLUE,
                GREEN,
                BLACK,
        }

        /// <summary>
        /// NONE is -1, so STAR_1 takes 0 and STAR_7 takes 6: each star member's value is one less
        /// than the number in its Alias.
        /// </summary>
        public enum RARITY
        {
                [Alias("NONE")]
                NONE = -1,
                [Alias("1")]
                STAR_1,
                [Alias("2")]
                STAR_2,
                [Alias("3")]
                STAR_3,
                [Alias("4")]
                STAR_4,
                [Alias("5")]
                STAR_5,
                [Alias("6")]
                STAR_6,
                [Alias("7")]
                STAR_7,
        }
        /// <summary>
        /// One diver's record. Plain fields are copied from the server response by LoadJson. The
        /// get-only properties forward to the diver's profile entry, or to the profile master's
        /// dummy entry when no entry is found.
        /// </summary>
        public class DiverData
        {
                public int id;
                public int category_id;
                public string category;
                public int gallary_order_no;
                /// <summary>
                /// Each forwarding property goes through the profile getter, so the first read of
                /// any of them triggers the profile lookup.
                /// </summary>
                public int image_id
                {
                        get { return profile.image_id; }
                }
                public int face_id
                {
                        get { return profile.face_id; }
                }
                public int leader_cutin_id
                {
                        get { return profile.leader_cutin_id; }
                }
                public int offset_home_h
                {
                        get { return profile.offset_home_h; }
                }
                public int offset_home_w
                {
                        get { return profile.offset_home_w; }
                }
                public int offset_diverget_h
                {
                        get { return profile.offset_diverget_h; }
                }
                public int offset_skill_cutin_h
                {
                        get { return profile.offset_skill_cutin_h; }
                }
                public string name;
                public int type;
                public string type_name;
                public int rarity;
                public int cost;
                public int max_level;
                public int max_level_over_limit;
                public int grow_type;
                public int attribution;
                public int base_life;
                public int base_heal;
                public int base_attack;
                public int skill_id;
                public int skill_id_auto;
                public int skill_id_auto_special;
                public int evolve;
                public int evolve_id;
                public int evolve_cost;
                /// <summary>
                /// Always five slots: index 0 holds evolve_card1 through index 4 holding
                /// evolve_card5.
                /// </summary>
                public int[] evolve_card = new int[5];
                public int evolve_num;
                public int evolve_num_status;
                /// <summary>
                /// Comes from the profile entry, not from the voice_skill1..3 fields of the
                /// response.
                /// </summary>
                public List<string> voice_skill
                {
                        get { return profile.voice_skill; }
                }
                public List<string> voice_profile
                {
                        get { return profile.voice_profile; }
                }
                public string profile_text
                {
                        get { return profile.profile_text; }
                }
                public string info_words
                {
                        get { return profile.info_words; }
                }
                public string home_words1
                {
                        get { return profile.home_words1; }
                }
                public string home_words2
                {
                        get { return profile.home_words2; }
                }
                public string home_words3
                {
                        get { return profile.home_words3; }
                }
                public string home_words4
                {
                        get { return profile.home_words4; }
                }
                public string illustrator
                {
                        get { return profile.illustrator; }
                }
                public string character_voice
                {
                        get { return profile.character_voice; }
                }
                public int sell_flag;
                public int overlap_reinforce_only_flag;
                public int gallary_type;
                public int sell_base_price;
                public int attribution_sub;
                public int overlap_reinforce_limit_count;
                public List<int> overlap_reinforce_card_ids;
                public int param_promote_limit_count;
                public int param_promote_reset_cost;
                public int param_promote_coin;
                public int param_promote_evolve_flag;
                public int param_promote_evolve_id;
                public int param_promote_evolve_cost;
                public int exchange_point;
                public string character_bgm
                {
                        get { return profile.character_bgm; }
                }
                public int custom_od_skill_release_count;
                public List<JSON_OverDiveSkill> overdiveSkill;
                public List<int> custom_skill_slot_release_card_ids;
                public List<JSON_CustomOverDiveSkill> customOverdiveSkill;
                /// <summary>
                /// LoadJson always overwrites this default with the response value, so the true
                /// default only shows in records built some other way.
                /// </summary>
                public bool voice_enable_flag = true;
		public int race_id;
		public string race_name;

                /// <summary>
                /// Stays null until a lookup finds an entry; only a found entry is cached.
                /// </summary>
                private ProfileData_Diver _profile;

                /// <summary>
                /// If the master is not loaded yet, nothing is cached and the dummy is returned, so
                /// the lookup is tried again on the next read. If GetOrDefault yields null for this
                /// id, the cache also stays null and every access repeats the lookup.
                /// </summary>
                private ProfileData_Diver profile
                {
                        get
                        {
                                if (_profile == null)
                                {
                                        // Reads the master from the instance held by
                                        // RootController, not necessarily from this DiversData
                                        // object.
                                        ProfileMaster_Diver master = SingletonMonoBehaviour<RootController>.Instance.diverData.profileMaster_Diver;
                                        if (master)
                                        {
                                                _profile = master.GetOrDefault(id);
                                        }
                                }
                                return _profile ?? ProfileMaster<ProfileData_Diver>.dummy;
                        }
                }
        }

        /// <summary>
        /// Filled only at runtime by Load; NonSerialized keeps Unity from serializing it with the
        /// component.
        /// </summary>
        [System.NonSerialized]
        public ProfileMaster_Diver profileMaster_Diver;

        /// <summary>
        /// Keyed by diver id; LoadJson clears and rebuilds it on every call.
        /// </summary>
        public Dictionary<int, DiverData> DiverSets = new Dictionary<int, DiverData>();

        /// <summary>
        /// Returns the text of the first element with this tag anywhere in the document, or "0"
        /// when there is none, so getInt reads a missing tag as 0.
        /// </summary>
        private string getString(XmlDocument doc, string tag)
        {
                XmlNodeList objects = doc.GetElementsByTagName(tag);
                foreach (XmlNode node in objects)
                {
                        return node.InnerText;
                }
                return "0";
        }

        /// <summary>
        /// An empty or non-numeric element makes int.Parse throw a FormatException.
        /// </summary>
        int getInt(XmlDocument doc, string tag)
        {
                return int.Parse(getString(doc, tag));
        }

        /// <summary>
        /// Diver records come only from LoadJson. The asset is requested by the class name, so it
        /// must be stored under the name "ProfileMaster_Diver".
        /// </summary>
        public void Load()
        {
                profileMaster_Diver = UnitySingleton<GameResourceManager>.Instance.LoadAsset<ProfileMaster_Diver>(typeof(ProfileMaster_Diver).Name);
        }

        public void LoadJson(JSON_DiverData data)
        {
                // The table is cleared before the loop, so if the loop throws, the table is left
                // empty or partly filled.
                DiverSets.Clear();
                // A response whose GAME_DATA or gameDataDiver is null throws here, after the table
                // has already been cleared.
                foreach(var apiData in data.GAME_DATA.gameDataDiver)
                {
                        DiverData diverData = new DiverData();
                        diverData.id = apiData.id;
                                diverData.category_id = apiData.category_id;
                                // The category name is looked up once per load and stored as a
                                // string, so later lookups through the DB do not change it.
                                diverData.category = SingletonMonoBehaviour<ServerClientDB>.Instance.DB_CategoryString(apiData.category_id);
                                diverData.gallary_order_no = apiData.gallary_order_no;
                                diverData.name = apiData.name;
                        diverData.type = apiData.type;
                        diverData.type_name = apiData.type_name;
                        diverData.rarity = apiData.rarity;
                        diverData.cost = apiData.cost;
                        diverData.max_level = apiData.max_level;
                        diverData.max_level_over_limit = apiData.max_level_over_limit;
                        diverData.grow_type = apiData.grow_type;
                        diverData.attribution = apiData.attribution;
                        diverData.base_life = apiData.base_life;
                        diverData.base_attack = apiData.base_attack;
                        diverData.base_heal = apiData.base_heal;
                        diverData.skill_id = apiData.skill_id;
                        diverData.skill_id_auto = apiData.skill_id_auto;
                        diverData.skill_id_auto_special = apiData.skill_id_auto_special;
                        diverData.evolve = apiData.evolve;
                        diverData.evolve_id = apiData.evolve_id;
                        diverData.evolve_cost = apiData.evolve_cost;
                        diverData.evolve_card[0] = apiData.evolve_card1;
                        diverData.evolve_card[1] = apiData.evolve_card2;
                        diverData.evolve_card[2] = apiData.evolve_card3;
                        diverData.evolve_card[3] = apiData.evolve_card4;
                        diverData.evolve_card[4] = apiData.evolve_card5;
                        diverData.evolve_num = apiData.evolve_num;
                        diverData.evolve_num_status = apiData.evolve_num_status;
                        diverData.sell_flag = apiData.sell_flag;
                        diverData.overlap_reinforce_only_flag = apiData.overlap_reinforce_only_flag;
                        diverData.gallary_type = apiData.gallary_type;
                        diverData.sell_base_price = apiData.sell_base_price;
                        diverData.attribution_sub = apiData.attribution_sub;
                        diverData.overlap_reinforce_limit_count = apiData.overlap_reinforce_limit_count;
                        // The list reference is assigned rather than copied, so the record and the
                        // deserialized response share the same list; the same holds for the skill
                        // lists below.
                        diverData.overlap_reinforce_card_ids = apiData.overlap_reinforce_card_ids;
                        diverData.param_promote_limit_count = apiData.param_promote_limit_count;
                        diverData.param_promote_reset_cost = apiData.param_promote_reset_cost;
                        diverData.param_promote_coin = apiData.param_promote_coin;
                        diverData.param_promote_evolve_flag = apiData.param_promote_evolve_flag;
                        diverData.param_promote_evolve_id = apiData.param_promote_evolve_id;
                        diverData.param_promote_evolve_cost = apiData.param_promote_evolve_cost;
                        diverData.exchange_point = apiData.exchange_point;
                        diverData.custom_od_skill_release_count = apiData.custom_od_skill_release_count;
                        diverData.overdiveSkill = apiData.overdiveSkill;
                        diverData.custom_skill_slot_release_card_ids = apiData.custom_skill_slot_release_card_ids;
                        diverData.customOverdiveSkill = apiData.customOverdiveSkill;
                        diverData.voice_enable_flag = apiData.voice_enable_flag;
			diverData.race_id = apiData.race_id;
			diverData.race_name = apiData.race_name;
                        // A duplicate id makes Add throw an ArgumentException, which ends the load
                        // with the earlier divers kept.
                        DiverSets.Add(diverData.id, diverData);
                }
        }
        #region Module

        /// <summary>
        /// One diver entry as sent by the server. LoadJson leaves the image, offset, voice, text
        /// and BGM fields here unused and takes those values from the profile master instead.
        /// </summary>
        [System.Serializable]
        public class JSON_gameDataDiver
        {
                public int id;
                public int category_id;
                public int gallary_order_no;
                public string name;
                public int image_id;
                public int face_id;
                public int leader_cutin_id;
                public int offset_home_h;
                public int offset_home_w;
                public int offset_diverget_h;
                public int offset_skill_cutin_h;
                public int type;
                public string type_name;
                public int rarity;
                public int cost;
                public int max_level;
                public int max_level_over_limit;
                public int grow_type;
                public int attribution;
                public int base_life;
                public int base_attack;
                public int base_heal;
                public int skill_id;
                public int skill_id_auto;
                public int skill_id_auto_special;
                public int evolve;
                public int evolve_id;
                public int evolve_cost;
                public int evolve_card1;
                public int evolve_card2;
                public int evolve_card3;
                public int evolve_card4;
                public int evolve_card5;
                public int evolve_num;
                public int evolve_num_status;
                public string voice_skill1;
                public string voice_skill2;
                public string voice_skill3;
                public string voice_profile1;
                public string voice_profile2;
                public string voice_profile3;
                public string profile_text;
                public string info_words;
                public string home_words1;
                public string home_words2;
                public string home_words3;
                public string home_words4;
                public string illustrator;
                public string character_voice;
                public int sell_flag;
                public int overlap_reinforce_only_flag;
                public int gallary_type;
                public int sell_base_price;
                public int attribution_sub;
                public int overlap_reinforce_limit_count;
                public List<int> overlap_reinforce_card_ids;
                public int param_promote_limit_count;
                public int param_promote_reset_cost;
                public int param_promote_coin;
                public int param_promote_evolve_flag;
                public int param_promote_evolve_id;
                public int param_promote_evolve_cost;
                public int exchange_point;
                public string character_bgm;
                public int custom_od_skill_release_count;
                public List<JSON_OverDiveSkill> overdiveSkill;
                public List<int> custom_skill_slot_release_card_ids;
                public List<JSON_CustomOverDiveSkill> customOverdiveSkill;
                public bool voice_enable_flag;
		public int race_id;
		public string race_name;
        }

        /// <summary>
        /// One overdive skill entry as received; DiverData keeps the whole list unchanged.
        /// </summary>
        [System.Serializable]
        public class JSON_OverDiveSkill
        {
                public int release_od;
                public int skill_id;
                public bool skill_released;
        }

        /// <summary>
        /// One custom overdive skill entry as received; it is stored on DiverData as part of a
        /// list.
        /// </summary>
        [System.Serializable]
        public class JSON_CustomOverDiveSkill
        {
                public int skill_id;
                public int skill_atk;
                public int custom_skill_inventory_id;
                public bool skill_released;
        }

        /// <summary>
        /// Wraps the diver list; LoadJson reads only gameDataDiver from it.
        /// </summary>
        [System.Serializable]
        public class JSON_GAME_DATA
        {
                public List<DiversData.JSON_gameDataDiver> gameDataDiver;
        }


        /// <summary>
        /// Top level of the response that LoadJson expects. It extends the API's common response
        /// base class.
        /// </summary>
        [System.Serializable]
        public class JSON_DiverData : ServerClientAPI.ResponseData.ResponseBase
        {
                public DiversData.JSON_GAME_DATA GAME_DATA;
        }
        #endregion
}
