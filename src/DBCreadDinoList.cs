/*
 * Reloads the tribe's dino list and rebuilds the links between dinos and the villagers riding
 * them. On a successful reply, execute clears tribe.dinos, adds a fresh object per reply entry,
 * detaches every villager, then relinks each one from the new dinos' equipPeopleIds; on failure
 * the old list and links stay.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.RequestingData]
public static class DBCreadDinoListExt {
	/// <summary>
	/// Reloads the tribe's dinos; the villagers riding them are linked to the new entries.
	/// </summary>
	public static IEnumerator readDinoList(this DatabaseManager dbm) {
		DBCreadDinoList readDinoList = new DBCreadDinoList(dbm);
		dbm.commandQueue.push(readDinoList);
		while (readDinoList.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreadDinoList : DBCommandBase {
	public DBCreadDinoList(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/readDinoList";
		apiDebugCode = "DRDL";
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess && result.data != null && result.data.Contains("dinos")) {
			TribalInfoObject tribe = dbm.tribeInfo;
			tribe.dinos.Clear();
			for (int i = 0; i < result.data["dinos"].Count; i++) {
				tribe.dinos.Add(new DinoDynamicInfoObject(result.data["dinos"][i]));
			}

			// set roles, as TribalInfoObject does on load
			foreach (People p in tribe.people) {
				// The Clear dropped every old dino object, so each villager is detached before
				// relinking.
				if (p.getDino() != null) p.updateDino(null);
			}
			foreach (DinoDynamicInfoObject dino in tribe.dinos) {
				for (int i = 0; i < dino.equipPeopleIds.Count; i++) {
					int peopleID = dino.equipPeopleIds[i];
					if (peopleID <= 0) continue;
					People p = tribe.people.Find(x => x.id == peopleID);
					if (p == null) {
						UnityEngine.Debug.LogWarning("readDinoList: Villager with ID" + peopleID + " (on Dino#" + dino.id + ") not found.");
						// A missing villager empties the slot: [7, -1] with no villager 7 becomes
						// [-1, -1].
						dino.equipPeopleIds[i] = -1;
					} else {
						p.updateDino(dino);
					}
				}
			}
		}
		executing = Status.completed;
	}
}
