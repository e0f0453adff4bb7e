/*
 * Syncs mail with the server: the request lists the ids already held in the Mailbox, and on
 * success the reply's messageList is parsed into it and, when delId is present, mails are deleted
 * from the archive.
 */
using UnityEngine;
using LitJson;

[APItype.RequestingData]
public static class DBCreadMessageExt
{
	public static System.Collections.IEnumerator readMessage(this DatabaseManager dbm,Mailbox mailbox)
	{
		DBCreadMessage readMessage = new DBCreadMessage(dbm,mailbox);
		dbm.commandQueue.push(readMessage);
		while( readMessage.executing != DBCommandBase.Status.completed ) {
			yield return null;
		}
	}
};

public class DBCreadMessage : DBCommandBase {
	private Mailbox mailbox;
	
	public DBCreadMessage(DatabaseManager dbm,Mailbox mailbox) : base(dbm) {
		priority = 100;
		targetAPI = "MessageAction/readMessage";
		apiDebugCode = "MRDM";
		
		this.mailbox = mailbox;
		data["haveId"] = new JsonData();

		// With no mails the list holds the single value -1 instead of ids; with keys 4 and 9 it
		// holds [4, 9].
		if(mailbox.mails.Count == 0)
			data["haveId"].Add(-1);
		else
			foreach( int id in mailbox.mails.Keys )
				data["haveId"].Add( id );
	}
	
	public override System.Collections.IEnumerator execute()
	{
		executing = Status.executing;
		yield return dbm.StartCoroutine(  this.send() );

		if(this.result.isSuccess)
		{		
			mailbox.parseMail(result.data["messageList"]);
			if(result.data.Contains("delId"))
				mailbox.delMailFromArchive(result.data);
		}

		executing = Status.completed;
	}
};
