/*
 * Fetches the gift list into a Mailbox: the extension queues the command and waits until it
 * completes, and on success execute passes giftList to mailbox.parseGift; on failure the mailbox
 * is left unchanged.
 */
using UnityEngine;
using LitJson;

[APItype.RequestingData]
public static class DBCreadGiftExt
{
	public static System.Collections.IEnumerator readGift(this DatabaseManager dbm,Mailbox mailbox)
	{
		DBCreadGift readGift = new DBCreadGift(dbm,mailbox);
		dbm.commandQueue.push(readGift);
		while( readGift.executing != DBCommandBase.Status.completed ) {
			yield return null;
		}
	}
};

public class DBCreadGift : DBCommandBase {
	private Mailbox mailbox;
	
	public DBCreadGift(DatabaseManager dbm,Mailbox mailbox) : base(dbm) {
		priority = 100;
		targetAPI = "MessageAction/readGift";
		apiDebugCode = "MRDG";
		
		this.mailbox = mailbox;
	}
	
	public override System.Collections.IEnumerator execute()
	{
		executing = Status.executing;
		yield return dbm.StartCoroutine(  this.send() );
		if(this.result.isSuccess)
		{
			mailbox.parseGift(result.data["giftList"]);
		}
		executing = Status.completed;
	}
};
