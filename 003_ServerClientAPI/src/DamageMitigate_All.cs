/// <summary>
/// Mitigation variant with element NONE, so it matches every element.
/// </summary>
public class DamageMitigate_All : DamageMitigate_Base
{
    public override ELEMENT element
    {
        get
        {
            return ELEMENT.NONE;
        }
    }
}
