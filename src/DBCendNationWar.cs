/*
 * Reports the outcome of a nation war fight at one station. The extension first gathers each
 * dino's battle items from dbm.tribeInfo. It then queues a command carrying the station, the skip
 * flag, three member ids, three dino ids, three results and those item lists, and yields once
 * without waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCendNationWarExt
{
    public static IEnumerator endNationWar(this DatabaseManager dbm, int station, long[] memberIDs, int[] dinoIDs, int[] results, bool skip = false)
    {
        var battleItems = new List<List<int>> ();
        // An id with no matching dino adds nothing, and a duplicate match adds one list per match.
        // battleItems therefore lines up with dinoIDs only when each id matches exactly once.
        for (int i = 0; i < dinoIDs.Length; i++) {
            for (int j = 0; j < dbm.tribeInfo.dinos.Count; j++) {
                if (dinoIDs [i] == dbm.tribeInfo.dinos [j].id) {
                    var items = new List<int> ();
                    items.AddRange (dbm.tribeInfo.dinos [j].battleItems);
                    battleItems.Add (items);
                }
            }
        }

        // API送信用のコマンドを作って
        DBCendNationWar dbCommand = new DBCendNationWar(dbm, station, skip, memberIDs, dinoIDs, results, battleItems);

        // コマンドの実行をお願いする
        dbm.commandQueue.push(dbCommand);

        yield return null;
    }
}
public class DBCendNationWar : DBCommandBase {
    public DBCendNationWar (DatabaseManager dbm, int station, bool skip, long[] memberIDs, int[] dinoIDs, int[] results, List<List<int>> battleItems) : base(dbm) {
        priority = 100;
        targetAPI = "PvpAction/endNationWar";
        apiDebugCode = "NWED";

        data ["skip"] = skip;
        data ["point"] = station;

        data ["memberIds"] = new JsonData ();
        data ["dinoIds"] = new JsonData ();
        data ["results"] = new JsonData ();
        // Exactly three entries are sent from each array, so each must hold at least three; longer
        // arrays are cut to their first three.
        for (int i = 0; i < 3; i++) {
            data ["memberIds"].Add (memberIDs[i]);
            data ["dinoIds"].Add (dinoIDs[i]);
            data ["results"].Add (results[i]);
        }

        // Serialising to a JSON string and parsing it back turns the nested lists into a JsonData
        // array of arrays that data can hold.
        data ["battleItems"] = JsonMapper.ToObject (JsonMapper.ToJson (battleItems));
    }
}
