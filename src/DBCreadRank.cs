/*
 * Reads the tribe's rank state from the server and copies it into dbm.tribeInfo: defence and PvP
 * attempt timers, attempt counts, rank, and the damage state of listed houses. The extension only
 * waits for completion, and a failed request leaves tribeInfo unchanged.
 */
using LitJson;
using System.Collections;

[APItype.RequestingData]
public static class DBCreadRankExt {
	public static IEnumerator readRank(this DatabaseManager dbm) {
		DBCreadRank readRank = new DBCreadRank(dbm);
		dbm.commandQueue.push(readRank);
		while (readRank.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreadRank : DBCommandBase {

	public DBCreadRank(DatabaseManager dbm) : base(dbm) {
		priority = Priority.High;
		targetAPI = "TribalAction/readRank";
		apiDebugCode = "TARR";
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess) {
			// Each missing key writes -1 rather than keeping the old value, so a reply without
			// rank sets tribeInfo.rank to -1.
			dbm.tribeInfo.lastRankDefTime = JsonToValue.Long(result.data, "lastRankDefTime", -1L);
			dbm.tribeInfo.pvpRaidTimes = JsonToValue.Int(result.data, "pvpRaidNum", -1);
			dbm.tribeInfo.pvpRankTimes = JsonToValue.Int(result.data, "pvpRankNum", -1);
			dbm.tribeInfo.pvpRaidLastAddTime = JsonToValue.Long(result.data, "pvpRaidNumLastAddTime", -1);
			dbm.tribeInfo.pvpRankLastAddTime = JsonToValue.Long(result.data, "pvpRankNumLastAddTime", -1);
			dbm.tribeInfo.rank = JsonToValue.Int(result.data, "rank", -1);

			if (result.data.Contains("houseList")) {
				JsonData houseList = result.data["houseList"];
				for (int i = 0; i < houseList.Count; ++i) {
					int houseId = JsonToValue.Int(houseList[i], "id", -1);
					// Entries are matched to local houses by id. Ids with no local house are
					// skipped, and houses absent from houseList keep their previous damage state.
					HouseDynamicInfoObject house = dbm.tribeInfo.houses.Find(x => x.id == houseId);
					if(house != null) {
						house.damaged = JsonToValue.Bool(houseList[i], "damaged", false);
						house.startDamagedTime = JsonToValue.Long(houseList[i], "startDamagedTime", -1L);
					}
				}
			}
		}
		executing = Status.completed;
	}
}
