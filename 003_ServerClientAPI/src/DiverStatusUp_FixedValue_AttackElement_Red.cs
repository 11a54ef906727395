/// <summary>
/// Fixed-value element attack-up whose Element is RED.
/// </summary>
public class DiverStatusUp_FixedValue_AttackElement_Red : DiverStatusUp_FixedValue_AttackElement
{
	public override ELEMENT Element
	{
		get
		{
			return ELEMENT.RED;
		}
	}
}
