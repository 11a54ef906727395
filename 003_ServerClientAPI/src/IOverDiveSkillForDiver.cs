/// <summary>
/// Lets an object carry a target diver index that can be read and set.
/// </summary>
public interface IOverDiveSkillForDiver
{
	int targetDiverIndex {get; set;}
}
