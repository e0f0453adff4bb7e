/*
 * Uploads the current position of every house in the tribe. It sends no parameters of its own and
 * does not wait for the command to run.
 */
using System.Collections;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCmoveHouseExt {
    public static IEnumerator moveHouse(this DatabaseManager dbm) {
        DBCmoveHouse moveHouse = new DBCmoveHouse(dbm);
        dbm.commandQueue.push(moveHouse);

        yield return null;
    }
}

public class DBCmoveHouse : DBCommandBase {

    public DBCmoveHouse(DatabaseManager dbm)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/moveHouse";
        apiDebugCode = "TMVH";

        data["houseList"] = new JsonData();
        // Snapshots dbm.tribeInfo.houses when the command is built, so local positions must be
        // updated before calling moveHouse.
        foreach (HouseDynamicInfoObject house in dbm.tribeInfo.houses) {
            data["houseList"].Add(new HousePositionPair(house.id, house.positionID).ToJson());
        }
    }

    /// <summary>
    /// A small holder that turns an id and positionID pair into the JSON object the request sends.
    /// </summary>
    class HousePositionPair {
        public int id;
        public int positionID;

        public HousePositionPair(int id, int positionID) {
            this.id = id;
            this.positionID = positionID;
        }

        public JsonData ToJson() {
            JsonData json = new JsonData();
            json["id"] = id;
            json["positionID"] = positionID;
            return json;
        }
    }
}
