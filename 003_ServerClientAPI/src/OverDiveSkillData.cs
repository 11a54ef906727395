/*
 * Holds one over-dive skill record as public serializable fields, with icon, name and description
 * read lazily from a profile master by id. Cast rebuilds the record as the type named in prog_id
 * by copying its fields through JSON, so that subclass can supply its own Init, Invoke, Overlap
 * and Clone behaviour. ToString and GetParameter fill description placeholders with the rate,
 * capped at 100, or the parameter.
 */
using UnityEngine;

[System.Serializable]
public class OverDiveSkillData
{
    /// <summary>アイコン</summary>
    public string skill_icon => profile.skill_icon;
    /// <summary>名前</summary>
    public string skill_name => profile.skill_name;
    /// <summary>説明</summary>
    public string skill_description => profile.skill_description;
    public int diverId { get; set; }

    public int id;
    public int inventory_id;
    public int custom_skill_flag;
    public int skill_category;
    public int skill_type;
    public OverDiveSkillTiming skill_action;
    public int skill_rate;
    public string prog_id;
    public int skill_parameter;
    public int sell_get_coin;
    public int sell_exchange_point;
    public int skill_prev_id;
    public int skill_next_id;
    public int skill_grade;

    public virtual OverDiveSkillData Clone(int diverIndex)
    {
        return this.MemberwiseClone() as OverDiveSkillData;
    }

    public OverDiveSkillData Cast()
    {
        // prog_id must resolve to a constructible subclass of this type; otherwise creation or the
        // final cast throws.
        System.Type type = System.Type.GetType(prog_id);
        System.Object obj = System.Activator.CreateInstance(type);

        // JsonUtility copies public fields only, so diverId and the cached profile are not carried
        // over to the new instance.
        string json = UnityEngine.JsonUtility.ToJson(this);
        UnityEngine.JsonUtility.FromJsonOverwrite(json, obj);

        return (OverDiveSkillData)obj;
    }

    public virtual void Overlap(OverDiveSkillData overlap)
    {

    }

    public virtual int hashCode => prog_id.GetHashCode();

    public virtual void Init()
    {
    }

    public virtual void Invoke()
    {
    }

    public virtual int Invoke(int param)
    {
        return param;
    }

    public virtual string ToString(int atk = 0)
    {
        // For example, rate 150 and parameter 3 turn "[PERCENT]% x[PARAMETER]" into "100% x3".
        var text = skill_description
            .Replace("[PERCENT]", Mathf.Min(skill_rate, 100).ToString())
            .Replace("[PARAMETER]", skill_parameter.ToString());

        if (0 < atk)
        {
            text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_add_atk"), text, atk.ToString());
        }

        return text;
    }

    public virtual string GetParameter()
    {
        // [PERCENT] is checked first, so a description holding both placeholders yields the capped
        // rate.
        if (skill_description.Contains("[PERCENT]"))
        {
            return Mathf.Min(skill_rate, 100).ToString();
        }

        if (skill_description.Contains("[PARAMETER]"))
        {
            return skill_parameter.ToString();
        }

        return skill_parameter.ToString();
    }

    private ProfileData_OverDiveSkill _profile;
    private ProfileData_OverDiveSkill profile
    {
        get
        {
            // A failed lookup is not cached, so it is retried on each access while the dummy
            // profile is returned.
            if (_profile == null)
            {
                var profileMaster = SingletonMonoBehaviour<RootController>.Instance.skillData.profileMaster_ODSkill;
                if (profileMaster)
                {
                    _profile = profileMaster.GetOrDefault(id);
                }
            }

            return _profile ?? ProfileMaster<ProfileData_OverDiveSkill>.dummy;
        }
    }
}
