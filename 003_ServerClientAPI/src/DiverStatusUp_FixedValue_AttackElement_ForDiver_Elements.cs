/*
 * Five subclasses of DiverStatusUP_FixedValue_AttackElement_ForDiver, one per element. Each only
 * overrides Element to return one fixed ELEMENT (BLUE, GREEN, PURPLE, RED or WHITE), so all
 * behaviour comes from the shared base and only the element differs.
 */
using UnityEngine;

public class DiverStatusUp_FixedValue_AttackElement_ForDiver_Blue : DiverStatusUP_FixedValue_AttackElement_ForDiver
{
	public DiverStatusUp_FixedValue_AttackElement_ForDiver_Blue()
	{
	}

	/// <summary>
	/// The element is constant for each class, so choosing a different element means using a
	/// different subclass; nothing here changes it at runtime.
	/// </summary>
	public override ELEMENT Element
	{
		get { return ELEMENT.BLUE; }
	}
}

public class DiverStatusUp_FixedValue_AttackElement_ForDiver_Green : DiverStatusUP_FixedValue_AttackElement_ForDiver
{
	public DiverStatusUp_FixedValue_AttackElement_ForDiver_Green()
	{
	}

	public override ELEMENT Element
	{
		get { return ELEMENT.GREEN; }
	}
}

public class DiverStatusUp_FixedValue_AttackElement_ForDiver_Purple : DiverStatusUP_FixedValue_AttackElement_ForDiver
{
	public DiverStatusUp_FixedValue_AttackElement_ForDiver_Purple()
	{
	}

	public override ELEMENT Element
	{
		get { return ELEMENT.PURPLE; }
	}
}

public class DiverStatusUp_FixedValue_AttackElement_ForDiver_Red : DiverStatusUP_FixedValue_AttackElement_ForDiver
{
	public DiverStatusUp_FixedValue_AttackElement_ForDiver_Red()
	{
	}

	public override ELEMENT Element
	{
		get { return ELEMENT.RED; }
	}
}

public class DiverStatusUp_FixedValue_AttackElement_ForDiver_White : DiverStatusUP_FixedValue_AttackElement_ForDiver
{
	public DiverStatusUp_FixedValue_AttackElement_ForDiver_White()
	{
	}

	public override ELEMENT Element
	{
		get { return ELEMENT.WHITE; }
	}
}
