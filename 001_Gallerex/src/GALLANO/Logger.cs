namespace Gallerex.GALLANO
{
	/// <summary>
	/// The SDK's log, written to the engine's console.
	/// </summary>
	public static class Logger
	{
		public static void Log(object message)
		{
			UnityEngine.Debug.Log(message);
		}
	}
}
