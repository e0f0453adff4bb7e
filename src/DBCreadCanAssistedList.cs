/*
 * Fetches the players who can be assisted and rebuilds the manager's shared assistance list from
 * the reply. The extension method queues the command and polls each frame until execute marks it
 * completed. Execute sends the request, then sorts the entries into clansmen, friends and everyone
 * else, in that order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.RequestingData]
public static class DBCreadCanAssistedListExt {
	public static IEnumerator readCanAssistedList(this DatabaseManager dbm) {
		DBCreadCanAssistedList readCanAssistedList = new DBCreadCanAssistedList(dbm);
		dbm.commandQueue.push(readCanAssistedList);
		while (readCanAssistedList.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreadCanAssistedList : DBCommandBase {
	public DBCreadCanAssistedList(DatabaseManager dbm) : base(dbm) {
		priority = 100;

		targetAPI = "TribalAction/readCanAssistedList";
		apiDebugCode = "HOCRA";
	}

	public override IEnumerator execute() {
		executing = DBCommandBase.Status.executing;

		yield return dbm.StartCoroutine( this.send() );

		// On failure, or when the key is missing, the existing list is left untouched; it is only
		// cleared once new data is present.
		if (result.isSuccess && result.data.Contains("canAssistedList")) {
			dbm.hocAssistanceList.Clear();
			JsonData list = result.data["canAssistedList"];
			List<HouseOfChiefsAssistInfoObject> tribalList = new List<HouseOfChiefsAssistInfoObject>();
			List<HouseOfChiefsAssistInfoObject> friendList = new List<HouseOfChiefsAssistInfoObject>();
			List<HouseOfChiefsAssistInfoObject> recommandList = new List<HouseOfChiefsAssistInfoObject>();
			for (int i = 0; i < list.Count; i++) {
				HouseOfChiefsAssistInfoObject infoObj = new HouseOfChiefsAssistInfoObject(list[i]);
				// Clansman is tested first, so an entry that is both a clansman and a friend lands
				// in the tribal bucket.
				if (infoObj.clansMan) {
					tribalList.Add(infoObj);
				}
				else if (infoObj.friend) {
					friendList.Add(infoObj);
				} else {
					recommandList.Add(infoObj);
				}
			}

			// Appending the three buckets in turn puts clansmen first, then friends, then others,
			// each in server order.
			dbm.hocAssistanceList.AddRange(tribalList);
			dbm.hocAssistanceList.AddRange(friendList);
			dbm.hocAssistanceList.AddRange(recommandList);
		}

		executing = DBCommandBase.Status.completed;
	}
}
