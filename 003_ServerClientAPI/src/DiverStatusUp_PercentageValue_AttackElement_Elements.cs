/*
 * Four subclasses of DiverStatusUP_PercentageValue_AttackElement, each only overriding Element
 * with one constant ELEMENT. Their behaviour lives entirely in that base.
 */
using UnityEngine;

/// <summary>
/// Green variant; this file holds four of the five, and Blue has its own file.
/// </summary>
public class DiverStatusUP_PercentageValue_AttackElement_Green : DiverStatusUP_PercentageValue_AttackElement
{
	public DiverStatusUP_PercentageValue_AttackElement_Green()
	{
	}

	/// <summary>
	/// Returns GREEN. The Purple, Red and White classes below follow the same single-override
	/// pattern, with no other members.
	/// </summary>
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
