using UnityEngine;

/// <summary>
/// Percentage skill keyed to one element; unlike the ForDiver family it has no Load override, so it
/// keeps the base's null prefab and plays no effect.
/// </summary>
public abstract class DiverStatusUP_PercentageValue_AttackElement : DiverStatusUp_PercentageValue_Base
{
	public abstract ELEMENT Element
	{
		get;
	}
}

/// <summary>
/// Green variant; there are only four here, with no Blue class.
/// </summary>
public class DiverStatusUP_PercentageValue_AttackElement_Green : DiverStatusUP_PercentageValue_AttackElement
{
	public DiverStatusUP_PercentageValue_AttackElement_Green()
	{
	}

	public override ELEMENT Element
	{
		get { return ELEMENT.GREEN;	}
	}
}

public class DiverStatusUP_PercentageValue_AttackElement_Purple : DiverStatusUP_PercentageValue_AttackElement
{
	public DiverStatusUP_PercentageValue_AttackElement_Purple()
	{
	}

	public override ELEMENT Element
	{
		get { return ELEMENT.PURPLE; }
	}
}

public class DiverStatusUP_PercentageValue_AttackElement_Red : DiverStatusUP_PercentageValue_AttackElement
{
	public DiverStatusUP_PercentageValue_AttackElement_Red()
	{
	}

	public override ELEMENT Element
	{
		get { return ELEMENT.RED; }
	}
}

public class DiverStatusUP_PercentageValue_AttackElement_White : DiverStatusUP_PercentageValue_AttackElement
{
	public DiverStatusUP_PercentageValue_AttackElement_White()
	{
	}

	public override ELEMENT Element
	{
		get { return ELEMENT.WHITE; }
	}
}
