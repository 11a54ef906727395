/// <summary>
/// Mitigation variant that triggers only when Invoke receives ELEMENT.RED.
/// </summary>
public class DamageMitigate_Red : DamageMitigate_Base
{
    public override ELEMENT element
    {
        get
        {
            return ELEMENT.RED;
        }
    }
}
