/// <summary>
/// The event masters: the events, their images and their messages, read through the resource loader
/// as the master assets of those names.
/// </summary>
public partial class EventManager
{
	private void LoadEventMaster(string name)
	{
		EventMaster master = GameResourceManager.Instance.LoadAsset<EventMaster>(name);
		if (master != null)
		{
			AddEventList(master.dic);
		}
	}

	private void LoadEventMasterImage(string name)
	{
		EventMaster_Image master = GameResourceManager.Instance.LoadAsset<EventMaster_Image>(name);
		if (master != null)
		{
			AddEventImageList(master.dic);
		}
	}

	private void LoadEventMasterMessage(string category, string name)
	{
		EventMaster_Message master = GameResourceManager.Instance.LoadAsset<EventMaster_Message>(name);
		if (master != null)
		{
			AddEventMessageList(category, master.dic);
		}
	}
}
