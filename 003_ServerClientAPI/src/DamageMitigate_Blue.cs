/// <summary>
/// Mitigation variant that triggers only when Invoke receives ELEMENT.BLUE.
/// </summary>
public class DamageMitigate_Blue : DamageMitigate_Base
{
    public override ELEMENT element
    {
        get
        {
            return ELEMENT.BLUE;
        }
    }
}
