/// <summary>
/// Holds a url, a name and a tutorial flag that starts false.
/// </summary>
public class DownloadPatchFile
{
	 public string url;
	 public string name;

	 public bool tutorialFlag = false;
}
