using UnityEngine;

/// <summary>
/// The briefing's party choice. PATHS are the element suffixes of its goddess buttons' sprites, by
/// ELEMENT value, up to MULTI (the goddess of every element).
/// </summary>
public class DiverSelect : MonoBehaviour
{
	public static readonly string[] PATHS = { "w", "r", "b", "g", "p", "l", "m" };

	/// <summary>
	/// Plays the party choice's closing, when the party select under it is left.
	/// </summary>
	public void EndStart()
	{
		MenuUtil.SetTrigger(gameObject, null, "end");
	}
}
