/*
 * Runs the same lookup flow as the account-id check, but keyed by a numeric member id and sent to
 * the game server the player selected. The extension coroutine queues the command and waits for it
 * to complete, then passes the country value and gift items to callbacks. Execute also records the
 * returned member's id and name on the DatabaseManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public static class DBCcheckMemberIdExt {
	/// <summary>
	/// A failed request shows an error dialog and calls reboot before the callbacks are invoked.
	/// itemInfos is filled only by a successful reply with data.
	/// </summary>
	public static IEnumerator checkMemberId(this DatabaseManager dbm, long memberId, System.Action<int> recommand, System.Action<ItemInfoObject[]> items) {
		DBCcheckmemberId checkMemberid = new DBCcheckmemberId(dbm, memberId);
		dbm.commandQueue.push(checkMemberid);		
		while(checkMemberid.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		
		if(! checkMemberid.result.isSuccess) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog( checkMemberid.getErrorMessage(), string.Empty));
			DatabaseManager.reboot();
		}
		
		recommand.Invoke( checkMemberid.recommand );
		items.Invoke( checkMemberid.itemInfos );
	}
}

public class DBCcheckmemberId:DBCommandBase {
	public int recommand;
	public ItemInfoObject[] itemInfos;
	
	public long id;
	public string name;
	
	public DBCcheckmemberId(DatabaseManager dbm, long memberId) : base(dbm) {
		priority = 0;
		targetAPI = "MemberAction/checkMemberId";
		apiDebugCode = "CMID";
		
		// The id is sent as its decimal string, so 42 becomes "42".
		data["memberId"] = memberId.ToString();
	}
	
	public override IEnumerator execute() {
		// Sends the request to the server the player picked, matched by showId against
		// hostServerShowID. If none matches, it falls back to the first listed server, and an
		// empty list throws here.
		GameServerInfoObject serverInfo = dbm.gameServerList.Find( x => (x.showId == dbm.hostServerShowID) );
		if(serverInfo == null) {
			Debug.Log("Could Not Find Player Select Game Server !!!!!!!!!!!!!");
			serverInfo = dbm.gameServerList[0];
		}

		// serverURL is assigned before send runs, so the request goes to the chosen server's host.
		serverURL = serverInfo.hostUrl;
		
		executing = Status.executing;
		
		yield return dbm.StartCoroutine( send() );
		
		if(result.isSuccess && result.data != null) {
			recommand = JsonToValue.Int(result.data, "country");
			
			// Missing gifts give an empty array; otherwise there is one item per gift, built from
			// its type and amount with 1.0f.
			if(((IDictionary)result.data).Contains("gifts")) {
				itemInfos = new ItemInfoObject[ result.data["gifts"].Count ];
				for(int i=0; i < result.data["gifts"].Count; i++) {
					itemInfos[i] = new ItemInfoObject(
						JsonToValue.Int(result.data["gifts"][i], "type"),
						JsonToValue.Int(result.data["gifts"][i], "amount"),
						1.0f
					);
				}
			} else
				itemInfos = new ItemInfoObject[0];
			
			if(((IDictionary)result.data).Contains("member")) {
				
				id = JsonToValue.Long(result.data["member"], "id");
				name = JsonToValue.String(result.data["member"], "name");
				
				// An id of -1 leaves the manager unchanged; any other id replaces dbm.id and a
				// fresh userInfo carrying only the name.
				if(id != -1) {
					dbm.id          = id;
					dbm.userInfo 	= new FriendInfoObject();
					dbm.userInfo.name	 = name;
				}
			}
		}
		executing = Status.completed;
	}
}
