/// <summary>
/// Mitigation variant that triggers only when Invoke receives ELEMENT.WHITE.
/// </summary>
public class DamageMitigate_White : DamageMitigate_Base
{
    public override ELEMENT element
    {
        get
        {
            return ELEMENT.WHITE;
        }
    }
}
