/*
 * A field buff that scales damage by a percentage Rate while it has turns left, optionally
 * narrowed by a Condition string. Rate and condition are saved as bracketed key:value text, and
 * the pane's arrow points up when Rate is 100 or more.
 */
using UnityEngine;

public class DamageRateChange : FieldBuff
{
	private const string PANE_NAME = "DmgUpAll";

	public int Rate { get; set; }
	public string Condition { get; set; }

    public override FieldBuff.SuspendData Suspend()
    {
		FieldBuff.SuspendData data = base.Suspend();
		// e.g. Rate 150 with Condition weakElement gives "[rate:150][cond:weakElement]"; a null
		// Condition is written as empty.
		data.genericData = string.Format("[{0}:{1}][{2}:{3}]", "rate", Rate.ToString(), "cond", Condition ?? string.Empty);
		return data;
    }
    
    public override void Resume(FieldBuff.SuspendData data)
	{
		base.Resume(data);

		Rate = StringParser.String2Int(StringParser.Parse(data.genericData, "rate"));
		Condition = StringParser.Parse(data.genericData, "cond");

		// SetBuff shows the pane only if the restored remainTurn is above zero.
		SetBuff();
    }    
	
    protected override void RemoveBuff()
    {
		remainTurn = 0;

        FieldBuffPanePartsBase pane = GetBuffPane();
        SingletonMonoBehaviour<FieldBuffPane>.Instance.SetPaneActive(pane, false);
    }

    protected override void SetBuff()
    {
		RateChangePaneBase pane = GetBuffPane() as RateChangePaneBase;

		if(IsBuffActivate)
		{
			SingletonMonoBehaviour<FieldBuffPane>.Instance.SetPaneActive(pane, true);
			pane.SetTurn(remainTurn, setTurn);
			pane.SetRateArrowDirection(Rate >= 100);
		}
    }
	
	public override void TurnCount()
	{
		base.TurnCount();

		FieldBuffPanePartsBase pane = GetBuffPane();
		pane.SetTurn(remainTurn, setTurn);
	}

	private enum AttackType
	{
		DiverToEnemy,
		EnemyToDiver,
	}

	public int CalcDmgUp(int dmg, ELEMENT elem)
	{
		if(IsAppliedCondition(AttackType.EnemyToDiver, elem, null) == false)
		{
			return dmg;
		}

		// Rate is a percentage: dmg 200 at Rate 150 gives RoundToInt(300) = 300. Under weakElement
		// this enemy-to-diver path returns dmg unchanged.
		return Mathf.RoundToInt(dmg * Rate * 0.01f);
	}

	public CheckedLong CalcDmgUp(CheckedLong dmg, ELEMENT elem, EnemyObject enemy)
	{
		if(IsAppliedCondition(AttackType.DiverToEnemy, elem, enemy) == false)
		{
			return dmg;
		}
		
		return dmg * (Rate * 0.01f);
	}

	private bool IsAppliedCondition(AttackType atkType, ELEMENT elem, EnemyObject enemy)
	{
		// Only weakElement narrows anything, to diver attacks whose element is weak against the
		// enemy; any other value, null included, applies the rate. Short-circuiting means enemy is
		// not read on the enemy-to-diver path, where it is null.
		switch(Condition)
		{
		case "weakElement":
			return atkType == AttackType.DiverToEnemy && ElementUtil.IsWeak(elem, enemy.Element);
		default:
			return true;
		}
	}
    
    public override FieldBuffPanePartsBase GetBuffPane()
    {
        return SingletonMonoBehaviour<FieldBuffPane>.Instance.GetBuffPane(PANE_NAME);
    }
	
	public override string GetPopupMessage()
	{
		return string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("game", "popup_damage_rate_change"), RemainTurn , Rate / 100.0f);
	}
}
