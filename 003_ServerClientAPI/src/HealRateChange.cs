/*
 * Buff that scales all healing by a percentage for a number of turns; a Rate of 100 leaves healing
 * unchanged. Rate is saved as the whole genericData, and on resume it is parsed back before
 * SetBuff redraws the pane.
 */
using UnityEngine;

public class HealRateChange : FieldBuff
{
    private const string PANE_NAME = "HealUpAll";

    public int Rate { get; set; }

    public override SuspendData Suspend()
    {
        SuspendData data = base.Suspend();

        data.genericData = Rate.ToString();

        return data;
    }

    public override void Resume(SuspendData data)
    {
        base.Resume(data);

        Rate = int.Parse(data.genericData);

        // SetBuff shows the pane only while IsBuffActivate is true, so a resumed buff that is no
        // longer active stays hidden.
        SetBuff();
    }

    protected override void RemoveBuff()
    {
        remainTurn = 0;

        FieldBuffPanePartsBase buffPane = GetBuffPane();
        SingletonMonoBehaviour<FieldBuffPane>.Instance.SetPaneActive(buffPane, false);
    }

    protected override void SetBuff()
    {
        RateChangePaneBase buffPane = GetBuffPane() as RateChangePaneBase;

        if (IsBuffActivate) {
            SingletonMonoBehaviour<FieldBuffPane>.Instance.SetPaneActive(buffPane, true);
            buffPane.SetTurn(remainTurn, setTurn);
            // The arrow points up for 100 or more (for example, 150) and down below 100 (for
            // example, 80).
            buffPane.SetRateArrowDirection(Rate >= 100);
        }
    }
	
    public override void TurnCount()
    {
        base.TurnCount();
		
		FieldBuffPanePartsBase fbpp = GetBuffPane();
		fbpp.SetTurn(remainTurn, setTurn);

    }

    // 率を加味したヒーリング量の再計算
    public int CalcHealUpAll(int healPoint)
    {
        // For example, healPoint 200 and Rate 150 give 200 * 150 * 0.01 = 300, rounded to the
        // nearest integer.
        return Mathf.RoundToInt(healPoint * Rate * 0.01f);
    }
    public CheckedLong CalcHealUpAll(CheckedLong healPoint)
    {
        return healPoint * (Rate * 0.01f);
    }

    public override FieldBuffPanePartsBase GetBuffPane()
	{
        // 1つを使いまわす
        // なのでnameを指定しなくても取得できるが、一応
		return SingletonMonoBehaviour<FieldBuffPane>.Instance.GetBuffPane(PANE_NAME);
	}

    public override string GetPopupMessage()
    {
        // Rate is shown as a multiplier, so 150 appears as 1.5.
        return string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("game", "popup_heal_rate_change"), RemainTurn, Rate / 100.0f);
	}
}
