using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Sending the parties to the server.
/// </summary>
public static partial class SaveData
{
	/// <summary>
	/// Sends every party to the server: party_id, the four slots' inventory ids and the goddess
	/// inventory id, joined by ':', one party after another joined by ','.
	/// </summary>
	public static void RequestPartyAllUpdate()
	{
		List<string> parties = new List<string>();
		foreach (PartyInfo party in Data.partySets) {
			List<int> values = new List<int>() { party.party_id };
			values.AddRange(party.partys.Select(x => DiverIndexToInventoryID(x)));
			values.Add(party.goddess_inventory_id);
			parties.Add(string.Join(":", values));
		}
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_ALL_UPDATE, string.Join(",", parties));
	}
}
