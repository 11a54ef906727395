using UnityEngine;

public partial class EventManager
{
	/// <summary>
	/// イベントマスターの読み込み
	/// </summary>
	/// <param name='master_name'>
	/// 読み込むマスター名 (event, event_special ...).
	/// </param>
	private void LoadEventMaster (string master_name) {
		EventMaster master = GameResourceManager.Instance.LoadAsset<EventMaster>( master_name );
		if (master == null) {
			Debug.LogErrorFormat("LoadEventMaster error : {0} not found", master_name);
			return;
		}
		AddEventList( master.dic );
	}

	/// <summary>
	/// イベントで利用する差分画像マスターの読み込み
	/// </summary>
	private void LoadEventMasterImage (string master_name) {
		EventMaster_Image master = GameResourceManager.Instance.LoadAsset<EventMaster_Image>( master_name );
		if (master == null) {
			Debug.LogErrorFormat("LoadEventMasterImage error : {0} not found", master_name);
			return;
		}
		AddEventImageList( master.dic );
	}

	/// <summary>
	/// イベントで利用するメッセージマスターの読み込み
	/// </summary>
	/// <param name='category'>
	/// メッセージを登録するカテゴリ.
	/// </param>
	private void LoadEventMasterMessage (string category, string master_name) {
		EventMaster_Message master = GameResourceManager.Instance.LoadAsset<EventMaster_Message>( master_name );
		if (master == null) {
			Debug.LogErrorFormat("LoadEventMasterMessage error : {0} not found", master_name);
			return;
		}
		AddEventMessageList( category, master.dic );
	}
}
