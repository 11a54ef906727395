/// <summary>
/// A sound an event animation plays: the sound table's tag and the index in it.
/// </summary>
[System.Serializable]
public class EventSoundSource
{
	public string tag;
	public int index;
}
