/*
 * Reads House of Chiefs data and folds each part of the reply into shared state on the manager:
 * the assistance list, the player's own assisted dino, the assisted count and two log lists. The
 * extension method queues the command and waits each frame until execute sets completed, which
 * happens even when the request fails. Each section is applied only if its key is present, so
 * absent sections keep their earlier values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.RequestingData]
public static class DBCreadHOCInfoExt {
	public static IEnumerator readHOCInfo(this DatabaseManager dbm) {
		DBCreadHOCInfo readHOCInfo = new DBCreadHOCInfo(dbm);
		dbm.commandQueue.push(readHOCInfo);
		while (readHOCInfo.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreadHOCInfo : DBCommandBase {

	public DBCreadHOCInfo(DatabaseManager dbm) : base(dbm) {
		priority = 100;

		targetAPI = "TribalAction/readHOCInfo";
		apiDebugCode = "HOCR";
	}

	public override IEnumerator execute() {
		executing = DBCommandBase.Status.executing;

		yield return dbm.StartCoroutine( this.send() );

		if (result.isSuccess) {
			// Uses the same bucketing as readCanAssistedList, with clansmen first, then friends,
			// then others.
			if (result.data.Contains("canAssistedList")) {
				dbm.hocAssistanceList.Clear();
				JsonData list = result.data["canAssistedList"];
				List<HouseOfChiefsAssistInfoObject> tribalList = new List<HouseOfChiefsAssistInfoObject>();
				List<HouseOfChiefsAssistInfoObject> friendList = new List<HouseOfChiefsAssistInfoObject>();
				List<HouseOfChiefsAssistInfoObject> recommandList = new List<HouseOfChiefsAssistInfoObject>();
				for (int i = 0; i < list.Count; i++) {
					HouseOfChiefsAssistInfoObject infoObj = new HouseOfChiefsAssistInfoObject(list[i]);
					if (infoObj.clansMan) {
						tribalList.Add(infoObj);
					}
					else if (infoObj.friend) {
						friendList.Add(infoObj);
					} else {
						recommandList.Add(infoObj);
					}
				}

				dbm.hocAssistanceList.AddRange(tribalList);
				dbm.hocAssistanceList.AddRange(friendList);
				dbm.hocAssistanceList.AddRange(recommandList);
			}

			if (result.data.Contains("myAssistedDino")) {
				DinoDynamicInfoObject dino = new DinoDynamicInfoObject(result.data["myAssistedDino"]);
				// The returned dino replaces the tribe entry that has the same id; if no id
				// matches, it is dropped.
				for (int i = 0; i < dbm.tribeInfo.dinos.Count; i++) {
					if (dbm.tribeInfo.dinos[i].id == dino.id) {
						dbm.tribeInfo.dinos[i] = dino;
						break;
					}
				}
			}

			if (result.data.Contains("assistedNum")) {
				dbm.tribeInfo.hocMemberInfo.assistedNum = JsonToValue.Int(result.data, "assistedNum", 0);
			}

			if (result.data.Contains("allAssistedLog")) {
				dbm.hocAllAssistedLogList.Clear();
				JsonData list = result.data["allAssistedLog"];
				for (int i = 0; i < list.Count; i++) {
					dbm.hocAllAssistedLogList.Add(new HouseOfChiefsLogInfoObject(list[i]));
				}

				// The show index starts at the last log entry; with an empty log it becomes -1.
				dbm.hocAllAssistedLogShowIndex = dbm.hocAllAssistedLogList.Count - 1;
			}

			if (result.data.Contains("myAssistedLog")) {
				dbm.hocMyAssistedLogList.Clear();
				JsonData list = result.data["myAssistedLog"];
				for (int i = 0; i < list.Count; i++) {
					dbm.hocMyAssistedLogList.Add(new HouseOfChiefsLogInfoObject(list[i]));
				}
			}
		}

		executing = DBCommandBase.Status.completed;
	}
}
