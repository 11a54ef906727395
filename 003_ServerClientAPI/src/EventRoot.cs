using UnityEngine;

/// <summary>
/// The event scene's root (MpEvent). The scene that changes to it has queued its trigger with
/// EventManager.Request; on start, the newest queued trigger is handed to the event manager, which
/// plays its event.
/// </summary>
public class EventRoot : MonoBehaviour {

	void Start() {
		EventManager em = SingletonMonoBehaviour<EventManager>.Instance;
		if( em.eventReq.Count > 0 ) {
			em.RequestUpdate( em.eventReq[ em.eventReq.Count - 1 ].trigger );
		}
	}
}
