/// <summary>
/// Carries a single piece of log text in one public field.
/// </summary>
public class LogData
{
	public string logTextData;
}
