using UnityEngine;
using System.Collections.Generic;

using TapjoyUnity; // import namespace

// preload placement
public class SCAPI_PreloadPlacement : SCAPI_Base {
	
	public SCAPI_PreloadPlacement()	{
	}

	public override bool Done(string res) {	
		return true;
	}	
	
	/// <summary>
	/// Does nothing while Tapjoy is disconnected. Names already in the dictionary are skipped, so
	/// repeated calls only add missing placements.
	/// </summary>
	public override void Open() {
		
		// Check to make sure Tapjoy is connected.
		if (!Tapjoy.IsConnected) {
			// Tapjoy has not successfully connected yet.
			return;
		}
		
		sc = SingletonMonoBehaviour<ServerClient>.Instance;

		// Create a new placement with the required placement ID.
		foreach (string placementName in placementNames) {
			if (placements.ContainsKey(placementName)) {
				continue;
			}
			TJPlacement placement = TJPlacement.CreatePlacement (placementName);

			// A null placement is not stored, so that name is tried again on the next Open.
			if (placement != null) {
				// Request the content.
				placement.RequestContent();
				// Add this placement to our dictionary of placements.
				placements.Add(placementName, placement);
			}
		}
		
        // Reached only when Tapjoy is connected; the early return leaves this flag unchanged.
        sc.wwwAccessDummy = false;
		return;
	}

	/// <summary>
	/// Does nothing silently if the name was never preloaded or its content is not both ready and
	/// available.
	/// </summary>
	public static void ShowPlacement(string placementName){
		// Check to make sure Tapjoy is connected.
		if (!Tapjoy.IsConnected) {
			// Tapjoy has not successfully connected yet.
			return;
		}

		if (placements.ContainsKey(placementName)) {
			TJPlacement targetPlacement = placements[placementName];
			if (targetPlacement != null) {
				if (targetPlacement.IsContentReady() && targetPlacement.IsContentAvailable())
				{
					TJPlacement placement = targetPlacement;
					
					// Show the content for the placement
					placement.ShowContent();
				}
			}
		}
		
	}

	/// <summary>
	/// Static, so preloaded placements outlive each API instance.
	/// </summary>
	static Dictionary<string, TJPlacement> placements = new Dictionary<string, TJPlacement>();

	public const string open_home = "open_home";
	public const string open_map = "open_map";
	public const string open_party = "open_party";
	public const string open_friend = "open_friend";
	public const string open_gacha = "open_gacha";
	public const string open_presentbox = "open_presentbox";
	static List<string> placementNames = new List<string>(new string[]{
			open_home,
			open_map,
			open_party,
			open_friend,
			open_gacha,
			open_presentbox,
	});

	static int errorCode;
	static bool isBusy = false;
}
