/*
 * Fetches one leaderboard from the server and stores it in one of three ranking lists on the
 * DatabaseManager. The extension queues the command, polls each frame until execute marks it
 * completed, and on failure shows a connection error dialog and soft-restarts. execute picks the
 * target list from the ranking type, and parseRankingList turns the JSON entries into a sorted
 * list.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;

[APItype.RequestingData]
public static class DBCReadLeaderBoardExt {
	public static IEnumerator getRankingList(this DatabaseManager dbm, int rankingType) {
		DBCReadLeaderBoard readLeaderBoard = new DBCReadLeaderBoard(dbm, rankingType);
		dbm.commandQueue.push(readLeaderBoard);
		while (readLeaderBoard.executing != DBCommandBase.Status.completed) {
			yield return null;
		}

		if (readLeaderBoard.result.isSuccess == false) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(dbm.localeString("connection", ResponseType.ErrorType.checkDataFailed.ToString())));
			DatabaseManager.softRestart();
		}
	}
}

public class DBCReadLeaderBoard : DBCommandBase {

	private int type;

	public DBCReadLeaderBoard(DatabaseManager dbm, int rankingType) : base(dbm) {
		priority = Priority.High;
		targetAPI = "TribalAction/readLeaderboard";
		apiDebugCode = "RDLB";
		data["type"] = rankingType;
		type = rankingType;
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess) {
			// The player's own entry always becomes element 0 of the chosen list, ahead of the
			// sorted leaderboard entries.
			RankingInfoObject playerInfo = new RankingInfoObject(result.data["myLeaderboard"]);

			// A type other than 1, 2 or 3 still parses the player's entry but leaves all three
			// lists untouched.
			if (type == 1) {
				dbm.allPlayerRankingList.Clear();
				dbm.allPlayerRankingList.Add(playerInfo);
				dbm.allPlayerRankingList.AddRange(parseRankingList(result.data["Leaderboard"]));
			}
			else if(type == 2) {
				dbm.countryRankingList.Clear();
				dbm.countryRankingList.Add(playerInfo);
				dbm.countryRankingList.AddRange(parseRankingList(result.data["Leaderboard"]));
			}
			else if(type == 3) {
				dbm.friendsRankingList.Clear();
				dbm.friendsRankingList.Add(playerInfo);
				dbm.friendsRankingList.AddRange(parseRankingList(result.data["Leaderboard"]));
			}

		}
		executing = Status.completed;
	}

	private List<RankingInfoObject> parseRankingList(JsonData json) {
		List<RankingInfoObject> list = new List<RankingInfoObject>();
		for (int i = 0; i < json.Count; ++i) {
			list.Add(new RankingInfoObject(json[i]));
		}
		// Sorts ascending by standingsPoint, so points 30, 10, 20 end up as 10, 20, 30; this order
		// only covers the entries appended after the player's entry at index 0.
		list.Sort((RankingInfoObject x, RankingInfoObject y) => { return x.standingsPoint.CompareTo(y.standingsPoint); });
		return list;
	}
}
