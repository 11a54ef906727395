/*
 * An abstract percentage attack boost aimed at one diver, plus its five element subclasses. It
 * extends DiverStatusUp_PercentageValue_Base_ForDiver and requires every subclass to name an
 * Element. It replaces Load so the attack-up effect and sound are ready once Clone runs. Rolling,
 * effect queuing and the percentage math stay in DiverStatusUp_PercentageValue_Base.
 */
using UnityEngine;

public abstract class DiverStatusUP_PercentageValue_AttackElement_ForDiver : DiverStatusUp_PercentageValue_Base_ForDiver
{
	/// <summary>
	/// Each concrete subclass below returns one fixed ELEMENT: BLUE, GREEN, PURPLE, RED or WHITE.
	/// </summary>
	public abstract ELEMENT Element
	{
		get;
	}
	
	protected DiverStatusUP_PercentageValue_AttackElement_ForDiver()
	{
	}
	
	/// <summary>
	/// Clone calls this before base.Clone, which is how the fx_atk_up prefab and goddess_app sound
	/// reach InvokeEffect.
	/// </summary>
	protected override void Load()
	{
		this.effectPrefab = Resources.Load("INGame/fx_atk_up") as GameObject;
		this.seName = "goddess_app";
	}
}

public class DiverStatusUP_PercentageValue_AttackElement_ForDiver_Blue : DiverStatusUP_PercentageValue_AttackElement_ForDiver
{
	public DiverStatusUP_PercentageValue_AttackElement_ForDiver_Blue()
	{
	}

	public override ELEMENT Element
	{
		get { return ELEMENT.BLUE; }
	}
}

public class DiverStatusUP_PercentageValue_AttackElement_ForDiver_Green : DiverStatusUP_PercentageValue_AttackElement_ForDiver
{
	public DiverStatusUP_PercentageValue_AttackElement_ForDiver_Green()
	{
	}

	public override ELEMENT Element
	{
		get { return ELEMENT.GREEN; }
	}
}

public class DiverStatusUP_PercentageValue_AttackElement_ForDiver_Purple : DiverStatusUP_PercentageValue_AttackElement_ForDiver
{
	public DiverStatusUP_PercentageValue_AttackElement_ForDiver_Purple()
	{
	}

	public override ELEMENT Element
	{
		get { return ELEMENT.PURPLE; }
	}
}

public class DiverStatusUP_PercentageValue_AttackElement_ForDiver_Red : DiverStatusUP_PercentageValue_AttackElement_ForDiver
{
	public DiverStatusUP_PercentageValue_AttackElement_ForDiver_Red()
	{
	}

	public override ELEMENT Element
	{
		get { return ELEMENT.RED; }
	}
}

public class DiverStatusUP_PercentageValue_AttackElement_ForDiver_White : DiverStatusUP_PercentageValue_AttackElement_ForDiver
{
	public DiverStatusUP_PercentageValue_AttackElement_ForDiver_White()
	{
	}

	public override ELEMENT Element
	{
		get { return ELEMENT.WHITE; }
	}
}
