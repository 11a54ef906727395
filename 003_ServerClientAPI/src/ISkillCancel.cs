/// <summary>
/// Single-method contract for objects that can be stopped through Cancel.
/// </summary>
public interface ISkillCancel
{
    void Cancel();
}
