/*
 * Claims the gift attached to one mail by sending its id as messageId; the extension waits until
 * the command completes but reads nothing from the reply.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithACK]
public static class DBCreceiveGiftExt
{
	public static System.Collections.IEnumerator receiveGift(this DatabaseManager dbm,int mailID)
	{
		DBCreceiveGift receiveGift = new DBCreceiveGift(dbm,mailID);
		dbm.commandQueue.push(receiveGift);
		while( receiveGift.executing != DBCommandBase.Status.completed ) {
			yield return null;
		}
	}
};

public class DBCreceiveGift : DBCommandBase {
	public DBCreceiveGift(DatabaseManager dbm,int mailID) : base(dbm) {
		priority = 100;
		targetAPI = "MessageAction/receiveGift";
		apiDebugCode = "MRCG";
		data["messageId"] = mailID;	
	}
};
