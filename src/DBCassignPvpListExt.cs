/*
 * Queues a DBCassignPvpList command for friendID, polls each frame until it completes, runs
 * SystemDialog.confirmDialog with the error message on failure, and then reports success or
 * failure through isSuccess.
 */
using UnityEngine;
using LitJson;

[APItype.RequestingData]
public static class DBCassignPvpListExt {
	public static System.Collections.IEnumerator assignPvpList( this DatabaseManager dbm, long friendID, System.Action<bool> isSuccess) {
		DBCassignPvpList assignPvpList = new DBCassignPvpList( dbm,friendID );
		dbm.commandQueue.push( assignPvpList );
		
		while( assignPvpList.executing != DBCommandBase.Status.completed ) yield return null;
		if (!assignPvpList.result.isSuccess)
			yield return dbm.StartCoroutine (SystemDialog.confirmDialog(assignPvpList.getErrorMessage (), string.Empty));

		isSuccess (assignPvpList.result.isSuccess);
	}	
};
