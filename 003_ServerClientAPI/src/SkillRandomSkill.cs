using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

//! \~english
/// \brief Skill that runs one of several skills chosen at random
//! \~japanese
/// \brief ランダムに選んだスキルを発動するSkill
public class SkillRandomSkill : Skill
{
#region PRIVATE_VARIABLES
    /// <summary>
    /// Entries with an id of zero or less are dropped at load, and after loading the list is sorted
    /// by rate from lowest to highest.
    /// </summary>
    private List<Parameter> parameterList = new List<Parameter>();
#endregion // PRIVATE_VARIABLES

#region CLASSES
    private class Parameter {
        public int id;
        public int rate;
        public int color;
    }
#endregion // CLASSES

#region PUBLIC_METHODS
    //! \~english
    /// \brief initialize.
    /// \param[in]	skillID				: skill ID
    /// \param[in]	elementID			: skill ELEMENT ID
    /// \param[in]	genericParam		: skill 汎用データ
    //! \~japanese
    /// \brief 初期化する
    /// \param[in]	skillID					: スキルのID
    /// \param[in]	elementID				: 属性のID
    /// \param[in]	genericParam			: スキルの汎用データ
	public SkillRandomSkill(int skillID,
                            int elementID,
							List<Dictionary<string, string>> genericParam)
    {
		b_Active = false;
		b_Ready  = false;
		Id = skillID;
        ElementID = elementID;
        GetParameterList(genericParam);
	}

    /// \~english
    /// \brief 			Destractor
    /// \param[in]		none
    /// \return			none
    /// \pre			none
    /// \remarks		none
    /// \description	none
    //! \~japanese
    /// \brief 			デストラクタ
    /// \param[in]		ナシ
    /// \return			ナシ
    /// \pre			ナシ
    /// \remarks		ナシ
    /// \description	ナシ
    ~SkillRandomSkill()
    {
    }

    //! \~english
    /// \brief スキルを実行
    /// \date		2013.11.05
    //　スキルを実行する	
	//! \~japanese
    /// \brief スキルを実行
    /// \date 		2013.11.05
    //　スキルを実行する	
    public override void StartSkill()
    {
        if (parameterList.IsNullOrEmpty()) {
            return;
        }

        // Runs only when the list has at least one entry, so the selection always has something to
        // return.
        Parameter param = GetRandomSkill();

        // The chosen skill replaces this diver's skill before it starts, so the diver.skill
        // started below is the new one and not this random skill.
        DiverObject diver = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(this.Index);
        diver.SetSkillBySkillID(param.id, param.color);
        
        //! カットイン表示
        createCutin(param.id, diver.ImageID, param.color);
        // 追加されたスキルを実行
        diver.skill.StartSkill();
	}
#endregion // PUBLIC_METHODS

#region PRIVATE_METHODS
    /// <summary>
    /// Each entry defaults its color to this skill's ElementID, and a "color" key overrides it.
    /// Keys other than id, rate and color are ignored.
    /// </summary>
    private void GetParameterList(List<Dictionary<string, string>> genericParamList) {
        parameterList.Clear();
        if (genericParamList.IsNullOrEmpty()) {
            return;
        }

        foreach (var param in genericParamList) {
            Parameter overwrittenParam = new Parameter();
            overwrittenParam.color = ElementID; // ELEMENT_ALL も来ることがある

            // スキルに操作するパラメータを、スキルパラメータの書き方に従ってここに記述する
            foreach ( var elm in param ) {
                switch ( elm.Key ) {
                case "id"       : overwrittenParam.id       = StringParser.String2Int( elm.Value );        break;
                case "rate"     : overwrittenParam.rate     = StringParser.String2Int( elm.Value );        break;
                case "color"    : overwrittenParam.color    = (int)StringParser.String2Element(elm.Value, (ELEMENT)ElementID); break;
                }
            }

            if (overwrittenParam.id > 0) {
                parameterList.Add(overwrittenParam);
            }
        }

        if (!parameterList.IsNullOrEmpty()) {
            // 出現率の低い順に並び替える
            parameterList = parameterList.OrderBy(x => x.rate).ToList();
        }
    }

    private Parameter GetRandomSkill() {
        // The roll p is an integer from 0 to 99, or 100 on the rare case where Random.value
        // returns exactly 1. Rates are percentages summed in list order. For rates 10, 30 and 60,
        // p from 0 to 9 picks the first, 10 to 39 the second, and 40 to 99 the third.
        float random = UnityEngine.Random.value;
        int p = (int)(random * 100.0f);

        int rate = 0;
        foreach (var elm in parameterList) {
            rate += elm.rate;
            if (p < rate) {
                return elm;
            }
        }

        // When the rates add up to less than p, the leftover falls to the last entry, which holds
        // the highest rate after the sort.
        return parameterList.Last(); // rateに達していなければ, 最大rateのスキル
    }
#endregion // PRIVATE_METHODS
}
