/// <summary>
/// Mitigation variant that triggers only when Invoke receives ELEMENT.PURPLE.
/// </summary>
public class DamageMitigate_Purple : DamageMitigate_Base
{
    public override ELEMENT element
    {
        get
        {
            return ELEMENT.PURPLE;
        }
    }
}
