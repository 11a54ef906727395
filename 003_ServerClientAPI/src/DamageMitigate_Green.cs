/// <summary>
/// Mitigation variant that triggers only when Invoke receives ELEMENT.GREEN.
/// </summary>
public class DamageMitigate_Green : DamageMitigate_Base
{
    public override ELEMENT element
    {
        get
        {
            return ELEMENT.GREEN;
        }
    }
}
