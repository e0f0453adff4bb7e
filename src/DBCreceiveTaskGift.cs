/*
 * Claims the reward of one task by sending its id as taskId; the extension polls each frame until
 * the command completes and then returns without inspecting the result.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithACK]
public static class DBCreceiveTaskGiftExt
{
	public static System.Collections.IEnumerator receiveTaskGift(this DatabaseManager dbm,int taskID)
	{
		DBCreceiveTaskGift receiveTaskGift = new DBCreceiveTaskGift(dbm,taskID);
		dbm.commandQueue.push(receiveTaskGift);
		while( receiveTaskGift.executing != DBCommandBase.Status.completed ) {
			yield return null;
		}
	}
};

public class DBCreceiveTaskGift : DBCommandBase {
	public DBCreceiveTaskGift(DatabaseManager dbm,int taskID) : base(dbm) {
		priority = 100;
		targetAPI = "MessageAction/receiveTaskGift";
		apiDebugCode = "MRCT";
		data["taskId"] = taskID;
	}
};
