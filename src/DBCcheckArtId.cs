/*
 * Queues a server lookup by platform account id and waits for it. The extension coroutine polls
 * each frame until the command's execute has finished. It then passes the returned country value
 * and gift items to callbacks. Execute also stores the returned member id and name on the
 * DatabaseManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public static class DBCcheckArtIdExt {
	public static IEnumerator checkArtId(this DatabaseManager dbm, string gameCenterId, System.Action<int> recommand, System.Action<ItemInfoObject[]> items) {
		DBCcheckArtId checkArtId = new DBCcheckArtId(dbm, gameCenterId);
		dbm.commandQueue.push(checkArtId);
		while(checkArtId.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		
		// A failed request shows the error dialog, waits for it and calls reboot before the
		// callbacks run. itemInfos is set only by a successful reply that carries data.
		if(! checkArtId.result.isSuccess) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog( checkArtId.getErrorMessage(), string.Empty));
			DatabaseManager.reboot();
		}

		recommand.Invoke( checkArtId.recommand );
		items.Invoke( checkArtId.itemInfos );
	}
}

public class DBCcheckArtId:DBCommandBase {
	public int recommand;
	public ItemInfoObject[] itemInfos;
	
	public long id;
	public string name;
	
	public DBCcheckArtId(DatabaseManager dbm, string gameCenterId) : base(dbm) {
		priority = 0;
		targetAPI = "MemberAction/checkArtId";
		apiDebugCode = "RTID";
		
		// The argument named gameCenterId is sent under the googlePlayId key.
		data["googlePlayId"] = gameCenterId;
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		
		yield return dbm.StartCoroutine( send() );

	    if(result.isSuccess && result.data != null) {
			recommand = JsonToValue.Int(result.data, "country");
	
			// A reply without gifts gives an empty array, not null. Each gift becomes an item from
			// its type and amount, with 1.0f as the third argument.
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
				
				// An id of -1 leaves the manager untouched; any other id replaces dbm.id and
				// installs a fresh userInfo holding only the name.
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
