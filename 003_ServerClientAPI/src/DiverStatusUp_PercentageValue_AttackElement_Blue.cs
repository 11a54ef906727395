/// <summary>
/// Percentage-value element attack-up whose Element is BLUE.
/// </summary>
public class DiverStatusUP_PercentageValue_AttackElement_Blue : DiverStatusUP_PercentageValue_AttackElement
{
	public override ELEMENT Element
	{
		get
		{
			return ELEMENT.BLUE;
		}
	}
}
