/*
 * Reads three nation war leaderboards. The extension queues the command and waits for it. On
 * success, execute rebuilds each of the first three lists in dbm.nationWarRankingList: a
 * placeholder entry for the current member comes first, followed by that board's entries sorted by
 * standingsPoint. On failure the lists stay unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[APItype.RequestingData]
public static class DBCreadNationWarLeaderLoardExt{
    public static IEnumerator getNationWarRankingList(this DatabaseManager dbm){
        DBCreadNationWarLeaderLoard readLeaderBoard = new DBCreadNationWarLeaderLoard(dbm);
        dbm.commandQueue.push(readLeaderBoard);
        while(readLeaderBoard.executing != DBCommandBase.Status.completed){
            yield return null;
        }
    }
}

public class DBCreadNationWarLeaderLoard : DBCommandBase{
    public DBCreadNationWarLeaderLoard(DatabaseManager dbm) : base(dbm){
        priority = 100;
        targetAPI = "PvpAction/readNationWarLeaderLoard";
        apiDebugCode = "NWRB";
    }

    public override IEnumerator execute(){
        executing = Status.executing;
        yield return dbm.StartCoroutine (send ());
        if (result.isSuccess) {
            // Assumes both dbm.nationWarRankingList and the leaderboards array hold at least three
            // entries.
            for (int i = 0; i < 3; ++i) {
                dbm.nationWarRankingList [i].Clear ();
                // This entry carries only the player's memberId, with empty strings, zero numbers
                // and false. It always sits first, ahead of the sorted entries.
                dbm.nationWarRankingList [i].Add (new RankingInfoObject (dbm.userInfo.memberId, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0, 0, 0, 0, false, string.Empty, string.Empty, string.Empty));
                dbm.nationWarRankingList [i].AddRange (parseRankingList (result.data ["leaderboards"] [i]));
            }
        }
        executing = Status.completed;
        yield break;
    }

    List<RankingInfoObject> parseRankingList (JsonData json) {
        List<RankingInfoObject> memberList = new List<RankingInfoObject>();
        for(int i = 0; i < json.Count; ++i){
            memberList.Add (new RankingInfoObject (json [i]));
        }
        // Sorting is ascending: an entry with 10 points comes before one with 50.
        memberList.Sort ((RankingInfoObject x, RankingInfoObject y) => {
            return x.standingsPoint.CompareTo (y.standingsPoint);
        });
        return memberList;
    }    
}
