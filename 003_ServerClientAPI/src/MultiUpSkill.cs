/*
 * Leader skill configured by key/value dictionaries, each parsed once at load into a target
 * status, element or diver type, and rate. Every query walks the parsed list in order and returns
 * the rate of the first entry whose status matches and whose element or diver type fits, or 1 if
 * none does. Element and diver-type queries are answered separately, and RateUpSkill multiplies
 * the two results.
 */
using System.Collections.Generic;

public class MultiUpSkill : RateUpSkill
{
    /// <summary>
    /// One parsed entry. Any key missing from its dictionary leaves the default below.
    /// </summary>
    private class Param
    {
        /// <summary>
        /// Without a diverType key this keeps the enum's zero value, which type queries still
        /// compare against.
        /// </summary>
        public DiverObject.DIVER_TYPE targetDiverType;

        public DiverObject.STATUS_TYPE targetStatus;

        public ELEMENT targetElem = ELEMENT.NONE;

        /// <summary>
        /// Defaults to 1, so an entry without a rate has no effect when it matches but still ends
        /// the search.
        /// </summary>
        public float targetRate = 1f;
    }

    /// <summary>
    /// SetParamList appends to this list and never clears it. Its order follows genericParamDic and
    /// decides which entry wins.
    /// </summary>
    private List<Param> paramList = new List<Param>();

    private void SetParamList()
    {
        for (int i = 0; i < skillData.genericParamDic.Count; i++)
        {
            Param param = new Param();
            foreach (KeyValuePair<string, string> item in skillData.genericParamDic[i])
            {
                switch (item.Key)
                {
                    case "diverColor":
                        param.targetElem = StringParser.String2Element(item.Value, triggerElement);
                        break;
                    case "diverType":
                        param.targetDiverType = StringParser.String2DiverType(item.Value, triggerDiverType);
                        break;
                    case "statusType":
                        param.targetStatus = StringParser.String2StatusType(item.Value);
                        break;
                    case "rate":
                        param.targetRate = StringParser.String2Float(item.Value);
                        break;
                }
            }

            paramList.Add(param);
        }
    }

    protected override void CallOnLoad(int index)
    {
        SetParamList();
    }

    protected override float LifeRate(ELEMENT elem, ELEMENT elemSub, DiverObject diver)
    {
        // The first matching LIFE entry wins. For example, with entries [LIFE RED 1.5, LIFE ANY
        // 1.2], RED gets 1.5 and BLUE gets 1.2.
        for (int i = 0; i < paramList.Count; i++)
        {
            if (paramList[i].targetStatus != DiverObject.STATUS_TYPE.LIFE)
            {
                continue;
            }

            // The sub-element counts only when it is not NONE, so a missing sub-element never
            // matches an entry whose targetElem is NONE.
            if (paramList[i].targetElem == ELEMENT.ANY || elem == paramList[i].targetElem
                                                       || elemSub != ELEMENT.NONE &&
                                                       elemSub == paramList[i].targetElem)
            {
                return paramList[i].targetRate;
            }
        }

        return 1f;
    }

    /// <summary>
    /// This diver-type variant ignores targetElem and matches on targetDiverType alone.
    /// </summary>
    protected override float LifeRate(DiverObject.DIVER_TYPE type, DiverObject diver)
    {
        for (int i = 0; i < paramList.Count; i++)
        {
            if (paramList[i].targetStatus != DiverObject.STATUS_TYPE.LIFE)
            {
                continue;
            }

            if (type == paramList[i].targetDiverType)
            {
                return paramList[i].targetRate;
            }
        }

        return 1f;
    }

    /// <summary>
    /// Same matching as the element LifeRate, restricted to HEAL entries.
    /// </summary>
    protected override float HealRate(ELEMENT elem, ELEMENT elemSub, DiverObject diver)
    {
        for (int i = 0; i < paramList.Count; i++)
        {
            if (paramList[i].targetStatus != DiverObject.STATUS_TYPE.HEAL)
            {
                continue;
            }

            if (paramList[i].targetElem == ELEMENT.ANY || elem == paramList[i].targetElem
                                                       || elemSub != ELEMENT.NONE &&
                                                       elemSub == paramList[i].targetElem)
            {
                return paramList[i].targetRate;
            }
        }

        return 1f;
    }

    protected override float HealRate(DiverObject.DIVER_TYPE type, DiverObject diver)
    {
        for (int i = 0; i < paramList.Count; i++)
        {
            if (paramList[i].targetStatus != DiverObject.STATUS_TYPE.HEAL)
            {
                continue;
            }

            if (type == paramList[i].targetDiverType)
            {
                return paramList[i].targetRate;
            }
        }

        return 1f;
    }

    /// <summary>
    /// Attack matching uses the main element only.
    /// </summary>
    protected override float AtkRate(ELEMENT elem, DiverObject diver)
    {
        for (int i = 0; i < paramList.Count; i++)
        {
            if (paramList[i].targetStatus != DiverObject.STATUS_TYPE.ATTACK)
            {
                continue;
            }

            if (paramList[i].targetElem == ELEMENT.ANY || elem == paramList[i].targetElem)
            {
                return paramList[i].targetRate;
            }
        }

        return 1f;
    }

    /// <summary>
    /// One entry can satisfy both attack queries, and RateUpSkill then applies its rate twice, so
    /// 1.5 becomes 2.25.
    /// </summary>
    protected override float AtkRate(DiverObject.DIVER_TYPE type, DiverObject diver)
    {
        for (int i = 0; i < paramList.Count; i++)
        {
            if (paramList[i].targetStatus != DiverObject.STATUS_TYPE.ATTACK)
            {
                continue;
            }

            if (type == paramList[i].targetDiverType)
            {
                return paramList[i].targetRate;
            }
        }

        return 1f;
    }
}
