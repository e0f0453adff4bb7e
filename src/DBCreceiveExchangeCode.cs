/*
 * Redeems an exchange code: the command sends the code, waits for completion, and hands itself to
 * the callback so the caller can read isSuccess and the other fields.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithACK]
public static class DBCreceiveExchangeCodeExt
{
	public static System.Collections.IEnumerator receiveExchangeCode(this DatabaseManager dbm,string code,System.Action<DBCreceiveExchangeCode> dbcExchangeCode)
	{
		DBCreceiveExchangeCode receiveExchangeCode = new DBCreceiveExchangeCode(dbm,code);
		dbm.commandQueue.push(receiveExchangeCode);
		while( receiveExchangeCode.executing != DBCommandBase.Status.completed ) {
			yield return null;
		}

		dbcExchangeCode(receiveExchangeCode);
	}
};

public class DBCreceiveExchangeCode : DBCommandBase {
	public ItemInfoObject[] resultItem;
	public bool isSuccess;
	
	public DBCreceiveExchangeCode(DatabaseManager dbm,string code) : base(dbm) {
		priority = 100;
		targetAPI = "MessageAction/receiveExchangeCode";
		apiDebugCode = "MRED";
		data["code"] = code;
	}
	
	public override System.Collections.IEnumerator execute()
	{
		// Clearing isSuccess first means it reads false while the request is still in flight.
		isSuccess = false;
		executing = Status.executing;

		yield return dbm.StartCoroutine( this.send() );
		isSuccess = this.result.isSuccess;

		executing = Status.completed;
	}	
};
