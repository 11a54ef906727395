// Stands in for NGUI.
using UnityEngine;

/// <summary>
/// Time that runs whatever the time scale.
/// </summary>
public static class RealTime
{
	public static float time { get { return Time.unscaledTime; } }
}
