/*
 * Loads the three opponents for one nation war station into shared lists on dbm, which hold three
 * slots per station. The constructor grows the lists with null slots up to station*3, and execute
 * then fills that station's three slots from the reply. refresh selects the reset endpoint instead
 * of the read one, with the same payload.
 */
using UnityEngine;
using System.Collections;
using LitJson;

[APItype.RequestingData]
public static class DBCreadNationWarListExt{
    public static IEnumerator readNationWarList(this DatabaseManager dbm, int station, bool refresh){
        //毎回新規に作ること．
        DBCreadNationWarList readNationWarList = new DBCreadNationWarList(dbm, station, refresh);
        // コマンドの実行をお願いする
        dbm.commandQueue.push(readNationWarList);
        while(readNationWarList.executing != DBCommandBase.Status.completed){
            yield return null;
        }
    }
}

public class DBCreadNationWarList : DBCommandBase{

    int station;

    public DBCreadNationWarList(DatabaseManager dbm, int station, bool refresh) : base(dbm){
        priority = 100;
        if(refresh){
            targetAPI = "PvpAction/resetNationWarList";
        }else{
            targetAPI = "PvpAction/readNationWarList";
        }
        apiDebugCode = "RNWL";

        this.station = station;
        data["point"] = station;

        // Padding runs before the request so execute can index straight into the lists. For
        // example, station 2 with empty lists adds six null slots, and slots 3 to 5 get filled.
        // Lists that are already long enough are left alone.
        if (dbm.nationWarOpponentSummaries.Count < station * 3) {
                PvPSetInfoObject[] dummy = new PvPSetInfoObject[station * 3 - dbm.nationWarOpponentSummaries.Count];
                dbm.nationWarOpponentSummaries.AddRange (dummy);
        }
        if (dbm.nationWarOpponentTribes.Count < station * 3) {
                TribalInfoObject[] dummy = new TribalInfoObject[station * 3 - dbm.nationWarOpponentTribes.Count];
                dbm.nationWarOpponentTribes.AddRange (dummy);
        }
        if (dbm.nationWarOpponentGuildList.Count < station * 3) {
            GuildSummaryInfoObject[] dummy = new GuildSummaryInfoObject[station * 3 - dbm.nationWarOpponentGuildList.Count];
                dbm.nationWarOpponentGuildList.AddRange (dummy);
            }
    }
    
    public override IEnumerator execute(){
        executing = Status.executing;
        yield return dbm.StartCoroutine (send ());
        if (result.isSuccess) {
            // If either key is missing, or the request fails, the station's slots keep their
            // previous contents, which may be the null padding.
            if(result.data.Contains("defMemberInfos") && result.data.Contains("defTribals")){
                for(int i = 0; i < 3; ++i){
                    // Stations are 1-based: station 1 maps to indices 0 to 2. A station of 0 or
                    // less gives a negative index and throws.
                    int index = station * 3 - 3 + i;
                    dbm.nationWarOpponentSummaries [index] = new PvPSetInfoObject (result.data ["defMemberInfos"] [i]);
                    // Every opponent set gets id 0 and nationWar mode, whatever the server sent.
                    dbm.nationWarOpponentSummaries [index].id = 0;
                    dbm.nationWarOpponentSummaries [index].pvpMode = PvpModeSet.nationWar;
                    dbm.nationWarOpponentTribes [index] = new TribalInfoObject (result.data ["defTribals"] [i]);
                    // A null band summary becomes an empty summary object, so a filled slot never
                    // holds null.
                    dbm.nationWarOpponentGuildList [index] = result.data ["defBandSummarys"] [i] != null ? new GuildSummaryInfoObject (result.data ["defBandSummarys"] [i]) : new GuildSummaryInfoObject();
                }
            }
        }
        executing = Status.completed;
        yield break;
    }
}
